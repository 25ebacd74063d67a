using System;
using System.Linq;
using HexMap;
using UnityEngine;

/// <summary>
/// End of battle: the stats screen during a battle and the battle-map history it is replayed from.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    // Slots of the battle-map history a day: sunrise, a third and two thirds of the daylight, and
    // sunset. DialogBattleMaps and ScenarioSave.GetBattleMapsItems read four (index 0 to 3).
    private const int BattleMapsSlotsPerDay = 4;

    // The speed the game ran at when the stats screen opened (0: it stood).
    private int _statsPausedSpeed;

    /// <summary>
    /// Opens the general's report on the given page while the battle runs, with the clock
    /// stopped; closing it resumes the clock.
    /// </summary>
    public void ShowStats(InitialPanel initialPanel)
    {
        _statsPausedSpeed = ScenarioData.IsMultiplayer() ? 0 : ScenarioData.GameSpeed;
        if (_statsPausedSpeed > 0)
        {
            PauseGame();
        }
        GameGlobal.VictoryDialog.OnPanelClosed += VictoryDialog_OnPanelClosed;
        GameGlobal.VictoryDialog.Show(null, false, VictoryDisplayParam.Stats, initialPanel);
    }

    private void VictoryDialog_OnPanelClosed()
    {
        GameGlobal.VictoryDialog.OnPanelClosed -= VictoryDialog_OnPanelClosed;
        if (_statsPausedSpeed > 0 && GameGlobal.State == GameState.Battle && !_battleEnded)
        {
            ScenarioData.GameSpeed = _statsPausedSpeed;
            AudioListener.pause = false;
        }
    }

    /// <summary>
    /// Records the next slots of the battle-map history that the clock has reached: each group's
    /// hex (NullHex for a group with no stack on the map), under the slot's day and index. Every
    /// group gets an entry in every slot, as the replay reads each group's day as one run.
    /// </summary>
    private static void RecordBattleMaps()
    {
        while (ScenarioData.GameTime >= ScenarioData.BattleMapsNextTimestamp)
        {
            int day = 0;
            int index = 0;
            if (ScenarioData.BattleMapsLastDay >= 0)
            {
                day = ScenarioData.BattleMapsLastDay;
                index = ScenarioData.BattleMapsLastIndex + 1;
                if (index >= BattleMapsSlotsPerDay)
                {
                    day++;
                    index = 0;
                }
            }

            foreach (Group group in ScenarioData.Groups.Union(ScenarioData.GroupsInactive).OrderBy(x => x.GroupId))
            {
                ScenarioData.BattleMapsItems.Add(new BattleMapsItem(day, index, group.GroupId, GetBattleMapsHex(group)));
            }
            ScenarioData.BattleMapsLastDay = day;
            ScenarioData.BattleMapsLastIndex = index;

            // The next slot of the same day, or the next day's sunrise.
            int nextDay = index + 1 < BattleMapsSlotsPerDay ? day : day + 1;
            int nextIndex = index + 1 < BattleMapsSlotsPerDay ? index + 1 : 0;
            DateTime date = ScenarioData.GameStartTime.Date.AddDays(nextDay);
            TimeSpan daylight = Util.GetSunset(date) - Util.GetSunrise(date);
            ScenarioData.BattleMapsNextTimestamp = date + Util.GetSunrise(date) +
                TimeSpan.FromTicks(daylight.Ticks * nextIndex / (BattleMapsSlotsPerDay - 1));
        }
    }

    // Where a group stands on the battle map: its HQ's stack, else its first stack on the map.
    private static HexCoordinates GetBattleMapsHex(Group group)
    {
        Unit hq = group.HQUnit;
        if (hq != null && hq.ParentStack != null && ScenarioData.Stacks.Contains(hq.ParentStack))
        {
            return hq.ParentStack.HexCoord;
        }
        Stack stack = group.Stacks.FirstOrDefault(x => ScenarioData.Stacks.Contains(x));
        return stack != null ? stack.HexCoord : GameGlobal.NullHex;
    }
}
