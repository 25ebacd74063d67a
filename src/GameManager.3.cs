using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle-map history that saved games carry: where each group stood at four times of each
/// day.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    // Each day's history has four slots (index 0 to 3), from sunrise to sunset.
    private const int BattleMapsSlotsPerDay = 4;

    /// <summary>
    /// Fills ScenarioData.BattleMapsItems for the battle-map history: every slot whose time the
    /// clock has reached gets each group's place (its units' centre, NullHex while it has none on
    /// the map). Called each cycle and before a save, so it records each slot once.
    /// </summary>
    public void FillBattleMaps()
    {
        int index;
        DateTime slotTime = NextBattleMapsSlot(ScenarioData.BattleMapsNextTimestamp, out index);
        while (slotTime <= ScenarioData.GameTime)
        {
            int day = (slotTime.Date - ScenarioData.GameStartTime.Date).Days;
            foreach (Group group in ScenarioData.Groups.Concat(ScenarioData.GroupsInactive).OrderBy(x => x.GroupId))
            {
                bool onMap = ScenarioData.Groups.Contains(group);
                if (onMap)
                {
                    group.UpdateCentroid();
                }
                ScenarioData.BattleMapsItems.Add(new BattleMapsItem(day, index, group.GroupId, onMap ? group.CentroidHex : GameGlobal.NullHex));
            }
            ScenarioData.BattleMapsLastDay = day;
            ScenarioData.BattleMapsLastIndex = index;
            slotTime = NextBattleMapsSlot(slotTime.AddSeconds(1), out index);
        }
        ScenarioData.BattleMapsNextTimestamp = slotTime;
    }

    // The first slot at or after the given time, and its index in its day.
    private static DateTime NextBattleMapsSlot(DateTime time, out int index)
    {
        for (DateTime date = time.Date; ; date = date.AddDays(1))
        {
            for (index = 0; index < BattleMapsSlotsPerDay; index++)
            {
                DateTime slot = BattleMapsSlotTime(date, index);
                if (slot >= time)
                {
                    return slot;
                }
            }
        }
    }

    private static DateTime BattleMapsSlotTime(DateTime date, int index)
    {
        TimeSpan sunrise = Util.GetSunrise(date);
        TimeSpan daylight = Util.GetSunset(date) - sunrise;
        // Whole seconds, so the time written to a save reads back as the same slot.
        return date.Date + sunrise + TimeSpan.FromSeconds(Math.Floor(daylight.TotalSeconds * index / (BattleMapsSlotsPerDay - 1)));
    }
}
