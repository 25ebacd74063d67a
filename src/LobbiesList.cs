
/*
 * Plain structs holding a Steam lobby's ID, owner, member limit and metadata, and a member's ID
 * and metadata.
 */
using Steamworks;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
public struct Lobby
{
    public CSteamID m_SteamID;
    public CSteamID m_Owner;
    public int m_MemberLimit;
    public LobbyMetaData[] m_Data;
}

public struct LobbyMembers
{
    public CSteamID m_SteamID;           
    public LobbyMetaData[] m_Data; 
}
