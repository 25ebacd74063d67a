// Stand-in for the Steamworks wrapper's P2P packets: a packet is a file in the receiver's inbox in
// the shared folder (LobbyStore), read and removed in the order it was sent. Only reliable sends
// are used, and a file never gets lost, so every send arrives.
using System;
using System.IO;

namespace Steamworks
{
    public static class SteamNetworking
    {
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            if (steamIDRemote == CSteamID.Nil)
            {
                return false;
            }
            byte[] data = new byte[Math.Min((long)cubData, pubData.Length)];
            Array.Copy(pubData, data, data.Length);
            LobbyStore.PutPacket(steamIDRemote.m_SteamID, LobbyStore.SteamId, nChannel, data);
            return true;
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            long length = LobbyStore.Locked(() =>
            {
                ulong sender;
                string path = LobbyStore.PeekPacket(nChannel, out sender);
                return path == null ? -1 : new FileInfo(path).Length;
            });
            pcubMsgSize = length < 0 ? 0 : (uint)length;
            return length >= 0;
        }

        // Copies the first waiting packet (up to cubDest bytes) and removes it from the inbox.
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            ulong sender = 0;
            byte[] data = LobbyStore.Locked(() =>
            {
                string path = LobbyStore.PeekPacket(nChannel, out sender);
                if (path == null)
                {
                    return null;
                }
                byte[] bytes = File.ReadAllBytes(path);
                File.Delete(path);
                return bytes;
            });
            if (data == null)
            {
                return false;
            }
            int count = (int)Math.Min(Math.Min((long)cubDest, pubDest.Length), data.Length);
            Array.Copy(data, pubDest, count);
            pcubMsgSize = (uint)count;
            psteamIDRemote = new CSteamID(sender);
            return true;
        }
    }
}
