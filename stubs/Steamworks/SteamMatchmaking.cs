// Stand-in for the Steamworks wrapper's lobbies and lobby chat. Lobbies live as files in the
// shared folder (LobbyStore), so two processes on this machine meet in them. Asynchronous calls
// return a handle whose result comes through SteamAPI.RunCallbacks; RunCallbacks also polls the
// lobbies this process is in and raises LobbyChatUpdate_t (members changed), LobbyDataUpdate_t
// (data set) and LobbyChatMsg_t (a chat message, the user's own included) for what changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        // What this process last saw of each lobby it is in.
        private sealed class Seen
        {
            public string Members;
            public int DataVersion;
            public uint NextChatId;
        }

        private static readonly Dictionary<ulong, Seen> _joined = new Dictionary<ulong, Seen>();
        private static List<ulong> _lobbyList = new List<ulong>();
        // The data of each lobby as last listed: as with Steam's servers, what a lobby list brought
        // stays readable here after the lobby is gone (a joining player reads the host's lobby so).
        private static readonly Dictionary<ulong, LobbyFile> _listed = new Dictionary<ulong, LobbyFile>();

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            LobbyStore.PublishName();
            LobbyFile lobby = LobbyStore.Create(cMaxMembers);
            Remember(lobby);

            SteamAPICall_t call = CallbackQueue.NewCall();
            CallbackQueue.Enqueue(call.m_SteamAPICall, new LobbyCreated_t { m_ulSteamIDLobby = lobby.Id });
            CallbackQueue.Enqueue(0, new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id });
            return call;
        }

        // The result lists every lobby with a live member, oldest first (no filters are used).
        public static SteamAPICall_t RequestLobbyList()
        {
            List<LobbyFile> lobbies = LobbyStore.ListLive();
            _lobbyList = lobbies.Select(l => l.Id).ToList();
            foreach (LobbyFile lobby in lobbies)
            {
                _listed[lobby.Id] = lobby;
            }

            SteamAPICall_t call = CallbackQueue.NewCall();
            CallbackQueue.Enqueue(call.m_SteamAPICall, new LobbyMatchList_t { m_nLobbiesMatching = (uint)_lobbyList.Count });
            return call;
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            if (iLobby < 0 || iLobby >= _lobbyList.Count)
            {
                return CSteamID.Nil;
            }
            return new CSteamID(_lobbyList[iLobby]);
        }

        // The lobby id comes back in LobbyEnter_t either way; entering a lobby that is gone or
        // full leaves the user outside it (its data then reads empty).
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            LobbyStore.PublishName();
            ulong me = LobbyStore.SteamId;
            LobbyFile lobby = LobbyStore.Change(steamIDLobby.m_SteamID, l =>
            {
                if (l.HasMember(me))
                {
                    return true;
                }
                if (l.Members.Count >= l.MemberLimit)
                {
                    return false;
                }
                l.Members.Add(new LobbyMember { Id = me, Pid = Environment.ProcessId });
                return true;
            });
            if (lobby != null)
            {
                Remember(lobby);
            }

            SteamAPICall_t call = CallbackQueue.NewCall();
            CallbackQueue.Enqueue(call.m_SteamAPICall, new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            if (lobby != null)
            {
                // The lobby's data arrives after the entry, as it does from Steam's servers.
                CallbackQueue.Enqueue(0, new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            }
            return call;
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            ulong me = LobbyStore.SteamId;
            _joined.Remove(steamIDLobby.m_SteamID);
            LobbyStore.Change(steamIDLobby.m_SteamID, l => l.Members.RemoveAll(m => m.Id == me) > 0);
        }

        // Any member may set data (the game sets the main lobby's refresh trigger from every
        // member); each set tells all members, even when the value stays the same.
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            ulong me = LobbyStore.SteamId;
            LobbyFile lobby = LobbyStore.Change(steamIDLobby.m_SteamID, l =>
            {
                if (!l.HasMember(me))
                {
                    return false;
                }
                LobbyEntry entry = l.Data.Find(e => e.Key == pchKey);
                if (entry == null)
                {
                    l.Data.Add(new LobbyEntry { Key = pchKey, Value = pchValue });
                }
                else
                {
                    entry.Value = pchValue;
                }
                l.DataVersion++;
                return true;
            });
            return lobby != null;
        }

        // "" when the key (or the lobby) is missing.
        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            LobbyFile lobby = ReadData(steamIDLobby.m_SteamID);
            LobbyEntry entry = lobby == null ? null : lobby.Data.Find(e => e.Key == pchKey);
            return entry == null ? "" : entry.Value;
        }

        public static int GetLobbyDataCount(CSteamID steamIDLobby)
        {
            LobbyFile lobby = ReadData(steamIDLobby.m_SteamID);
            return lobby == null ? 0 : lobby.Data.Count;
        }

        // Key and value are cut to their buffer sizes less the terminating zero, as a C buffer would.
        public static bool GetLobbyDataByIndex(CSteamID steamIDLobby, int iLobbyData, out string pchKey, int cchKeyBufferSize, out string pchValue, int cchValueBufferSize)
        {
            LobbyFile lobby = ReadData(steamIDLobby.m_SteamID);
            if (lobby == null || iLobbyData < 0 || iLobbyData >= lobby.Data.Count)
            {
                pchKey = "";
                pchValue = "";
                return false;
            }
            pchKey = Cut(lobby.Data[iLobbyData].Key, cchKeyBufferSize - 1);
            pchValue = Cut(lobby.Data[iLobbyData].Value, cchValueBufferSize - 1);
            return true;
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            LobbyFile lobby = LobbyStore.Read(steamIDLobby.m_SteamID);
            return lobby == null ? 0 : lobby.Members.Count;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            LobbyFile lobby = LobbyStore.Read(steamIDLobby.m_SteamID);
            if (lobby == null || iMember < 0 || iMember >= lobby.Members.Count)
            {
                return CSteamID.Nil;
            }
            return new CSteamID(lobby.Members[iMember].Id);
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            LobbyFile lobby = LobbyStore.Read(steamIDLobby.m_SteamID);
            return lobby == null ? CSteamID.Nil : new CSteamID(lobby.Owner);
        }

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby)
        {
            LobbyFile lobby = LobbyStore.Read(steamIDLobby.m_SteamID);
            return lobby == null ? 0 : lobby.MemberLimit;
        }

        // Only members may send; every member (the sender too) then gets LobbyChatMsg_t.
        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            ulong me = LobbyStore.SteamId;
            byte[] body = new byte[Math.Max(0, Math.Min(cubMsgBody, pvMsgBody.Length))];
            Array.Copy(pvMsgBody, body, body.Length);
            LobbyFile lobby = LobbyStore.Change(steamIDLobby.m_SteamID, l =>
            {
                if (!l.HasMember(me))
                {
                    return false;
                }
                l.Chat.Add(new LobbyChat { Id = l.NextChatId, Sender = me, Body = body });
                l.NextChatId++;
                return true;
            });
            return lobby != null;
        }

        // Copies the message into pvData (up to cubData bytes) and returns the bytes copied; 0 when
        // the message is no longer kept.
        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
        {
            peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
            LobbyFile lobby = LobbyStore.Read(steamIDLobby.m_SteamID);
            LobbyChat chat = lobby == null ? null : lobby.Chat.Find(c => c.Id == (uint)iChatID);
            if (chat == null)
            {
                pSteamIDUser = CSteamID.Nil;
                return 0;
            }
            pSteamIDUser = new CSteamID(chat.Sender);
            int count = Math.Min(chat.Body.Length, Math.Min(cubData, pvData.Length));
            Array.Copy(chat.Body, pvData, count);
            return count;
        }

        // Called by SteamAPI.RunCallbacks: queues callbacks for what changed in the joined lobbies.
        internal static void Poll()
        {
            if (_joined.Count == 0)
            {
                return;
            }
            ulong me = LobbyStore.SteamId;
            foreach (ulong lobbyId in _joined.Keys.ToList())
            {
                LobbyFile lobby = LobbyStore.Read(lobbyId);
                if (lobby == null || !lobby.HasMember(me))
                {
                    _joined.Remove(lobbyId);
                    continue;
                }
                Seen seen = _joined[lobbyId];
                string members = MemberKey(lobby);
                if (members != seen.Members)
                {
                    seen.Members = members;
                    CallbackQueue.Enqueue(0, new LobbyChatUpdate_t { m_ulSteamIDLobby = lobbyId });
                }
                if (lobby.DataVersion != seen.DataVersion)
                {
                    seen.DataVersion = lobby.DataVersion;
                    CallbackQueue.Enqueue(0, new LobbyDataUpdate_t { m_ulSteamIDLobby = lobbyId });
                }
                foreach (LobbyChat chat in lobby.Chat)
                {
                    if (chat.Id >= seen.NextChatId)
                    {
                        CallbackQueue.Enqueue(0, new LobbyChatMsg_t { m_ulSteamIDLobby = lobbyId, m_iChatID = chat.Id });
                    }
                }
                seen.NextChatId = lobby.NextChatId;
            }
        }

        // Called by SteamAPI.Shutdown: the user leaves every lobby this process is in.
        internal static void LeaveAll()
        {
            foreach (ulong lobbyId in _joined.Keys.ToList())
            {
                LeaveLobby(new CSteamID(lobbyId));
            }
            _lobbyList.Clear();
            _listed.Clear();
        }

        private static LobbyFile ReadData(ulong lobbyId)
        {
            LobbyFile lobby = LobbyStore.Read(lobbyId);
            if (lobby == null)
            {
                _listed.TryGetValue(lobbyId, out lobby);
            }
            return lobby;
        }

        // On entering, what is already there counts as seen: no history is replayed.
        private static void Remember(LobbyFile lobby)
        {
            _joined[lobby.Id] = new Seen
            {
                Members = MemberKey(lobby),
                DataVersion = lobby.DataVersion,
                NextChatId = lobby.NextChatId
            };
        }

        private static string MemberKey(LobbyFile lobby)
        {
            return string.Join(",", lobby.Members.Select(m => m.Id));
        }

        private static string Cut(string text, int length)
        {
            return text.Length > Math.Max(0, length) ? text.Substring(0, Math.Max(0, length)) : text;
        }
    }
}
