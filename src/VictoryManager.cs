/*
 * Checks every stack that is not in rout against objectives, non-entry supply sources and
 * airfields, and hands any site held by the other side to the stack's side. It then judges victory
 * from objective ownership alone. Each capture writes the new owner and scores or fuel into
 * ScenarioData. It queues a network notification whose "captured"/"lost" sense is the opposite of
 * the one shown locally, then shows the local one.
 */
using System;
using System.Linq;
using UnityEngine;
public static class VictoryManager
{
    /// <summary>
    /// Points the eliminating side gains in UnitEliminated; the side that lost the unit gets
    /// _unitLostPoints.
    /// </summary>
    private static int _unitCapturedPoints = 2;
    private static int _unitLostPoints = -1;

    public static VictoryData CheckVictory()
    {
        // The owner is set during the loop, so a second stack of the same side in that hex no
        // longer differs from it and does not capture it again.
        foreach (var stack in ScenarioData.Stacks.Where(x => !x.InRout).ToList())
        {
            foreach (var objective in ScenarioData.Objectives)
            {
                if (stack.InHex(objective.Hex)
                    && stack.IsAxis != objective.IsAxis)
                {
                    CaptureObjective(objective, stack.IsAxis);
                }
            }
            foreach (var supplySource in ScenarioData.SupplySources)
            {
                // Entry supply sources are never captured.
                if (!supplySource.IsEntry
                    && stack.InHex(supplySource.Hex)
                    && stack.IsAxis != supplySource.IsAxis)
                {
                    CaptureSupplySource(supplySource, stack.IsAxis);
                }
            }
            foreach (var airfield in ScenarioData.Airfields)
            {
                if (!airfield.IsEntry
                    && stack.InHex(airfield.Hex)
                    && stack.IsAxis != airfield.IsAxis)
                {
                    CaptureAirfield(airfield, stack.IsAxis);
                }
            }
        }
        return GetVictoryData();
    }
    /// <summary>
    /// With no objectives the count test is 0 &gt;= 0, which is true, so groups unlock.
    /// </summary>
    public static void CheckUnlockAllGroups()
    {
        if (ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Count() >= ScenarioData.Objectives.Count)
        {
            CombatManager.UnlockAllGroups(null);
        }
    }

    /// <summary>
    /// Does not check the current owner, so a direct call with the side that already holds the
    /// objective still moves the score.
    /// </summary>
    public static void CaptureObjective(Objective objective, bool isAxis)
    {
        objective.IsAxis = isAxis;

        //
        // Add notification
        //

        var type = isAxis ? NotificationType.ObjectiveAX : NotificationType.ObjectiveAL;

        // The flag and text are the inverse of the local call below, so the other side's point of
        // view goes into the payload.
        GameGlobal.AddMultiplayerCycle(
            NetworkMessageType.Data_AddNotification, 0,
            JsonUtility.ToJson(new Data_AddNotification(type, isAxis != ScenarioData.IsPlayerAxis, true,
                (isAxis != ScenarioData.IsPlayerAxis ? "OBJECTIVE CAPTURED: " : "OBJECTIVE LOST: ") + objective.ObjectiveName, objective.Hex)), 0);

        PanelNotification.AddNotification(type, isAxis == ScenarioData.IsPlayerAxis, true,
                (isAxis == ScenarioData.IsPlayerAxis ? "OBJECTIVE CAPTURED: " : "OBJECTIVE LOST: ") + objective.ObjectiveName, objective.Hex);

        //
        // Update victory points
        //

        if (isAxis)
        {
            ScenarioData.ScoreAX++;
            ScenarioData.ScoreAL--;
        }
        else
        {
            ScenarioData.ScoreAX--;
            ScenarioData.ScoreAL++;
        }
    }
    /// <summary>
    /// Captures never change the score here; only fuel and ownership change.
    /// </summary>
    public static void CaptureSupplySource(SupplySource supplySource, bool isAxis)
    {
        supplySource.IsAxis = isAxis;

        //
        // Fuel is taken by Axis
        //

        var notificationText = "";
        // Only an Axis capture takes fuel. An Allied capture leaves FuelSupply untouched, so Axis
        // can take it later.
        if (isAxis
            && supplySource.FuelSupply > 0)
        {
            // n0 gives no decimals plus group separators, e.g. 1500 becomes " (Fuel taken: 1,500)"
            // in an English culture.
            notificationText = $" (Fuel taken: {supplySource.FuelSupply:n0})";
            ScenarioData.AxisFuel += supplySource.FuelSupply;
            // Zeroing stops a later recapture from paying the same fuel twice.
            supplySource.FuelSupply = 0;
        }

        //
        // Add notification
        //

        var type = NotificationType.SupplySource;

        GameGlobal.AddMultiplayerCycle(
            NetworkMessageType.Data_AddNotification, 0,
            JsonUtility.ToJson(new Data_AddNotification(type, isAxis != ScenarioData.IsPlayerAxis, true,
                (isAxis != ScenarioData.IsPlayerAxis ? "SUPPLY DEPOT CAPTURED: " : "SUPPLY DEPOT LOST: ") + supplySource.SupplySourceName + notificationText, supplySource.Hex)), 0);

        PanelNotification.AddNotification(type, isAxis == ScenarioData.IsPlayerAxis, true,
                (isAxis == ScenarioData.IsPlayerAxis ? "SUPPLY DEPOT CAPTURED: " : "SUPPLY DEPOT LOST: ") + supplySource.SupplySourceName + notificationText, supplySource.Hex);

    }
    public static void CaptureAirfield(Airfield airfield, bool isAxis)
    {
        airfield.IsAxis = isAxis;

        //
        // Add notification
        //

        var type = NotificationType.Airfield;

        GameGlobal.AddMultiplayerCycle(
            NetworkMessageType.Data_AddNotification, 0,
            JsonUtility.ToJson(new Data_AddNotification(type, isAxis != ScenarioData.IsPlayerAxis, true,
                (isAxis != ScenarioData.IsPlayerAxis ? "AIRFIELD CAPTURED: " : "AIRFIELD LOST: ") + airfield.AirfieldName, airfield.Hex)), 0);

        PanelNotification.AddNotification(type, isAxis == ScenarioData.IsPlayerAxis, true,
                (isAxis == ScenarioData.IsPlayerAxis ? "AIRFIELD CAPTURED: " : "AIRFIELD LOST: ") + airfield.AirfieldName, airfield.Hex);

        //
        // Update air force data
        //

        AirManager.AirfieldCaptured(airfield);
    }

    /// <summary>
    /// isAxis is the side that lost the unit. An Axis loss moves ScoreAX by -1 and ScoreAL by +2,
    /// using the two fields above.
    /// </summary>
    public static void UnitEliminated(bool isAxis)
    {
        if (isAxis)
        {
            ScenarioData.ScoreAX += _unitLostPoints;
            ScenarioData.ScoreAL += _unitCapturedPoints;
        }
        else
        {
            ScenarioData.ScoreAX += _unitCapturedPoints;
            ScenarioData.ScoreAL += _unitLostPoints;
        }
    }

    public static VictoryData GetVictoryData()
    {
        // The count cannot be more than the total, so this passes only when the offensive side
        // holds every objective; an empty list passes too.
        if(ScenarioData.Objectives.Where(x => x.IsAxis == ScenarioData.AxisOffensive).Count() >= ScenarioData.Objectives.Count)
        {
            return new VictoryData(ScenarioData.AxisOffensive, true);
        }
        else
        {
            // Otherwise the defending side is named, with ImmediateVictory false.
            return new VictoryData(!ScenarioData.AxisOffensive, false);
        }
    }
}
public struct VictoryData
{
    public bool AxisVictory;
    public bool ImmediateVictory;

    public VictoryData(bool axisVictory, bool immediateVictory)
    {
        AxisVictory = axisVictory;
        ImmediateVictory = immediateVictory;
    }
}
