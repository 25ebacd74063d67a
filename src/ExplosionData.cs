/// <summary>
/// The effect one explosion applies to one defending unit when it lands. A struct: AirManager
/// starts from default(ExplosionData) and sets its fields.
/// </summary>
public struct ExplosionData
{
    public CombatData Data;
    public bool Disorganized;
    public float DisorganizedFinish;
}
