/// <summary>
/// Carries an engagement, an enemy stack, a responding stack, an on-target flag and an adjacent
/// enemy stack together as one value.
/// </summary>
public struct AISwapEnemyResponse
{
    public AIEngagement Engagement;
    public Stack Enemy;
    public Stack Response;
    public bool OnTarget;
    public Stack AdjacentEnemy;

    /// <summary>
    /// Stores each argument unchanged, with no checks.
    /// </summary>
    public AISwapEnemyResponse(AIEngagement engagement, Stack enemy, Stack response, bool onTarget, Stack adjacentEnemy)
    {
        this.Engagement = engagement;
        this.Enemy = enemy;
        this.Response = response;
        this.OnTarget = onTarget;
        this.AdjacentEnemy = adjacentEnemy;
    }
}
