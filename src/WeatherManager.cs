/*
 * Picks one day's weather. It takes weekly sandstorm and rainstorm chances for the date, raises a
 * chance when today has that weather but neither earlier day did, then reads a single roll against
 * stacked bands. GetChance turns the date into a week through GetWeek, so both tables hold 52
 * weekly entries. HexCoordinateValue separately pairs a hex coordinate with a float.
 */
using System;
using UnityEngine;
public static class WeatherManager
{
    public static WeatherType GetWeather(DateTime date, WeatherType weatherToday, WeatherType? weatherYesterday, WeatherType? weatherTwoDaysAgo)
    {
        var sandstormChance = GetChance(WeatherChanceType.Sandstorm, date);
        var rainstormChance = GetChance(WeatherChanceType.Rainstorm, date);

        // The int overload of Random.Range excludes the maximum, so the roll is 0 to 100
        // inclusive.
        var weatherRoll = UnityEngine.Random.Range(0, 101);

        //
        // Let's not have 3 consecutive days
        // of sandstorms or rainstorms
        //
        // Just increase chance
        //

        if (weatherToday == WeatherType.Sandstorm
            && weatherYesterday != WeatherType.Sandstorm
            && weatherTwoDaysAgo != WeatherType.Sandstorm)
        {
            // Adds half, truncated, e.g. 13 becomes 13 + 6 = 19. Null earlier days count as
            // not-sandstorm.
            sandstormChance += (int)(sandstormChance * 0.5f);
        }
        if (weatherToday == WeatherType.Rainstorm
            && weatherYesterday != WeatherType.Rainstorm
            && weatherTwoDaysAgo != WeatherType.Rainstorm)
        {
            // Doubles the chance, e.g. week 1 rainstorm 20 becomes 40.
            rainstormChance += rainstormChance;
        }

        //
        // Define weather
        //

        if (weatherRoll <= sandstormChance)
        {
            // Bands are inclusive and start at 0. With week-1 values 7 and 20, rolls 0-7 give
            // sandstorm, 8-27 rainstorm and 28-100 clear. A roll of 0 gives sandstorm even when
            // its chance is 0.
            return WeatherType.Sandstorm;
        }
        else if (weatherRoll <= sandstormChance + rainstormChance)
        {
            // This band starts right after the sandstorm band, so a rainstorm needs a roll above
            // sandstormChance.
            return WeatherType.Rainstorm;
        }
        else
        {
            return WeatherType.Clear;
        }
    }

    /// <summary>
    /// Returns a weekly value compared directly with the 0-100 roll. Sandstorm peaks at 14 in week
    /// 14 and drops to 1 in weeks 32-33. Rainstorm is 20 in week 1 and 0 from week 23 through 34.
    /// Any other chance type, or a week outside 1-52, returns 0.
    /// </summary>
    public static int GetChance(WeatherChanceType chanceType, DateTime date)
    {
        var weekNo = GetWeek(date);
        if (chanceType == WeatherChanceType.Sandstorm)
        {
            switch (weekNo)
            {
                case 1: return 7;
                case 2: return 7;
                case 3: return 7;
                case 4: return 8;
                case 5: return 8;
                case 6: return 9;
                case 7: return 10;
                case 8: return 11;
                case 9: return 11;
                case 10: return 12;
                case 11: return 12;
                case 12: return 13;
                case 13: return 13;
                case 14: return 14;
                case 15: return 12;
                case 16: return 11;
                case 17: return 10;
                case 18: return 9;
                case 19: return 8;
                case 20: return 7;
                case 21: return 6;
                case 22: return 5;
                case 23: return 4;
                case 24: return 4;
                case 25: return 3;
                case 26: return 3;
                case 27: return 2;
                case 28: return 2;
                case 29: return 2;
                case 30: return 2;
                case 31: return 2;
                case 32: return 1;
                case 33: return 1;
                case 34: return 2;
                case 35: return 2;
                case 36: return 3;
                case 37: return 3;
                case 38: return 3;
                case 39: return 3;
                case 40: return 4;
                case 41: return 4;
                case 42: return 4;
                case 43: return 4;
                case 44: return 4;
                case 45: return 4;
                case 46: return 4;
                case 47: return 5;
                case 48: return 5;
                case 49: return 6;
                case 50: return 6;
                case 51: return 6;
                case 52: return 6;
            }
        }
        if (chanceType == WeatherChanceType.Rainstorm)
        {
            switch (weekNo)
            {
                case 1: return 20;
                case 2: return 19;
                case 3: return 18;
                case 4: return 17;
                case 5: return 16;
                case 6: return 15;
                case 7: return 14;
                case 8: return 12;
                case 9: return 11;
                case 10: return 10;
                case 11: return 9;
                case 12: return 8;
                case 13: return 6;
                case 14: return 5;
                case 15: return 4;
                case 16: return 3;
                case 17: return 3;
                case 18: return 2;
                case 19: return 2;
                case 20: return 2;
                case 21: return 1;
                case 22: return 1;
                case 23: return 0;
                case 24: return 0;
                case 25: return 0;
                case 26: return 0;
                case 27: return 0;
                case 28: return 0;
                case 29: return 0;
                case 30: return 0;
                case 31: return 0;
                case 32: return 0;
                case 33: return 0;
                case 34: return 0;
                case 35: return 1;
                case 36: return 2;
                case 37: return 3;
                case 38: return 4;
                case 39: return 5;
                case 40: return 6;
                case 41: return 7;
                case 42: return 8;
                case 43: return 9;
                case 44: return 10;
                case 45: return 10;
                case 46: return 11;
                case 47: return 12;
                case 48: return 14;
                case 49: return 16;
                case 50: return 17;
                case 51: return 18;
                case 52: return 19;
            }
        }

        return 0;
    }
    public static int GetWeek(DateTime date)
    {
        // Day 1 through 7 give week 1, day 8 gives week 2 and day 364 gives week 52.
        var weekNo = Mathf.CeilToInt(date.DayOfYear / 7f);

        if (weekNo < 0)
        {
            weekNo = 1;
        }
        // Days 365 and 366 round up to 53 and fold into week 52, so the tables need no 53rd entry.
        if (weekNo > 52)
        {
            weekNo = 52;
        }

        return weekNo;
    }
}
/// <summary>
/// Pairs a hex coordinate with a float value, copied as-is by the constructor.
/// </summary>
public struct HexCoordinateValue
{
    public HexMap.HexCoordinates Hex;
    public float Value;

    public HexCoordinateValue(HexMap.HexCoordinates hex, float value)
    {
        Hex = hex;
        Value = value;
    }
}
