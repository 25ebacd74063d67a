// Stand-in for the Steamworks wrapper: the ids, enums, callback structs and the warning-hook
// delegate that the game uses. Plain values; the behaviour lives in the other files here.
using System;
using System.Text;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CSteamID : IEquatable<CSteamID>, IComparable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID(0);

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        public static bool operator ==(CSteamID x, CSteamID y)
        {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y)
        {
            return x.m_SteamID != y.m_SteamID;
        }

        public bool Equals(CSteamID other)
        {
            return m_SteamID == other.m_SteamID;
        }

        public override bool Equals(object obj)
        {
            return obj is CSteamID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public int CompareTo(CSteamID other)
        {
            return m_SteamID.CompareTo(other.m_SteamID);
        }

        // The game parses these back with ulong.Parse (object names, lobby data "HostID").
        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    // Handle of an asynchronous call; its result arrives through RunCallbacks.
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public enum ELobbyType
    {
        k_ELobbyTypePublic
    }

    public enum EChatEntryType
    {
        k_EChatEntryTypeChatMsg
    }

    public enum EP2PSend
    {
        k_EP2PSendReliable
    }

    // Result of CreateLobby.
    public struct LobbyCreated_t
    {
        public ulong m_ulSteamIDLobby;
    }

    // Result of JoinLobby; also sent as a callback when CreateLobby enters the new lobby.
    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
    }

    // Result of RequestLobbyList; the lobbies are read with SteamMatchmaking.GetLobbyByIndex.
    public struct LobbyMatchList_t
    {
        public uint m_nLobbiesMatching;
    }

    // A chat message arrived in a lobby the user is in; read it with GetLobbyChatEntry.
    public struct LobbyChatMsg_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_iChatID;
    }

    // The member list of a lobby the user is in changed.
    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
    }

    // The data of a lobby the user is in was set.
    public struct LobbyDataUpdate_t
    {
        public ulong m_ulSteamIDLobby;
    }
}
