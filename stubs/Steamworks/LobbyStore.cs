// Stand-in for the Steamworks wrapper: the shared folder through which lobbies, lobby chat, persona
// names and P2P packets pass between processes on this machine, and the settings that name the
// local user. Folder: STEAM_LOBBY_DIR (default <temp>/steam-lobbies), holding
//   lobbies/<id>.json        one JSON file per lobby (owner, members, data, recent chat)
//   users/<steamid>.name     each user's persona name
//   p2p/<steamid>/<n>.<sender>.<channel>.pkt   one file per packet, read in order of n
//   next-lobby               the number of the next lobby
// Every access goes through one lock file, so two processes never see a half-written file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Steamworks
{
    internal sealed class LobbyMember
    {
        public ulong Id { get; set; }
        public int Pid { get; set; }
    }

    internal sealed class LobbyEntry
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    internal sealed class LobbyChat
    {
        public uint Id { get; set; }
        public ulong Sender { get; set; }
        public byte[] Body { get; set; }
    }

    internal sealed class LobbyFile
    {
        public ulong Id { get; set; }
        public ulong Owner { get; set; }
        public int MemberLimit { get; set; }
        public List<LobbyMember> Members { get; set; } = new List<LobbyMember>();
        public List<LobbyEntry> Data { get; set; } = new List<LobbyEntry>();
        // Bumped by every SetLobbyData, so members hear of a write even when the value is the same.
        public int DataVersion { get; set; }
        public uint NextChatId { get; set; }
        public List<LobbyChat> Chat { get; set; } = new List<LobbyChat>();

        public bool HasMember(ulong id)
        {
            return Members.Exists(m => m.Id == id);
        }
    }

    internal static class LobbyStore
    {
        public const ulong DefaultSteamId = 76561190000000001UL;
        // Lobby ids sit in their own range so that they never equal a user's id.
        private const ulong LobbyIdBase = 0x0186000000000000UL;
        private const int ChatKept = 200;
        private const int LockTimeoutMs = 10000;

        private static FileStream _lock;
        private static int _lockDepth;

        // The user's settings as they were when SteamAPI.Init ran: two instances may share one
        // process (each in its own load context, so each with its own copy of these), and the
        // environment then holds only the last one's settings.
        private static string _personaName;
        private static ulong _steamId;

        public static string PersonaName
        {
            get
            {
                if (_personaName != null)
                {
                    return _personaName;
                }
                string name = Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME");
                return string.IsNullOrEmpty(name) ? "Player" : name;
            }
        }

        public static ulong SteamId
        {
            get
            {
                if (_steamId != 0)
                {
                    return _steamId;
                }
                ulong id;
                string text = Environment.GetEnvironmentVariable("STEAM_ID");
                return ulong.TryParse(text, out id) ? id : DefaultSteamId;
            }
        }

        public static void KeepSettings()
        {
            _personaName = null;
            _steamId = 0;
            _personaName = PersonaName;
            _steamId = SteamId;
        }

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "steam-lobbies") : folder;
            }
        }

        private static string LobbiesFolder
        {
            get { return Path.Combine(Folder, "lobbies"); }
        }

        // Runs the action holding the folder's lock (an exclusive open of the lock file, retried
        // while the other process holds it). Nested calls reuse the held lock.
        public static T Locked<T>(Func<T> action)
        {
            if (_lockDepth == 0)
            {
                Directory.CreateDirectory(Folder);
                string path = Path.Combine(Folder, "lock");
                Stopwatch waited = Stopwatch.StartNew();
                while (_lock == null)
                {
                    try
                    {
                        _lock = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    }
                    catch (IOException)
                    {
                        if (waited.ElapsedMilliseconds > LockTimeoutMs)
                        {
                            throw;
                        }
                        Thread.Sleep(2);
                    }
                }
            }
            _lockDepth++;
            try
            {
                return action();
            }
            finally
            {
                _lockDepth--;
                if (_lockDepth == 0)
                {
                    _lock.Dispose();
                    _lock = null;
                }
            }
        }

        public static void Locked(Action action)
        {
            Locked(() =>
            {
                action();
                return 0;
            });
        }

        // Lobbies

        public static LobbyFile Read(ulong lobbyId)
        {
            return Locked(() =>
            {
                string path = LobbyPath(lobbyId);
                if (!File.Exists(path))
                {
                    return null;
                }
                return JsonSerializer.Deserialize<LobbyFile>(File.ReadAllText(path));
            });
        }

        public static void Write(LobbyFile lobby)
        {
            Locked(() =>
            {
                string path = LobbyPath(lobby.Id);
                if (lobby.Members.Count == 0)
                {
                    File.Delete(path);
                    return;
                }
                if (!lobby.HasMember(lobby.Owner))
                {
                    lobby.Owner = lobby.Members[0].Id;
                }
                if (lobby.Chat.Count > ChatKept)
                {
                    lobby.Chat.RemoveRange(0, lobby.Chat.Count - ChatKept);
                }
                Directory.CreateDirectory(LobbiesFolder);
                File.WriteAllText(path, JsonSerializer.Serialize(lobby));
            });
        }

        // Reads the lobby, lets the change edit it, writes it back; null when there is no such lobby.
        public static LobbyFile Change(ulong lobbyId, Func<LobbyFile, bool> change)
        {
            return Locked(() =>
            {
                LobbyFile lobby = Read(lobbyId);
                if (lobby == null || !change(lobby))
                {
                    return null;
                }
                Write(lobby);
                return lobby;
            });
        }

        public static LobbyFile Create(int memberLimit)
        {
            return Locked(() =>
            {
                string counterPath = Path.Combine(Folder, "next-lobby");
                ulong number = 1;
                if (File.Exists(counterPath))
                {
                    ulong.TryParse(File.ReadAllText(counterPath).Trim(), out number);
                }
                File.WriteAllText(counterPath, (number + 1).ToString());

                ulong me = SteamId;
                LobbyFile lobby = new LobbyFile { Id = LobbyIdBase + number, Owner = me, MemberLimit = memberLimit };
                lobby.Members.Add(new LobbyMember { Id = me, Pid = Environment.ProcessId });
                Write(lobby);
                return lobby;
            });
        }

        // Every lobby that still has a live member, oldest first. Members whose process has ended
        // are dropped on the way, and lobbies left empty by that are deleted.
        public static List<LobbyFile> ListLive()
        {
            return Locked(() =>
            {
                List<LobbyFile> lobbies = new List<LobbyFile>();
                if (!Directory.Exists(LobbiesFolder))
                {
                    return lobbies;
                }
                foreach (string path in Directory.GetFiles(LobbiesFolder, "*.json"))
                {
                    ulong id;
                    if (!ulong.TryParse(Path.GetFileNameWithoutExtension(path), out id))
                    {
                        continue;
                    }
                    LobbyFile lobby = Read(id);
                    if (lobby.Members.RemoveAll(m => !IsAlive(m.Pid)) > 0)
                    {
                        Write(lobby);
                    }
                    if (lobby.Members.Count > 0)
                    {
                        lobbies.Add(lobby);
                    }
                }
                lobbies.Sort((a, b) => a.Id.CompareTo(b.Id));
                return lobbies;
            });
        }

        private static bool IsAlive(int pid)
        {
            if (pid == Environment.ProcessId)
            {
                return true;
            }
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        private static string LobbyPath(ulong lobbyId)
        {
            return Path.Combine(LobbiesFolder, lobbyId + ".json");
        }

        // Persona names

        public static void PublishName()
        {
            Locked(() =>
            {
                string folder = Path.Combine(Folder, "users");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, SteamId + ".name"), PersonaName);
            });
        }

        public static string ReadName(ulong steamId)
        {
            return Locked(() =>
            {
                string path = Path.Combine(Folder, "users", steamId + ".name");
                return File.Exists(path) ? File.ReadAllText(path) : null;
            });
        }

        // P2P packets

        private static string Inbox(ulong steamId)
        {
            return Path.Combine(Folder, "p2p", steamId.ToString());
        }

        public static void PutPacket(ulong receiver, ulong sender, int channel, byte[] data)
        {
            Locked(() =>
            {
                string inbox = Inbox(receiver);
                Directory.CreateDirectory(inbox);
                long next = 1;
                foreach (string path in Directory.GetFiles(inbox, "*.pkt"))
                {
                    long number;
                    if (long.TryParse(Path.GetFileName(path).Split('.')[0], out number) && number >= next)
                    {
                        next = number + 1;
                    }
                }
                string name = string.Format("{0:D12}.{1}.{2}.pkt", next, sender, channel);
                File.WriteAllBytes(Path.Combine(inbox, name), data);
            });
        }

        // The first waiting packet on that channel of the local user's inbox; null if none.
        public static string PeekPacket(int channel, out ulong sender)
        {
            ulong from = 0;
            string found = Locked(() =>
            {
                string inbox = Inbox(SteamId);
                if (!Directory.Exists(inbox))
                {
                    return null;
                }
                string[] paths = Directory.GetFiles(inbox, "*.pkt");
                Array.Sort(paths, StringComparer.Ordinal);
                foreach (string path in paths)
                {
                    string[] parts = Path.GetFileName(path).Split('.');
                    if (parts.Length == 4 && parts[2] == channel.ToString() && ulong.TryParse(parts[1], out from))
                    {
                        return path;
                    }
                }
                return null;
            });
            sender = found == null ? 0 : from;
            return found;
        }

        public static void ClearInbox()
        {
            Locked(() =>
            {
                string inbox = Inbox(SteamId);
                if (Directory.Exists(inbox))
                {
                    foreach (string path in Directory.GetFiles(inbox, "*.pkt"))
                    {
                        File.Delete(path);
                    }
                }
            });
        }
    }
}
