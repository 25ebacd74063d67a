using System.Text;
using Steamworks;
using UnityEngine;

/// <summary>
/// Multiplayer: what the opponent sends reaches the game here.
/// </summary>
public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Each frame of a multiplayer game, every packet waiting from the opponent, in the order sent:
    /// the host's data cycle (LongDataStream), a chat line, or a status or an order.
    /// </summary>
    private void ReceiveNetworkMessages()
    {
        if (!ScenarioData.IsMultiplayer())
        {
            return;
        }

        uint size;
        // A message may end the game (the opponent left): the rest waits for no one.
        while (gameObject.activeSelf && SteamNetworking.IsP2PPacketAvailable(out size))
        {
            byte[] buffer = new byte[size];
            uint read;
            CSteamID sender;
            if (!SteamNetworking.ReadP2PPacket(buffer, size, out read, out sender))
            {
                break;
            }
            // Other lobby members may still send (a new game's notice), but only the opponent plays.
            if (read == 0 || sender != GameGlobal.Multiplayer_OpponentID)
            {
                continue;
            }

            int index = 0;
            NetworkMessageType messageType = NetworkMessage.Read_NetworkMessageType(ref index, buffer);
            if (messageType == NetworkMessageType.LongDataStream)
            {
                NetworkData.ReadDataCycle(index, buffer);
            }
            else if (messageType == NetworkMessageType.Data_Chat)
            {
                string text = NetworkMessage.Read_String(ref index, buffer, Encoding.UTF8);
                _panelChat.AddMessage(SteamFriends.GetFriendPersonaName(sender), text, false);
            }
            else if (messageType != NetworkMessageType.Data_Ping)
            {
                NetworkMessage.Read(messageType, index, buffer);
            }
        }
    }
}
