/*
 * Processes every active unit, moving pending casualties along a seven-slot queue and sorting the
 * day's losses into it. Slot 1 returns to strength and the other slots move forward one step.
 * Today's DailyLosses are then split: a random share becomes permanent deaths, random shares of
 * the survivors go into slots 1 to 6, and whatever remains goes into slot 7. SplitCasualties caps
 * each share at what is left, so the split never hands out more than the day's losses.
 */
using UnityEngine;

public static class RecoveryManager
{
    public static void RecoverUnits()
    {
        foreach (var unit in ScenarioData.UnitsActive)
        {
            // add casualties
            unit.StrengthFloat += unit.Casualties1;

            // Strenght Loss for Generals Report
            ScenarioData.AddStrengthLoss(unit, -unit.Casualties1);

            // move casualties up
            unit.Casualties1 = unit.Casualties2;
            unit.Casualties2 = unit.Casualties3;
            unit.Casualties3 = unit.Casualties4;
            unit.Casualties4 = unit.Casualties5;
            unit.Casualties5 = unit.Casualties6;
            unit.Casualties6 = unit.Casualties7;
            unit.Casualties7 = 0;

            // add todays casualties
            float original = unit.DailyLosses;
            if (unit.TypeOfUnit == UnitType.Tank)
            {
                if (unit.Country == UnitCountry.Britain || unit.Country == UnitCountry.Italy)
                {
                    // Tanks from Britain and Italy suffer more deaths (60-80%)
                    unit.CasualtiesDead += SplitCasualties(original, Random.Range(60, 81), ref unit.DailyLosses);
                }
                else
                {
                    // Tanks suffer a higher proportion of deaths (40-60%)
                    unit.CasualtiesDead += SplitCasualties(original, Random.Range(40, 61), ref unit.DailyLosses);
                }
            }
            else
            {
                // Other types suffer the same proportion of deaths (40-60%)
                unit.CasualtiesDead += SplitCasualties(original, Random.Range(40, 61), ref unit.DailyLosses);
            }

            // Read again after deaths are taken, so the slot shares are percentages of the
            // survivors.
            original = unit.DailyLosses;
            // Int Random.Range excludes its upper bound, so slot 1 takes 20-39% and slots 3 to 6
            // take 5-14% each. The upper bounds add up to more than 100%, so later slots can be
            // capped below their roll or get nothing. For example, with 5 survivors, 30% puts 1.5
            // in slot 1.
            unit.Casualties1 += SplitCasualties(original, Random.Range(20, 40), ref unit.DailyLosses);
            unit.Casualties2 += SplitCasualties(original, Random.Range(15, 25), ref unit.DailyLosses);
            unit.Casualties3 += SplitCasualties(original, Random.Range(5, 15), ref unit.DailyLosses);
            unit.Casualties4 += SplitCasualties(original, Random.Range(5, 15), ref unit.DailyLosses);
            unit.Casualties5 += SplitCasualties(original, Random.Range(5, 15), ref unit.DailyLosses);
            unit.Casualties6 += SplitCasualties(original, Random.Range(5, 15), ref unit.DailyLosses);
            // Whatever the capped shares did not use goes to the last slot, so every loss ends up
            // either dead or queued.
            unit.Casualties7 += unit.DailyLosses;

            unit.DailyLosses = 0;
        }
    }

    private static float SplitCasualties(float originalLosses, int percent, ref float number)
    {
        // Takes the share of the original total, caps it at what remains in number, and subtracts
        // it from number. For example, an original of 5 at 30% with 5 remaining gives 1.5 and
        // leaves 3.5.
        float result = originalLosses * percent / 100;
        
        if (result > number)
        {
            result = number;
        }

        number = number - result;
        return result;
    }
}
