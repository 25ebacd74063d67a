/*
 * Runs the supply model for both sides. SpendSupply drains fuel from moving stacks and ammo from
 * stacks in combat, then reports a unit that runs dry either locally or to the other player.
 * ResupplyCycle and ResupplyAllUnits copy each side's base grids, weight hexes at and around enemy
 * stacks with 255, and refresh the side's pathfinder. Each stack is then routed to its cheapest
 * friendly supply source, and a unit is refilled once its round-trip time has passed.
 * ResupplyCycle handles a few stacks per call through a static cursor, while EndDay resupplies
 * every stack and, on map 3, adds random Axis fuel.
 */
using AStar;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SupplyManager
{
    #region SpendSupply Methods
    /// <summary>
    /// An empty unit spends from the first other unit in its stack. That unit can therefore be
    /// charged for several empty units in one call; if it is empty too, nothing is spent.
    /// </summary>
    public static void SpendSupply(float gameTimeDelta)
    {
        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            Stack stack = ScenarioData.Stacks[i];

            for (int u = 0; u < stack.Units.Count; u++)
            {
                Unit unit = stack.Units[u];

                if (stack.IsMoving)
                {
                    if (unit.SupplyFuel > 0)
                    {
                        SpendFuel(unit, gameTimeDelta);
                    }
                    else
                    {
                        SpendFuel(OtherUnit(stack, unit), gameTimeDelta);
                    }
                }

                if (stack.InCombat)
                {
                    if (unit.SupplyAmmo > 0)
                    {
                        SpendAmmo(unit, gameTimeDelta);
                    }
                    else
                    {
                        SpendAmmo(OtherUnit(stack, unit), gameTimeDelta);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fuel is spent only while some is left, and the value is clamped at zero. The report fires
    /// when the value crosses below zero, so it fires once per run-out; a drop that lands exactly
    /// on zero is not reported. Example: 0.5 fuel minus 1 gives -0.5, which is set to 0 and
    /// reported.
    /// </summary>
    private static void SpendFuel(Unit unit, float gameTimeDelta)
    {
        if (unit == null)
        {
            return;
        }

        if (unit.SupplyFuel > 0)
        {
            unit.SupplyFuel -= GetFuelExpenditure(unit, gameTimeDelta);

            if (unit.SupplyFuel < 0)
            {
                unit.SupplyFuel = 0;

                // Units of the side the local player does not control are reported through a
                // queued multiplayer message serialised with JsonUtility; the player's own units
                // go straight to the local panel.
                if (unit.IsAxis != ScenarioData.IsPlayerAxis)
                {
                    //Send to other player
                    GameGlobal.AddMultiplayerCycle(
                        NetworkMessageType.Data_AddNotification,
                        0,
                        JsonUtility.ToJson(
                            new Data_AddNotification(
                                NotificationType.UnitNoFuel,
                                null,
                                true,
                                "NO FUEL: " +
                                unit.UnitName + " (" + unit.GroupName + ")",
                                unit.Hex)),
                        0);
                }
                else
                {
                    PanelNotification.AddNotification(
                        NotificationType.UnitNoFuel,
                        null,
                        true,
                        "NO FUEL: " +
                        unit.UnitName + " (" + unit.GroupName + ")",
                        unit.Hex);
                }
            }
        }
    }
    /// <summary>
    /// Mirrors SpendFuel for ammo: spends only from a unit that has ammo, clamps at zero and
    /// reports only when the value crosses below zero.
    /// </summary>
    private static void SpendAmmo(Unit unit, float gameTimeDelta)
    {
        if (unit == null)
        {
            return;
        }

        if (unit.SupplyAmmo > 0)
        {
            unit.SupplyAmmo -= GetAmmoExpenditure(unit, gameTimeDelta);

            if (unit.SupplyAmmo < 0)
            {
                unit.SupplyAmmo = 0;

                if (unit.IsAxis != ScenarioData.IsPlayerAxis)
                {
                    //Send to other player
                    GameGlobal.AddMultiplayerCycle(
                        NetworkMessageType.Data_AddNotification,
                        0,
                        JsonUtility.ToJson(
                            new Data_AddNotification(
                                NotificationType.UnitNoAmmo,
                                null,
                                true,
                                "NO AMMO: " +
                                unit.UnitName + " (" + unit.GroupName + ")",
                                unit.Hex)),
                        0);
                }
                else
                {
                    PanelNotification.AddNotification(
                        NotificationType.UnitNoAmmo,
                        null,
                        true,
                        "NO AMMO: " +
                        unit.UnitName + " (" + unit.GroupName + ")",
                        unit.Hex);
                }
            }
        }
    }
    /// <summary>
    /// Returns the first unit in the stack that is a different object from the given one, or null
    /// for a single-unit stack. It does not check whether that unit has any supply left.
    /// </summary>
    private static Unit OtherUnit(Stack stack, Unit unit)
    {
        for (int u = 0; u < stack.Units.Count; u++)
        {
            Unit otherUnit = stack.Units[u];

            if (otherUnit != unit)
            {
                return otherUnit;
            }
        }

        return null;
    }
    #endregion

    #region ResupplyCycle
    /// <summary>
    /// Per-side pathfinders, created on the first resupply and afterwards handed the freshly
    /// prepared grids through Update.
    /// </summary>
    public static PathFinderFast PathFinderAX;
    public static PathFinderFast PathFinderAL;
    /// <summary>
    /// Working copies, six per side, with one byte per map cell. This class writes enemy weights
    /// only into these copies and never into the GameGlobal base grids.
    /// </summary>
    private static byte[] _supplyGridAX1 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAX2 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAX3 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAX4 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAX5 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAX6 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL1 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL2 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL3 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL4 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL5 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    private static byte[] _supplyGridAL6 = new byte[GameGlobal.GridCols * GameGlobal.GridRows];
    /// <summary>
    /// Cursor into ScenarioData.Stacks where the next ResupplyCycle starts; it keeps its value
    /// between calls and wraps to 0.
    /// </summary>
    private static int _fromStackIndex = 0;
    public static void ResupplyCycle()
    {
        PrepareSupplyMaps();

        if (PathFinderAX == null)
        {
            PathFinderAX = new PathFinderFast(_supplyGridAX1, _supplyGridAX2, _supplyGridAX3, _supplyGridAX4, _supplyGridAX5, _supplyGridAX6);
        }
        else
        {
            PathFinderAX.Update(_supplyGridAX1, _supplyGridAX2, _supplyGridAX3, _supplyGridAX4, _supplyGridAX5, _supplyGridAX6);
        }

        if (PathFinderAL == null)
        {
            PathFinderAL = new PathFinderFast(_supplyGridAL1, _supplyGridAL2, _supplyGridAL3, _supplyGridAL4, _supplyGridAL5, _supplyGridAL6);
        }
        else
        {
            PathFinderAL.Update(_supplyGridAL1, _supplyGridAL2, _supplyGridAL3, _supplyGridAL4, _supplyGridAL5, _supplyGridAL6);
        }

        // At most three stacks are visited per call. With 10 stacks, calls cover 0-2, 3-5 and 6-8,
        // then 9 alone, after which the cursor wraps to 0.
        int limit = _fromStackIndex + 3;
        if (limit > ScenarioData.Stacks.Count)
        {
            limit = ScenarioData.Stacks.Count;
        }

        for (int i = _fromStackIndex; i < limit; i++)
        {
            Stack stack = ScenarioData.Stacks[i];
            // The stack is checked if any one of its units is due.
            bool supplyCheck = false;
            for (int u = 0; u < stack.Units.Count; u++)
            {
                Unit unit = stack.Units[u];

                //Time to resupply?
                if (GameGlobal.GameTimeElapsed >= unit.NextResupply)
                {
                    supplyCheck = true;
                }
                else if (GameGlobal.GameTimeElapsed < unit.LastResupply)
                {
                    // A LastResupply later than the current elapsed time resets both timestamps,
                    // so the next comparison is made against 0.
                    unit.LastResupply = 0;
                    unit.NextResupply = 0;
                }
            }

            // The cursor follows the stack just handled, so after an early break the increment
            // below makes the next call start at the following stack.
            _fromStackIndex = i;

            //Resupply attempt
            if (supplyCheck)
            {
                //Last supply source not lost
                if (!ResupplyCycleCheck(stack))
                {
                    //Only one source under threat at a time
                    break;
                }
            }
        }

        // The cursor also wraps when the stack list is empty or has shrunk below it.
        _fromStackIndex++;
        if (_fromStackIndex >= ScenarioData.Stacks.Count)
        {
            _fromStackIndex = 0;
        }
    }
    /// <summary>
    /// Prepares the grids the same way but checks every stack regardless of NextResupply. A unit is
    /// still refilled only if its round trip has elapsed.
    /// </summary>
    public static void ResupplyAllUnits()
    {
        PrepareSupplyMaps();

        if (PathFinderAX == null)
        {
            PathFinderAX = new PathFinderFast(_supplyGridAX1, _supplyGridAX2, _supplyGridAX3, _supplyGridAX4, _supplyGridAX5, _supplyGridAX6);
        }
        else
        {
            PathFinderAX.Update(_supplyGridAX1, _supplyGridAX2, _supplyGridAX3, _supplyGridAX4, _supplyGridAX5, _supplyGridAX6);
        }

        if (PathFinderAL == null)
        {
            PathFinderAL = new PathFinderFast(_supplyGridAL1, _supplyGridAL2, _supplyGridAL3, _supplyGridAL4, _supplyGridAL5, _supplyGridAL6);
        }
        else
        {
            PathFinderAL.Update(_supplyGridAL1, _supplyGridAL2, _supplyGridAL3, _supplyGridAL4, _supplyGridAL5, _supplyGridAL6);
        }

        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            ResupplyCycleCheck(ScenarioData.Stacks[i]);
        }
    }
    /// <summary>
    /// Each same-side source becomes a candidate with a cost equal to the G of the first returned
    /// path node plus DistanceToDump, doubled in a sandstorm; for example G 12 plus 8 gives 20, or
    /// 40 in a sandstorm. A source on the stack's own hex costs 0, and any other unreachable source
    /// is counted. The method returns true when fewer than two same-side sources are unreachable.
    /// </summary>
    private static bool ResupplyCycleCheck(Stack stack)
    {
        Dictionary<SupplySource, SupplySourcePath> eligibleNodes = new Dictionary<SupplySource, SupplySourcePath>();
        int supplySourceEnemyZOCCount = 0;

        //Check supply sources
        for (int i = 0; i < ScenarioData.SupplySources.Count; i++)
        {
            SupplySource supplySource = ScenarioData.SupplySources[i];

            //Hasn't been captured yet
            if (supplySource.IsAxis == stack.IsAxis)
            {
                //Supply Check (AX or AL)
                List<PathFinderFast.PathFinderNode> path = (stack.IsAxis ? PathFinderAX : PathFinderAL).FindPath(
                    supplySource.Hex, stack.HexCoord, true);

                //Can a path be found from SS to Unit?
                if (path != null && path.Count > 0)
                {
                    int _distance = (int)path[0].G + supplySource.DistanceToDump;
                    if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm)
                    {
                        _distance *= 2;
                    }

                    eligibleNodes.Add(supplySource, new SupplySourcePath(
                        supplySource, path.ToList(), _distance));
                }
                else if (supplySource.Hex.Equals(stack.HexCoord))
                {
                    eligibleNodes.Add(supplySource, new SupplySourcePath(
                        supplySource, new List<PathFinderFast.PathFinderNode>(), 0));
                }
                else
                {
                    supplySourceEnemyZOCCount++;
                }
            }
        }

        //Check for closest supply source
        KeyValuePair<SupplySource, SupplySourcePath>? closestSupplySourcePath = null;
        // Because the comparison is strictly less-than, ties keep whichever candidate is
        // enumerated first.
        int closestDistance = Int32.MaxValue;
        foreach (var ssPath in eligibleNodes)
        {
            if (ssPath.Value.Distance < closestDistance)
            {
                closestSupplySourcePath = ssPath;
                closestDistance = ssPath.Value.Distance;
            }
        }

        //Resupply
        for (int u = 0; u < stack.Units.Count; u++)
        {
            Unit unit = stack.Units[u];

            //Last time this stack resupplied
            if (closestSupplySourcePath != null)
            {
                //Get route-trip-time
                unit.SupplyRTT = GetRTT(closestSupplySourcePath.Value.Value.Distance);

                //Calculate time passed since last resupply
                float _timePassed = GameGlobal.GameTimeElapsed - unit.LastResupply;
                // RTT is in hours, and elapsed time is compared in seconds. Example: cost 30 gives
                // an RTT of 3 h (10800 s). If 12000 s have passed, the unit is refilled and
                // rechecked in 3 h; if only 7200 s have passed, it is rechecked in 1+3-2 = 2 h.
                if ((unit.SupplyRTT * 3600f) <= _timePassed)
                {
                    //Resupply
                    ResupplyUnit(unit, closestSupplySourcePath.Value.Key, closestSupplySourcePath.Value.Value.Path);

                    //Next resupply
                    CalculateResupplyTime(unit.SupplyRTT, unit);
                }
                else
                {
                    //Next resupply
                    CalculateResupplyTime(1f + unit.SupplyRTT - (_timePassed / 3600f), unit);
                }

                // The route and source are stored even when no refill happened, so they always
                // show the current cheapest source.
                unit.SupplyPath = Util.FinderPathToPositionList(closestSupplySourcePath.Value.Value.Path, GameGlobal.LandMap);
                unit.SupplySourceLast = closestSupplySourcePath.Value.Key;
            }
            else
            {
                // With no reachable source, an RTT of 999 h puts the ETA far away, while the next
                // check is still capped at 4 h; SupplySourceLast keeps its old value.
                unit.SupplyRTT = 999;
                unit.SupplyPath = null;

                //Next resupply
                CalculateResupplyTime(unit.SupplyRTT, unit);
            }
        }

        return (supplySourceEnemyZOCCount) < 2;
    }
    /// <summary>
    /// Each unit of cost adds 0.1 h, with a floor of 2 h; for example 15 gives 2 and 40 gives 4.
    /// </summary>
    private static float GetRTT(int sourceDistance)
    {
        float rtt = sourceDistance * .1f;
        if (rtt < 2)
        {
            //Minimum RTT of 2 hours (1 hour each way)
            rtt = 2;
        }

        return rtt;
    }
    /// <summary>
    /// The next check is never more than 4 h away even when the trip is longer, while the ETA keeps
    /// the full trip; for example RTT 6 gives a check in 4 h and an ETA in 6 h.
    /// </summary>
    private static void CalculateResupplyTime(float rtt, Unit unit)
    {
        //Max 4 hour delay between trips
        float delay = rtt;
        if (delay > 4)
        {
            delay = 4;
        }

        unit.NextResupply = GameGlobal.GameTimeElapsed + (delay * 3600f);
        unit.ResupplyETA = GameGlobal.GameTimeElapsed + (rtt * 3600f);
    }
    /// <summary>
    /// Fuel is topped up to the unit's maximum and ammo is set to its maximum. On map 3, Axis fuel
    /// is capped by the shared cache and taken from it; for example, a maximum of 8 with 3 held and
    /// 2 in the cache adds 2 and empties the cache.
    /// </summary>
    private static void ResupplyUnit(Unit unit, SupplySource supplySource, List<PathFinderFast.PathFinderNode> supplyPath)
    {
        float fuelAllowance = GetSupplyFuelMax(unit.Symbol) - unit.SupplyFuel;

        //Fuel Context
        if (ScenarioData.ScenarioMap == 3 && unit.IsAxis)
        {
            if (fuelAllowance > ScenarioData.AxisFuel)
            {
                fuelAllowance = ScenarioData.AxisFuel;
            }

            //Reduce total cache
            ScenarioData.AxisFuel -= fuelAllowance;
        }

        // ResupplyCycleCheck subtracts this timestamp to decide whether the next round trip has
        // elapsed.
        unit.LastResupply = GameGlobal.GameTimeElapsed;
        unit.SupplyFuel += fuelAllowance;
        unit.SupplyAmmo = GetSupplyAmmoMax(unit.Symbol);
        unit.SupplyPath = Util.FinderPathToPositionList(supplyPath, GameGlobal.LandMap);
        unit.SupplySourceLast = supplySource;
    }
    /// <summary>
    /// Resupplies every stack first, then on map 3 delivers Axis fuel once GameTime reaches the
    /// scheduled date and schedules the next delivery.
    /// </summary>
    public static void EndDay()
    {
        ResupplyAllUnits();

        //Calculate Fuel
        if (ScenarioData.ScenarioMap == 3 &&
            ScenarioData.GameTime >= ScenarioData.AxisFuelNextResupply)
        {
            // The int overload of Random.Range excludes its maximum, so the delivery is 100 to
            // 400.
            float fuelIncrease = UnityEngine.Random.Range(100, 401);

            ScenarioData.AxisFuel += fuelIncrease;

            // Only an Axis player is told about the delivery.
            if (ScenarioData.IsPlayerAxis)
            {
                PanelNotification.AddNotification(NotificationType.FuelArrived,
                    null, true, "FUEL ARRIVED: " + ((int)fuelIncrease), GameGlobal.NullHex);
            }

            CalculateAxisFuelResupplyDate();
        }
    }
    /// <summary>
    /// Before SecondAlameinDate the next delivery comes 3 to 5 days later; after it, 5 to 8 days
    /// later, since the int ranges exclude their maximum.
    /// </summary>
    private static void CalculateAxisFuelResupplyDate()
    {
        if (ScenarioData.GameTime < GameGlobal.SecondAlameinDate)
        {
            //Supplied by Sea
            ScenarioData.AxisFuelNextResupply = ScenarioData.GameTime.AddDays(
                UnityEngine.Random.Range(3, 6));
        }
        else
        {
            //No Naval Blockade (Supplied by Air)
            ScenarioData.AxisFuelNextResupply = ScenarioData.GameTime.AddDays(
                UnityEngine.Random.Range(5, 9));
        }
    }
    /// <summary>
    /// Base grids are copied first, so weights left from the previous call are cleared. Each stack
    /// that is not routed then weights its own hex, its 6 neighbours and its 12 hexes at radius 2
    /// in the enemy's grids; a routed stack leaves enemy routes untouched.
    /// </summary>
    private static void PrepareSupplyMaps()
    {
        Buffer.BlockCopy(GameGlobal.GridSupplyAX1, 0, _supplyGridAX1, 0, GameGlobal.GridSupplyAX1.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAX2, 0, _supplyGridAX2, 0, GameGlobal.GridSupplyAX2.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAX3, 0, _supplyGridAX3, 0, GameGlobal.GridSupplyAX3.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAX4, 0, _supplyGridAX4, 0, GameGlobal.GridSupplyAX4.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAX5, 0, _supplyGridAX5, 0, GameGlobal.GridSupplyAX5.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAX6, 0, _supplyGridAX6, 0, GameGlobal.GridSupplyAX6.Length);

        Buffer.BlockCopy(GameGlobal.GridSupplyAL1, 0, _supplyGridAL1, 0, GameGlobal.GridSupplyAL1.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAL2, 0, _supplyGridAL2, 0, GameGlobal.GridSupplyAL2.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAL3, 0, _supplyGridAL3, 0, GameGlobal.GridSupplyAL3.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAL4, 0, _supplyGridAL4, 0, GameGlobal.GridSupplyAL4.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAL5, 0, _supplyGridAL5, 0, GameGlobal.GridSupplyAL5.Length);
        Buffer.BlockCopy(GameGlobal.GridSupplyAL6, 0, _supplyGridAL6, 0, GameGlobal.GridSupplyAL6.Length);

        for (int i = 0; i < ScenarioData.Stacks.Count; i++)
        {
            Stack stack = ScenarioData.Stacks[i];
            if (stack.InRout)
            {
                //Not eligible
                continue;
            }

            byte[] supplyGrid1;
            byte[] supplyGrid2;
            byte[] supplyGrid3;
            byte[] supplyGrid4;
            byte[] supplyGrid5;
            byte[] supplyGrid6;

            // An Axis stack marks the Allied grids and vice versa, so a stack affects only its
            // enemy's supply routes.
            if (stack.IsAxis)
            {
                supplyGrid1 = _supplyGridAL1;
                supplyGrid2 = _supplyGridAL2;
                supplyGrid3 = _supplyGridAL3;
                supplyGrid4 = _supplyGridAL4;
                supplyGrid5 = _supplyGridAL5;
                supplyGrid6 = _supplyGridAL6;
            }
            else
            {
                supplyGrid1 = _supplyGridAX1;
                supplyGrid2 = _supplyGridAX2;
                supplyGrid3 = _supplyGridAX3;
                supplyGrid4 = _supplyGridAX4;
                supplyGrid5 = _supplyGridAX5;
                supplyGrid6 = _supplyGridAX6;
            }

            // enemyHex lets the stack's own hex skip the ZOC test but not the supply-source test.
            SetGridWeights(stack.HexCoord.Col, stack.HexCoord.Row, 255, !stack.IsAxis,
                supplyGrid1, supplyGrid2, supplyGrid3, supplyGrid4, supplyGrid5, supplyGrid6, true);

            //Distance-1
            HexMap.HexCoordinates _hexCoord;
            for (int n = 1; n <= 6; n++)
            {
                _hexCoord = Util.GetAdjacentHex(stack.HexCoord, n);

                SetGridWeights(_hexCoord.Col, _hexCoord.Row, 255, !stack.IsAxis,
                    supplyGrid1, supplyGrid2, supplyGrid3, supplyGrid4, supplyGrid5, supplyGrid6);
            }

            //Distance-2
            for (int l = 1; l <= 12; l++)
            {
                _hexCoord = Util.GetAdjacentHex_Radius2(stack.HexCoord, l);

                SetGridWeights(_hexCoord.Col, _hexCoord.Row, 255, !stack.IsAxis,
                    supplyGrid1, supplyGrid2, supplyGrid3, supplyGrid4, supplyGrid5, supplyGrid6);
            }
        }
    }
    /// <summary>
    /// Negative coordinates or an index past the grid length are ignored. Hexes where
    /// GameGlobal.IsInsideZOCActive holds for the grid's side, unless enemyHex is set, or within 10
    /// hexes of that side's entry source, are left as they are. Otherwise the same weight goes into
    /// all six grids.
    /// </summary>
    private static void SetGridWeights(int col, int row, byte weight, bool isAxis,
        byte[] grid1, byte[] grid2, byte[] grid3, byte[] grid4, byte[] grid5, byte[] grid6,
        bool enemyHex = false)
    {
        if (col < 0 || row < 0)
        {
            return;
        }

        int loc = GameGlobal.GridLocation(col, row);

        if (loc >= grid1.Length)
        {
            return;
        }

        //Ignore enemy ZOC
        if (!enemyHex && GameGlobal.IsInsideZOCActive(isAxis, col, row))
        {
            return;
        }

        if (IsSupplySourceZOC(isAxis, col, row))
        {
            return;
        }

        grid1[loc] = weight;
        grid2[loc] = weight;
        grid3[loc] = weight;
        grid4[loc] = weight;
        grid5[loc] = weight;
        grid6[loc] = weight;
    }
    /// <summary>
    /// True within 10 offset hexes of the side's entry supply source, so enemy stacks there never
    /// weight that side's grid; false when the side has no entry source.
    /// </summary>
    private static bool IsSupplySourceZOC(bool isAxis, int col, int row)
    {
        SupplySource entrySS = AIData.GetEntrySupplySource(isAxis);
        if (entrySS != null)
        {
            if (Util.HexOffsetDistance(entrySS.Hex.Col, entrySS.Hex.Row, col, row) <= 10)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Supply Calculations
    public static void Initialize()
    {
        // Only on map 3 at game start is the first Axis fuel delivery scheduled; the fuel cache is
        // not used on other maps.
        if (ScenarioData.ScenarioMap == 3 && ScenarioData.IsGameStart())
        {
            CalculateAxisFuelResupplyDate();
        }
    }

    /// <summary>
    /// Recon is checked before movement type and gets 16. Mot and Mech get 8, and anything else
    /// gets 0, so those units gain no fuel on resupply.
    /// </summary>
    public static float GetSupplyFuelMax(UnitSymbol unitSymbol)
    {
        MovementType movement = Unit.GetMovement(unitSymbol);

        if (unitSymbol == UnitSymbol.Recon)
        {
            return 16;
        }

        //Mot and Mech same fuel capacity
        if (movement == MovementType.Mot)
        {
            return 8;
        }
        else if (movement == MovementType.Mech)
        {
            return 8;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Tank and AntiTank hold 8, Infantry and Artillery hold 4, and other types hold 0.
    /// </summary>
    public static float GetSupplyAmmoMax(UnitSymbol unitSymbol)
    {
        UnitType unitType = Unit.GetUnitType(unitSymbol);

        if (unitType == UnitType.Tank)
        {
            return 8;
        }
        if (unitType == UnitType.AntiTank)
        {
            return 8;
        }
        if (unitType == UnitType.Infantry)
        {
            return 4;
        }
        if (unitType == UnitType.Artillery)
        {
            return 4;
        }

        return 0;
    }

    /// <summary>
    /// gameTimeDelta is in seconds, so Mot spends 1 per hour and Mech 2 per hour; a full 8 lasts
    /// Mech 4 h and Mot 8 h of movement. Other movement types spend 0.
    /// </summary>
    public static float GetFuelExpenditure(Unit unit, float gameTimeDelta)
    {
        if (unit.Movement == MovementType.Mot)
        {
            return gameTimeDelta * 1f / 3600f;
        }
        else if (unit.Movement == MovementType.Mech)
        {
            return gameTimeDelta * 2f / 3600f;
        }
        else
        {
            return gameTimeDelta * 0f / 3600f;
        }
    }
    /// <summary>
    /// Tank and AntiTank spend 2 per hour and Infantry 1 per hour; Artillery holds 4 ammo but
    /// spends none here.
    /// </summary>
    public static float GetAmmoExpenditure(Unit unit, float gameTimeDelta)
    {
        if (unit.TypeOfUnit == UnitType.Tank)
        {
            return gameTimeDelta * 2f / 3600f;
        }
        else if (unit.TypeOfUnit == UnitType.AntiTank)
        {
            return gameTimeDelta * 2f / 3600f;
        }
        else if (unit.TypeOfUnit == UnitType.Infantry)
        {
            return gameTimeDelta * 1f / 3600f;
        }
        else
        {
            return 0f;
        }
    }
    #endregion
}

/// <summary>
/// One candidate route: the source, its path nodes and the cost used to choose the cheapest source,
/// with 0 meaning the source is on the stack's hex.
/// </summary>
public class SupplySourcePath
{
    public SupplySource Source;
    public List<PathFinderFast.PathFinderNode> Path;
    public int Distance;

    public SupplySourcePath(SupplySource source, List<PathFinderFast.PathFinderNode> path, int distance)
    {
        Source = source;
        Path = path;
        Distance = distance;
    }
}
