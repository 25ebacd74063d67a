/// <summary>
/// Copies the seven string fields of a CampaignLink and rebuilds the link through its constructor
/// in the same order. Because every field is a string, a swapped argument in Create would still
/// compile, so the order has to match exactly.
/// </summary>
[System.Serializable]
public class CampaignLinkSave
{
    public string Scenario;
    public string AX;
    public string AL;
    public string Arrow;
    public string ArrowAX;
    public string ArrowAL;
    public string Battle;

    public CampaignLinkSave(CampaignLink campaignLink)
    {
        Scenario = campaignLink.Scenario;
        AX = campaignLink.AX;
        AL = campaignLink.AL;
        Arrow = campaignLink.Arrow;
        ArrowAX = campaignLink.ArrowAX;
        ArrowAL = campaignLink.ArrowAL;
        Battle = campaignLink.Battle;
    }

    public CampaignLink Create()
    {
        return new CampaignLink(
            Scenario, AX, AL, Arrow, ArrowAX, ArrowAL, Battle);
    }
}
