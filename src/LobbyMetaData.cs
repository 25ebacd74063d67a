/// <summary>
/// One key/value pair of a lobby's or member's metadata. Fields, not properties, because
/// SteamMatchmaking.GetLobbyDataByIndex writes them through out arguments.
/// </summary>
public struct LobbyMetaData
{
    public string m_Key;
    public string m_Value;
}
