using System;

/// <summary>
/// One battle fought in the campaign: the scenario, the dates it covered and the winner ("AX" or
/// "AL"). CampaignTimelineSave is its serializable copy.
/// </summary>
public class CampaignTimeline
{
    public string Scenario;
    public DateTime FromDate;
    public DateTime ToDate;
    public string Victory;

    public CampaignTimeline(string scenario, DateTime fromDate, DateTime toDate, string victory)
    {
        Scenario = scenario;
        FromDate = fromDate;
        ToDate = toDate;
        Victory = victory;
    }
}
