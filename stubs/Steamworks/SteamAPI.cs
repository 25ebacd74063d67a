// Stand-in for the Steamworks wrapper's start-up, user, friends, ownership and stats calls.
// Init always succeeds; the user's Steam ID and persona name come from STEAM_ID and
// STEAM_PERSONA_NAME as they are when Init runs. Ownership stays in force:
// SteamApps.BIsSubscribedApp answers false unless a test sets the internal flag
// SteamApps.Subscribed. Stats and achievements are kept in memory for the life of the process.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        // Keeps the user's settings, publishes the persona name for the other process and drops
        // packets left from an earlier run in the user's inbox.
        public static bool Init()
        {
            // A program run again in the same process (as tests do) starts afresh: handlers of the
            // earlier run's objects, its queued callbacks and its lobbies are not carried over.
            SteamMatchmaking.LeaveAll();
            CallbackQueue.Clear();
            LobbyStore.KeepSettings();
            LobbyStore.PublishName();
            LobbyStore.ClearInbox();
            return true;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        // Polls the joined lobbies, then hands the queued results and callbacks to their handlers.
        public static void RunCallbacks()
        {
            SteamMatchmaking.Poll();
            CallbackQueue.Dispatch();
        }

        // Leaves the lobbies and forgets handlers and queued callbacks; stats stay.
        public static void Shutdown()
        {
            SteamMatchmaking.LeaveAll();
            CallbackQueue.Clear();
            SteamClient.Hook = null;
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamClient
    {
        // Kept only; the stand-in has no warnings to report.
        internal static SteamAPIWarningMessageHook_t Hook;

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            Hook = pFunction;
        }
    }

    public static class SteamApps
    {
        // Only a test may set this (the Tests assembly sees internals); nothing else does.
#pragma warning disable 0649
        internal static bool Subscribed;
#pragma warning restore 0649

        public static bool BIsSubscribedApp(AppId_t appID)
        {
            return Subscribed;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(LobbyStore.SteamId);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return LobbyStore.PersonaName;
        }

        // The name the other user published in the shared folder; "[unknown]" if none.
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID == LobbyStore.SteamId)
            {
                return LobbyStore.PersonaName;
            }
            string name = LobbyStore.ReadName(steamIDFriend.m_SteamID);
            return name ?? "[unknown]";
        }
    }

    public static class SteamUserStats
    {
        // Current values, and the values as of the last StoreStats.
        internal static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> Achievements = new HashSet<string>();
        internal static readonly Dictionary<string, int> StoredStats = new Dictionary<string, int>();
        internal static readonly HashSet<string> StoredAchievements = new HashSet<string>();

        // A stat never set reads 0 (there is no schema here, so every name is a stat).
        public static bool GetStat(string pchName, out int pData)
        {
            Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            Stats[pchName] = nData;
            return true;
        }

        internal static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = Achievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            Achievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            StoredStats.Clear();
            foreach (KeyValuePair<string, int> stat in Stats)
            {
                StoredStats[stat.Key] = stat.Value;
            }
            StoredAchievements.UnionWith(Achievements);
            return true;
        }
    }
}
