using UnityEngine;

/// <summary>
/// Saved games: what a save asks of the battle before it writes it.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Fills ScenarioData.BattleMapsItems for the battle-map history: the cycles record each slot
    /// as the clock reaches it, and a save brings the history up to the clock first (e.g. the
    /// first morning's slot of a game saved in its battle preparation, before any cycle ran).
    /// </summary>
    public void FillBattleMaps()
    {
        // A scenario saved from the editor has no battle yet, so no history to record.
        if (GameGlobal.State == GameState.ScenarioEditor)
        {
            return;
        }
        RecordBattleMaps();
    }
}
