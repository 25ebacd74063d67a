/// <summary>
/// Serializable history entry holding a text string and an image string.
/// </summary>
[System.Serializable]
public class ScenarioHistoryItem
{
    public string Text;
    public string Image;
}
