using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// The running campaign. CampaignSave copies these fields one to one to and from the campaign
/// file.
/// </summary>
public static class CampaignData
{
    // Identifier
    public static string CampaignName;
    public static string SaveName;

    // Campaign Data
    public static DateTime CampaignStart;
    public static DateTime CampaignEnd;
    public static DateTime CampaignDate;
    public static string Description;

    // Player and Difficulty
    public static bool IsPlayerAxis;
    public static int NumberOfPlayersAX;
    public static int NumberOfPlayersAL;
    public static AILevelType AILevel;

    /// <summary>
    /// The scenario to play next; "VictoryAX", "VictoryAL" or a name containing "Draw" once the
    /// campaign is over.
    /// </summary>
    public static string CurrentScenario;

    public static float CasualtiesAX_Infantry;
    public static float CasualtiesAX_Tank;
    public static float CasualtiesAX_AntiTank;
    public static float CasualtiesAX_Artillery;
    public static float CasualtiesAX_Air;
    public static float CasualtiesAL_Infantry;
    public static float CasualtiesAL_Tank;
    public static float CasualtiesAL_AntiTank;
    public static float CasualtiesAL_Artillery;
    public static float CasualtiesAL_Air;

    public static int BattlesFought;
    public static int BattlesWon;
    public static int BattlesLost;

    public static List<CampaignLink> Links = new List<CampaignLink>();
    public static List<CampaignTimeline> Timeline = new List<CampaignTimeline>();

    public static void ClearLists()
    {
        Links.Clear();
        Timeline.Clear();
    }

    /// <summary>
    /// Records the finished battle (ScenarioData still holds it) and moves the campaign on to the
    /// next scenario: the current scenario's link names one for an Axis and one for an Allied
    /// victory. The next battle's scenario is copied into the campaign folder, as a new campaign
    /// does with its first, and the campaign file is written. A next name of "VictoryAX",
    /// "VictoryAL" or one containing "Draw" ends the campaign, as ScreenCampaign reads it.
    /// </summary>
    public static void EndCampaignBattle(bool axisVictory)
    {
        string finishedScenario = CurrentScenario;
        CampaignLink link = Links.FirstOrDefault(x => x.Scenario == finishedScenario);
        if (link == null)
        {
            throw new InvalidOperationException("The campaign has no link from scenario " + finishedScenario);
        }

        AddCasualties(true);
        AddCasualties(false);
        BattlesFought++;
        if (axisVictory == IsPlayerAxis)
        {
            BattlesWon++;
        }
        else
        {
            BattlesLost++;
        }

        // The battle's span runs to the time it ended, which is earlier than the scenario's end
        // after a surrender or an early victory.
        Timeline.Add(new CampaignTimeline(finishedScenario, ScenarioData.GameStartTime, ScenarioData.GameTime, axisVictory ? "AX" : "AL"));
        CampaignDate = ScenarioData.GameTime;
        CurrentScenario = axisVictory ? link.AX : link.AL;

        // The finished battle's file (its start, or the state saved during it) is of no more use.
        File.Delete(ScreenCampaign.GetScenarioPath(finishedScenario));
        if (IsCampaignOver())
        {
            GameGlobal.IncrementCampaignStats(IsPlayerAxis, CurrentScenario == (IsPlayerAxis ? "VictoryAX" : "VictoryAL"));
        }
        else
        {
            File.Copy(GameGlobal.ScenarioFolder + "/" + CurrentScenario + GameGlobal.ScenarioFileExtension, ScreenCampaign.GetScenarioPath(CurrentScenario), true);
        }

        ScreenCampaign.SaveCurrentCampaign();
    }

    private static bool IsCampaignOver()
    {
        return CurrentScenario.Contains("Victory") || CurrentScenario.Contains("Draw");
    }

    // The side's losses in the battle, in men, guns and aircraft, as the victory dialog counts them.
    private static void AddCasualties(bool isAxis)
    {
        DialogVictory.CalculateStrengthLosses(isAxis, out _, out _, out _, out _, out _, out int tanks, out int atGuns, out int artillery, out int infantry, out int air);
        if (isAxis)
        {
            CasualtiesAX_Infantry += infantry;
            CasualtiesAX_Tank += tanks;
            CasualtiesAX_AntiTank += atGuns;
            CasualtiesAX_Artillery += artillery;
            CasualtiesAX_Air += air;
        }
        else
        {
            CasualtiesAL_Infantry += infantry;
            CasualtiesAL_Tank += tanks;
            CasualtiesAL_AntiTank += atGuns;
            CasualtiesAL_Artillery += artillery;
            CasualtiesAL_Air += air;
        }
    }
}
