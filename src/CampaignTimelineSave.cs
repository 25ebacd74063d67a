/*
 * Converts a CampaignTimeline to strings for saving and back again. Both dates are stored to the
 * day with a midnight time, so any time of day is lost, and Create parses them with
 * DateTime.Parse.
 */
using System;

[System.Serializable]
public class CampaignTimelineSave
{
    public string Scenario;
    public string FromDate;
    public string ToDate;
    public string Victory;

    public CampaignTimelineSave(CampaignTimeline campaignTimeline)
    {
        Scenario = campaignTimeline.Scenario;
        FromDate = campaignTimeline.FromDate.ToString("yyyy-MM-dd") + " 00:00:00";
        ToDate = campaignTimeline.ToDate.ToString("yyyy-MM-dd") + " 00:00:00";
        Victory = campaignTimeline.Victory;
    }

    public CampaignTimeline Create()
    {
        return new CampaignTimeline(
            Scenario, DateTime.Parse(FromDate), DateTime.Parse(ToDate), Victory);
    }
}
