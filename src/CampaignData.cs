using System;
using System.Collections.Generic;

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
    /// Records the finished battle and moves the campaign on to the next scenario.
    /// </summary>
    public static void EndCampaignBattle(bool axisVictory)
    {
        throw new NotImplementedException("issue 9: Campaign");
    }
}
