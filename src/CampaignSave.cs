/*
 * Moves campaign-wide state between the static CampaignData and this serializable record.
 * PrepareData reads CampaignData into the record, writes dates as strings and converts each link
 * and timeline entry to its save form. LoadData clears CampaignData's lists and writes everything
 * back, parsing the dates and rebuilding the links and timeline entries. On load, the player's
 * side and AI level come from the caller rather than from the save, and the player counts follow
 * from that side.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class CampaignSave
{
    // Identifier
    public string CampaignName;
    public string SaveName;

    // Campaign Data
    public string CampaignStart;
    public string CampaignEnd;
    public string CampaignDate;
    public string Description;

    // Player and Difficulty
    public bool IsPlayerAxis;
    public int NumberOfPlayersAX;
    public int NumberOfPlayersAL;
    public AILevelType AILevel;

    public string CurrentScenario;

    public float CasualtiesAX_Infantry;
    public float CasualtiesAX_Tank;
    public float CasualtiesAX_AntiTank;
    public float CasualtiesAX_Artillery;
    public float CasualtiesAX_Air;
    public float CasualtiesAL_Infantry;
    public float CasualtiesAL_Tank;
    public float CasualtiesAL_AntiTank;
    public float CasualtiesAL_Artillery;
    public float CasualtiesAL_Air;

    public int BattlesFought;
    public int BattlesWon;
    public int BattlesLost;

    public List<CampaignLinkSave> Links = new List<CampaignLinkSave>();
    public List<CampaignTimelineSave> Timeline = new List<CampaignTimelineSave>();

    /// <summary>
    /// Leaves every field at its default with empty lists; PrepareData is what fills the record.
    /// </summary>
    public CampaignSave()
    {
    }

    /// <summary>
    /// Always returns true. It overwrites every field and rebuilds both lists, so calling it again
    /// on the same object refreshes the data without duplicating entries.
    /// </summary>
    public bool PrepareData()
    {
        CampaignName = CampaignData.CampaignName;
        SaveName = CampaignData.SaveName;
        // Only the day is kept: the time of day is dropped and midnight is appended, so a time of
        // 14:30 is stored as 00:00:00.
        CampaignStart = CampaignData.CampaignStart.ToString("yyyy-MM-dd") + " 00:00:00";
        CampaignEnd = CampaignData.CampaignEnd.ToString("yyyy-MM-dd") + " 00:00:00";
        CampaignDate = CampaignData.CampaignDate.ToString("yyyy-MM-dd") + " 00:00:00";
        Description = CampaignData.Description;

        IsPlayerAxis = CampaignData.IsPlayerAxis;
        NumberOfPlayersAX = CampaignData.NumberOfPlayersAX;
        NumberOfPlayersAL = CampaignData.NumberOfPlayersAL;
        AILevel = CampaignData.AILevel;

        CurrentScenario = CampaignData.CurrentScenario;

        CasualtiesAX_Infantry = CampaignData.CasualtiesAX_Infantry;
        CasualtiesAX_Tank = CampaignData.CasualtiesAX_Tank;
        CasualtiesAX_AntiTank = CampaignData.CasualtiesAX_AntiTank;
        CasualtiesAX_Artillery = CampaignData.CasualtiesAX_Artillery;
        CasualtiesAX_Air = CampaignData.CasualtiesAX_Air;
        CasualtiesAL_Infantry = CampaignData.CasualtiesAL_Infantry;
        CasualtiesAL_Tank = CampaignData.CasualtiesAL_Tank;
        CasualtiesAL_AntiTank = CampaignData.CasualtiesAL_AntiTank;
        CasualtiesAL_Artillery = CampaignData.CasualtiesAL_Artillery;
        CasualtiesAL_Air = CampaignData.CasualtiesAL_Air;
        BattlesFought = CampaignData.BattlesFought;
        BattlesWon = CampaignData.BattlesWon;
        BattlesLost = CampaignData.BattlesLost;

        // Cleared first so a reused record does not keep entries from an earlier call.
        Links.Clear();
        foreach (var link in CampaignData.Links)
        {
            Links.Add(new CampaignLinkSave(link));
        }

        Timeline.Clear();
        foreach (var timeline in CampaignData.Timeline)
        {
            Timeline.Add(new CampaignTimelineSave(timeline));
        }

        return true;
    }

    public void LoadData(bool isPlayerAxis, AILevelType aiLevel)
    {
        // Runs before anything is written. The loops at the end only append to CampaignData.Links
        // and Timeline.
        CampaignData.ClearLists();

        CampaignData.CampaignName = CampaignName;
        CampaignData.SaveName = SaveName;
        // Parses the "yyyy-MM-dd 00:00:00" strings that PrepareData writes. A malformed or null
        // string throws here, after the lists have already been cleared.
        CampaignData.CampaignStart = DateTime.Parse(CampaignStart);
        CampaignData.CampaignEnd = DateTime.Parse(CampaignEnd);
        CampaignData.CampaignDate = DateTime.Parse(CampaignDate);
        CampaignData.Description = Description;

        // The saved side is replaced by the caller's choice, and the player counts follow from it.
        // For example, isPlayerAxis true gives one Axis player and zero Allied; false gives the
        // reverse.
        IsPlayerAxis = isPlayerAxis;
        NumberOfPlayersAX = isPlayerAxis ? 1 : 0;
        NumberOfPlayersAL = isPlayerAxis ? 0 : 1;
        AILevel = aiLevel;

        CampaignData.IsPlayerAxis = IsPlayerAxis;
        CampaignData.NumberOfPlayersAX = NumberOfPlayersAX;
        CampaignData.NumberOfPlayersAL = NumberOfPlayersAL;
        CampaignData.AILevel = AILevel;

        CampaignData.CurrentScenario = CurrentScenario;

        CampaignData.CasualtiesAX_Infantry = CasualtiesAX_Infantry;
        CampaignData.CasualtiesAX_Tank = CasualtiesAX_Tank;
        CampaignData.CasualtiesAX_AntiTank = CasualtiesAX_AntiTank;
        CampaignData.CasualtiesAX_Artillery = CasualtiesAX_Artillery;
        CampaignData.CasualtiesAX_Air = CasualtiesAX_Air;
        CampaignData.CasualtiesAL_Infantry = CasualtiesAL_Infantry;
        CampaignData.CasualtiesAL_Tank = CasualtiesAL_Tank;
        CampaignData.CasualtiesAL_AntiTank = CasualtiesAL_AntiTank;
        CampaignData.CasualtiesAL_Artillery = CasualtiesAL_Artillery;
        CampaignData.CasualtiesAL_Air = CasualtiesAL_Air;
        CampaignData.BattlesFought = BattlesFought;
        CampaignData.BattlesWon = BattlesWon;
        CampaignData.BattlesLost = BattlesLost;

        // Links and timeline entries are rebuilt in the order they were saved.
        foreach (var link in Links)
        {
            CampaignData.Links.Add(link.Create());
        }

        foreach (var timeline in Timeline)
        {
            CampaignData.Timeline.Add(timeline.Create());
        }
    }
}
