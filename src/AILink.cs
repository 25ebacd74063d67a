/// <summary>
/// Connects a parent area to an adjacent area. Setting LinkType to a different value flags
/// NeedsRedraw, and LinkTypeOriginal keeps the type the link was constructed with.
/// </summary>
public class AILink
{
    public AIArea ParentArea;
    public AIArea AdjacentArea;
    private AILinkType _linkType;
    public AILinkType LinkTypeOriginal;
    public bool NeedsRedraw = true;
    public int Random;

    public AILinkType LinkType
    {
        get
        {
            return _linkType;
        }
        set
        {
            if (_linkType != value)
            {
                _linkType = value;
                NeedsRedraw = true;
            }
        }
    }

    public AILink(AIArea initialArea, AIArea adjacentArea, AILinkType linkType)
    {
        ParentArea = initialArea;
        AdjacentArea = adjacentArea;
        LinkType = linkType;
        LinkTypeOriginal = linkType;
    }
}
