/// <summary>
/// One link of the campaign graph: the scenario to play after an Axis (AX) or Allied (AL)
/// victory in Scenario, the map arrows to show, and the battle marker coordinates ("x,y").
/// CampaignLinkSave is its serializable copy.
/// </summary>
public class CampaignLink
{
    public string Scenario;
    public string AX;
    public string AL;
    public string Arrow;
    public string ArrowAX;
    public string ArrowAL;
    public string Battle;

    public CampaignLink(string scenario, string ax, string al, string arrow, string arrowAX, string arrowAL, string battle)
    {
        Scenario = scenario;
        AX = ax;
        AL = al;
        Arrow = arrow;
        ArrowAX = arrowAX;
        ArrowAL = arrowAL;
        Battle = battle;
    }
}
