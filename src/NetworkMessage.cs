/*
 * Sends and receives the peer-to-peer messages of a multiplayer match over Steam. Each packet is
 * one byte holding the NetworkMessageType followed, when there is a payload, by the UTF-8 JSON of
 * a Message_ object with no length prefix, sent reliably on channel 0. The Send_ methods reduce
 * game objects to ids, wrap them in a message object and pass it down through SendDataObject,
 * SendJson and SendBytes. Read decodes the JSON after the type byte, maps ids back to local
 * objects, and either replays the command or records the opponent's status in GameGlobal.
 * CheckStartDay and CheckNextTurn advance the game only once both statuses match.
 */
using Hellmade.Sound;
using HexMap;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using UI = UnityEngine.UI;

public class NetworkMessage
{
    /// <summary>
    /// Reads the single type byte at index and advances index by one, which leaves it at the start
    /// of the JSON payload, the offset that Read and GetMessageObject take.
    /// </summary>
    public static NetworkMessageType Read_NetworkMessageType(ref int index, byte[] message)
    {
        byte b = message[index];
        index += 1;
        return (NetworkMessageType)b;
    }

    /// <summary>
    /// Gets a byte count from NetworkData.GetMessageLength, which takes index by reference. It then
    /// decodes that many bytes from the resulting index with the given encoding and moves index
    /// past them.
    /// </summary>
    public static string Read_String(ref int index, byte[] message, Encoding encoding)
    {
        int length = NetworkData.GetMessageLength(ref index, message);
        string s = encoding.GetString(message, index, length);
        index += length;
        return s;
    }

    /// <summary>
    /// Sends a packet with no payload: a null json makes SendJson write only the type byte.
    /// </summary>
    public static void Send(CSteamID clientID, NetworkMessageType messageType)
    {
        SendJson(clientID, messageType, null);
    }

    /// <summary>
    /// JsonUtility serializes the message object, and the receiver rebuilds it with
    /// GetMessageObject using the same Message_ type that Read picks for this NetworkMessageType.
    /// </summary>
    public static void SendDataObject(CSteamID clientID, NetworkMessageType messageType, object data)
    {
        string json = JsonUtility.ToJson(data);
        SendJson(clientID, messageType, json);
    }

    public static void SendJson(CSteamID clientID, NetworkMessageType messageType, string json)
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        // The type byte must come first, because the receiver reads exactly one byte for it before
        // treating the rest as JSON.
        binaryWriter.Write((byte)messageType);
        // Null or empty JSON writes nothing more, so the packet is one byte long. Otherwise
        // BinaryWriter.Write(byte[]) appends the raw UTF-8 bytes with no length prefix; the
        // payload length is implied by the packet length.
        if (json != null && json != "")
        {
            binaryWriter.Write(Encoding.UTF8.GetBytes(json));
        }

        // ToArray returns the written bytes without the stream's unused buffer capacity, so the
        // length passed on matches the content.
        byte[] bytes = memoryStream.ToArray();
        SendBytes(clientID, bytes);
    }

    public static void SendBytes(CSteamID clientID, byte[] message)
    {
        // Reliable send on channel 0; the full array length is the packet size.
        SteamNetworking.SendP2PPacket(clientID, message, (uint)message.Length, EP2PSend.k_EP2PSendReliable, 0);
    }

    /// <summary>
    /// Decodes everything from index to the end of the packet as JSON. For a 40-byte packet read at
    /// index 1, the last 39 bytes are parsed into T.
    /// </summary>
    public static T GetMessageObject<T>(byte[] requestMessage, int index)
    {
        return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(requestMessage, index, requestMessage.Length - index));
    }

    public static void Send_SetupData(CSteamID clientID, string jsonScenario)
    {
        // The sender's current GameGlobal.TimeMode travels with the scenario JSON in the same
        // message.
        Message_SetupData messageSetupData = new Message_SetupData { TimeMode = GameGlobal.TimeMode, JsonScenario = jsonScenario };
        SendDataObject(clientID, NetworkMessageType.Status_SetupData, messageSetupData);
    }

    public static void Send_StatusSurrender(CSteamID clientID)
    {
        Send(clientID, NetworkMessageType.Status_Surrender);
    }

    /// <summary>
    /// Formation positions go out as models holding stack ids, and the receiver turns them back
    /// into positions with ToAIFormationPositionList before calling AIFormation.CreateFormation.
    /// </summary>
    public static void Send_CreateFormation(CSteamID clientID, bool isAxis, List<AIFormationPosition> formationPositions, int formationHexDistance, AIFormationType formationType, HexCoordinates originalDestinationHex)
    {
        Message_CreateFormation messageCreateFormation = new Message_CreateFormation
        {
            IsAxis = isAxis,
            FormationPositionModels = formationPositions.ToFormationPositionModels(),
            FormationHexDistance = formationHexDistance,
            FormationType = formationType,
            OriginalDestinationHex = originalDestinationHex
        };
        SendDataObject(clientID, NetworkMessageType.Command_CreateFormation, messageCreateFormation);
    }

    public static void Send_TranslateStackPosition(CSteamID clientID, Stack stack, HexCoordinates targetHex, bool allowJoining)
    {
        Message_TranslateStackPosition messageTranslateStackPosition = new Message_TranslateStackPosition
        {
            StackId = stack.StackId,
            TargetHex = targetHex,
            AllowJoining = allowJoining
        };
        SendDataObject(clientID, NetworkMessageType.Command_TranslateStackPosition, messageTranslateStackPosition);
    }

    /// <summary>
    /// The sender's movePath list is sent with the order, and the receiver passes it to
    /// Stack.OrderMove together with every flag, in the same order.
    /// </summary>
    public static void Send_OrderMove(CSteamID clientID, Stack stack, HexCoordinates hexCoordinates, List<Vector3> movePath, bool dropFromFormation, bool checkExistingOrder, bool roadMove, bool moveNonJoined, bool overrideBypass, bool moveToPlanned)
    {
        Message_OrderMove messageOrderMove = new Message_OrderMove
        {
            StackId = stack.StackId,
            Hex = hexCoordinates,
            MovePath = movePath,
            DropFromFormation = dropFromFormation,
            CheckExistingOrder = checkExistingOrder,
            RoadMove = roadMove,
            MoveNonJoined = moveNonJoined,
            OverrideBypass = overrideBypass,
            MoveToPlanned = moveToPlanned
        };
        SendDataObject(clientID, NetworkMessageType.Command_OrderMove, messageOrderMove);
    }

    /// <summary>
    /// Only the two stack ids are sent; the receiver resolves both through ToStack.
    /// </summary>
    public static void Send_DesignatedTarget(CSteamID clientID, Stack stack, Stack targetStack)
    {
        Message_DesignatedTarget messageDesignatedTarget = new Message_DesignatedTarget
        {
            StackId = stack.StackId,
            TargetStackId = targetStack.StackId
        };
        SendDataObject(clientID, NetworkMessageType.Command_DesignatedTarget, messageDesignatedTarget);
    }

    public static void Send_CreateDefaultFormation(CSteamID clientID, bool isAxis, AIFormationType formationType, StackList stackList, HexCoordinates destinationHex)
    {
        Message_CreateDefaultFormation messageCreateDefaultFormation = new Message_CreateDefaultFormation
        {
            IsAxis = isAxis,
            FormationType = formationType,
            StackIdList = stackList.ToIntList(),
            DestinationHex = destinationHex
        };
        SendDataObject(clientID, NetworkMessageType.Command_CreateDefaultFormation, messageCreateDefaultFormation);
    }

    /// <summary>
    /// The six minefield, box and supply-source senders share Message_IsAxisHex and differ only in
    /// the NetworkMessageType, which alone selects the GameManager call on the receiving side.
    /// </summary>
    public static void Send_RemoveMinefield(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_RemoveMinefield, messageIsAxisHex);
    }

    public static void Send_CreateMinefieldInitial(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_CreateMinefieldInitial, messageIsAxisHex);
    }

    public static void Send_RemoveBox(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_RemoveBox, messageIsAxisHex);
    }

    public static void Send_CreateBox(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_CreateBox, messageIsAxisHex);
    }

    public static void Send_RemoveSupplySource(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_RemoveSupplySource, messageIsAxisHex);
    }

    public static void Send_CreateSupplySource(CSteamID clientID, bool isAxis, HexCoordinates hex)
    {
        Message_IsAxisHex messageIsAxisHex = new Message_IsAxisHex
        {
            IsAxis = isAxis,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_CreateSupplySource, messageIsAxisHex);
    }

    /// <summary>
    /// The minefield and bridge start senders share Message_StackHex: a stack id plus the hex.
    /// </summary>
    public static void Send_MinefieldStartRemoval(CSteamID clientID, Stack stack, HexCoordinates hex)
    {
        Message_StackHex messageStackHex = new Message_StackHex
        {
            StackId = stack.StackId,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_MinefieldStartRemoval, messageStackHex);
    }

    public static void Send_BridgeStartAction(CSteamID clientID, Stack stack, HexCoordinates hex)
    {
        Message_StackHex messageStackHex = new Message_StackHex
        {
            StackId = stack.StackId,
            Hex = hex
        };
        SendDataObject(clientID, NetworkMessageType.Command_BridgeStartAction, messageStackHex);
    }

    /// <summary>
    /// The artillery piece is identified by UnitId, not by a stack id, so the receiver looks it up
    /// in ScenarioData.Units while the target goes through ToStack.
    /// </summary>
    public static void Send_ArtilleryExecuteStrike(CSteamID clientID, Unit artilleryUnit, Stack target)
    {
        Message_ArtilleryExecuteStrike messageArtilleryExecuteStrike = new Message_ArtilleryExecuteStrike
        {
            ArtilleryUnitId = artilleryUnit.UnitId,
            TargetStackId = target.StackId
        };
        SendDataObject(clientID, NetworkMessageType.Command_ArtilleryExecuteStrike, messageArtilleryExecuteStrike);
    }

    /// <summary>
    /// Air units go out as AirUnitId values. The strike target goes out as a unit id, which the
    /// receiver turns into a unit name.
    /// </summary>
    public static void Send_AirCreateMission(CSteamID clientID, List<AirUnit> selectedAirUnits, int airfieldId, AirMissionType typeOfMission, int strikeUnitId, HexCoordinates reconHex, int ferryAirfieldId)
    {
        Message_AirCreateMission messageAirCreateMission = new Message_AirCreateMission
        {
            SelectedAirUnitIds = selectedAirUnits.ToIdList(),
            AirfieldId = airfieldId,
            TypeOfMission = typeOfMission,
            StrikeUnitId = strikeUnitId,
            ReconHex = reconHex,
            FerryAirfieldId = ferryAirfieldId
        };
        SendDataObject(clientID, NetworkMessageType.Command_AirCreateMission, messageAirCreateMission);
    }

    /// <summary>
    /// Message_Id carries a stack id for split, minefield-stop, bridge-stop and rout commands, but
    /// a unit id for ArtilleryEndStrike; the NetworkMessageType decides which lookup the receiver
    /// uses.
    /// </summary>
    public static void Send_SplitStack(CSteamID clientID, Stack stack)
    {
        Message_Id messageId = new Message_Id {Id = stack.StackId};
        SendDataObject(clientID, NetworkMessageType.Command_SplitStack, messageId);
    }

    public static void Send_JoinStacks(CSteamID clientID, HexCoordinates hexCoordinates)
    {
        Message_Hex messageHex = new Message_Hex {Hex = hexCoordinates};
        SendDataObject(clientID, NetworkMessageType.Command_JoinStacks, messageHex);
    }

    /// <summary>
    /// Builds the same id list that ToIntList would; SetHQ, DetachUnit, ToggleFireMode and
    /// ToggleUnitTarget all send a Message_ListId and differ only in the type byte.
    /// </summary>
    public static void Send_SetHQ(CSteamID clientID, StackList stackList)
    {
        List<int> idList = new List<int>();
        foreach (Stack s in stackList)
        {
            idList.Add(s.StackId);
        }
        Message_ListId messageListId = new Message_ListId { ListId = idList };
        SendDataObject(clientID, NetworkMessageType.Command_SetHQ, messageListId);
    }

    /// <summary>
    /// The receiver passes these five flags to Stack.OrderHalt in this order and adds a fixed false
    /// as the last argument.
    /// </summary>
    public static void Send_OrderHalt(CSteamID clientID, Stack stack, bool pathObstructed, bool joinStacks, bool moveNonJoined, bool dropFromFormation, bool haltRouted)
    {
        Message_OrderHalt messageOrderHalt = new Message_OrderHalt
        {
            StackId = stack.StackId,
            PathObstructed = pathObstructed,
            JoinStacks = joinStacks,
            MoveNonJoined = moveNonJoined,
            DropFromFormation = dropFromFormation,
            HaltRouted = haltRouted
        };
        SendDataObject(clientID, NetworkMessageType.Command_OrderHalt, messageOrderHalt);
    }

    public static void Send_DetachUnit(CSteamID clientID, StackList stackList)
    {
        List<int> idList = new List<int>();
        foreach (Stack s in stackList)
        {
            idList.Add(s.StackId);
        }
        Message_ListId messageListId = new Message_ListId { ListId = idList };
        SendDataObject(clientID, NetworkMessageType.Command_DetachUnit, messageListId);
    }

    public static void Send_ToggleFireMode(CSteamID clientID, StackList stackList)
    {
        List<int> idList = new List<int>();
        foreach (Stack s in stackList)
        {
            idList.Add(s.StackId);
        }
        Message_ListId messageListId = new Message_ListId { ListId = idList };
        SendDataObject(clientID, NetworkMessageType.Command_ToggleFireMode, messageListId);
    }

    public static void Send_ToggleUnitTarget(CSteamID clientID, StackList stackList)
    {
        List<int> idList = new List<int>();
        foreach (Stack s in stackList)
        {
            idList.Add(s.StackId);
        }
        Message_ListId messageListId = new Message_ListId { ListId = idList };
        SendDataObject(clientID, NetworkMessageType.Command_ToggleUnitTarget, messageListId);
    }

    public static void Send_ArtilleryEndStrike(CSteamID clientID, Unit artilleryUnit)
    {
        Message_Id messageId = new Message_Id { Id = artilleryUnit.UnitId };
        SendDataObject(clientID, NetworkMessageType.Command_ArtilleryEndStrike, messageId);
    }

    public static void Send_MinefieldStopRemoval(CSteamID clientID, Stack stack)
    {
        Message_Id messageId = new Message_Id { Id = stack.StackId };
        SendDataObject(clientID, NetworkMessageType.Command_MinefieldStopRemoval, messageId);
    }

    public static void Send_BridgeStopAction(CSteamID clientID, Stack stack)
    {
        Message_Id messageId = new Message_Id { Id = stack.StackId };
        SendDataObject(clientID, NetworkMessageType.Command_BridgeStopAction, messageId);
    }

    public static void Send_ExecuteRout(CSteamID clientID, Stack stack)
    {
        Message_Id messageId = new Message_Id { Id = stack.StackId };
        SendDataObject(clientID, NetworkMessageType.Command_ExecuteRout, messageId);
    }

    /// <summary>
    /// Only the side is sent; the receiver calls GameManager.ToggleDefaultFireMode for that side.
    /// </summary>
    public static void Send_ToggleDefaultFireMode(CSteamID clientID, bool isAxis)
    {
        Message_DefaultFireMode messageDefaultFireMode = new Message_DefaultFireMode { IsAxis = isAxis };
        SendDataObject(clientID, NetworkMessageType.Command_ToggleDefaultFireMode, messageDefaultFireMode);
    }

    /// <summary>
    /// Takes the type already read from the packet and the index of the payload start. Each branch
    /// deserializes its own Message_ type and applies the command locally. A type matched by no
    /// branch is ignored.
    /// </summary>
    public static void Read(NetworkMessageType networkMessageType, int index, byte[] requestMessage)
    {
        if (networkMessageType == NetworkMessageType.Status_GameInitialized)
        {
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.GameInitialized;
        }
        else if (networkMessageType == NetworkMessageType.Status_StartDayClicked)
        {
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.StartDayClicked;
            CheckStartDay();
        }
        else if (networkMessageType == NetworkMessageType.Status_NextTurnClicked)
        {
            // Keeps the opponent's previous status in Multiplayer_OpponentStatusOld before
            // overwriting it.
            GameGlobal.Multiplayer_OpponentStatusOld = GameGlobal.Multiplayer_OpponentStatus;
            GameGlobal.Multiplayer_OpponentStatus = MultiplayerStatus.NextTurnClicked;
            CheckNextTurn();
        }
        else if (networkMessageType == NetworkMessageType.Status_ExitGame)
        {
            // The dialog is shown first, and then the local game exits.
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Opponent has left the game", null);
            GameManager.ExitInGame(false, false);
        }
        else if (networkMessageType == NetworkMessageType.Command_CreateFormation)
        {
            Message_CreateFormation m = GetMessageObject<Message_CreateFormation>(requestMessage, index);
            // Positions are rebuilt from stack ids before the formation is created, so stacks are
            // resolved against local ScenarioData.
            AIFormation.CreateFormation(m.IsAxis, m.FormationPositionModels.ToAIFormationPositionList(), m.FormationHexDistance, m.FormationType, m.OriginalDestinationHex);
        }
        else if (networkMessageType == NetworkMessageType.Command_TranslateStackPosition)
        {
            Message_TranslateStackPosition m = GetMessageObject<Message_TranslateStackPosition>(requestMessage, index);
            // The stack is resolved through ToStack and passed to TranslateStackPosition without a
            // null check, together with fixed arguments true, null and true.
            GameManager.TranslateStackPosition(NetworkExtensions.ToStack(m.StackId), m.TargetHex, true, null, true);
        }
        else if (networkMessageType == NetworkMessageType.Command_OrderMove)
        {
            Message_OrderMove m = GetMessageObject<Message_OrderMove>(requestMessage, index);
            Stack stack = NetworkExtensions.ToStack(m.StackId);
            // A stack id that resolves to nothing in either collection drops the order without any
            // action.
            if (stack != null)
            {
                stack.OrderMove(m.Hex, m.MovePath, m.DropFromFormation, m.CheckExistingOrder, m.RoadMove, m.MoveNonJoined, m.OverrideBypass, m.MoveToPlanned);
            }
        }
        else if (networkMessageType == NetworkMessageType.Command_DesignatedTarget)
        {
            Message_DesignatedTarget m = GetMessageObject<Message_DesignatedTarget>(requestMessage, index);
            Stack stack = NetworkExtensions.ToStack(m.StackId);
            if (stack != null)
            {
                // The target may resolve to null. Combat is reset and then recomputed with the
                // stack as attacker, so the new target takes effect straight away.
                stack.DesignatedTarget = NetworkExtensions.ToStack(m.TargetStackId);
                CombatManager.DoCombat_Reset(stack);
                CombatManager.DoCombat_Attacker(stack, false);
            }
        }
        else if (networkMessageType == NetworkMessageType.Command_CreateDefaultFormation)
        {
            Message_CreateDefaultFormation m = GetMessageObject<Message_CreateDefaultFormation>(requestMessage, index);
            // The id list becomes a StackList through ToStackList, which can hold null entries for
            // unknown ids.
            AIFormation.CreateDefaultFormation(m.IsAxis, m.FormationType, m.StackIdList.ToStackList(), m.DestinationHex);
        }
        else if (networkMessageType == NetworkMessageType.Command_RemoveMinefield)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.RemoveMinefield(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_CreateMinefieldInitial)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.CreateMinefieldInitial(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_RemoveBox)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.RemoveBox(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_CreateBox)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.CreateBox(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_RemoveSupplySource)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.RemoveSupplySource(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_CreateSupplySource)
        {
            Message_IsAxisHex m = GetMessageObject<Message_IsAxisHex>(requestMessage, index);
            GameManager.CreateSupplySource(m.IsAxis, m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_MinefieldStartRemoval)
        {
            Message_StackHex m = GetMessageObject<Message_StackHex>(requestMessage, index);
            // Minefield and bridge actions receive the ToStack result directly, with no null check
            // in this method.
            MinefieldManager.StartRemoval(NetworkExtensions.ToStack(m.StackId), m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_BridgeStartAction)
        {
            Message_StackHex m = GetMessageObject<Message_StackHex>(requestMessage, index);
            BridgeManager.StartAction(NetworkExtensions.ToStack(m.StackId), m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_ArtilleryExecuteStrike)
        {
            Message_ArtilleryExecuteStrike m = GetMessageObject<Message_ArtilleryExecuteStrike>(requestMessage, index);
            // The artillery piece is looked up as a unit in ScenarioData.Units, and the target as
            // a stack.
            ArtilleryManager.ExecuteStrike(ScenarioData.Units.FindById(m.ArtilleryUnitId), NetworkExtensions.ToStack(m.TargetStackId));
        }
        else if (networkMessageType == NetworkMessageType.Command_AirCreateMission)
        {
            Message_AirCreateMission m = GetMessageObject<Message_AirCreateMission>(requestMessage, index);
            // The strike unit id is turned into its UnitName here, or null when no unit matches.
            // The mission is stamped with the receiver's own ScenarioData.GameTime.
            Unit unit = ScenarioData.Units.FindById(m.StrikeUnitId);
            string strikeUnitName = unit != null ? unit.UnitName : null;
            AirManager.CreateMission(m.SelectedAirUnitIds.ToAirUnitList(), m.AirfieldId, m.TypeOfMission, strikeUnitName, m.ReconHex, m.FerryAirfieldId, ScenarioData.GameTime);
        }
        else if (networkMessageType == NetworkMessageType.Command_SplitStack)
        {
            Message_Id m = GetMessageObject<Message_Id>(requestMessage, index);
            Stack stack = NetworkExtensions.ToStack(m.Id);
            if (stack != null)
            {
                stack.SplitStack();
            }
        }
        else if (networkMessageType == NetworkMessageType.Command_JoinStacks)
        {
            Message_Hex m = GetMessageObject<Message_Hex>(requestMessage, index);
            // Joining is keyed only by hex: Stack.JoinStacks gets the hex and no stack ids.
            Stack.JoinStacks(m.Hex);
        }
        else if (networkMessageType == NetworkMessageType.Command_SetHQ)
        {
            Message_ListId m = GetMessageObject<Message_ListId>(requestMessage, index);
            // List commands resolve ids through ToStackList and pass the whole list on to the
            // matching PanelCommand method.
            PanelCommand.SetHQ(m.ListId.ToStackList());

        }
        else if (networkMessageType == NetworkMessageType.Command_OrderHalt)
        {
            Message_OrderHalt m = GetMessageObject<Message_OrderHalt>(requestMessage, index);
            Stack stack = NetworkExtensions.ToStack(m.StackId);
            if (stack != null)
            {
                // The last OrderHalt argument is always false here; the other five come from the
                // message.
                stack.OrderHalt(m.PathObstructed, m.JoinStacks, m.MoveNonJoined, m.DropFromFormation, m.HaltRouted, false);
            }
        }
        else if (networkMessageType == NetworkMessageType.Command_DetachUnit)
        {
            Message_ListId m = GetMessageObject<Message_ListId>(requestMessage, index);
            PanelCommand.DetachUnit(m.ListId.ToStackList());
        }
        else if (networkMessageType == NetworkMessageType.Command_ToggleFireMode)
        {
            Message_ListId m = GetMessageObject<Message_ListId>(requestMessage, index);
            PanelCommand.ToggleFireMode(m.ListId.ToStackList());
        }
        else if (networkMessageType == NetworkMessageType.Command_ToggleUnitTarget)
        {
            Message_ListId m = GetMessageObject<Message_ListId>(requestMessage, index);
            PanelCommand.ToggleUnitTarget(m.ListId.ToStackList());
        }
        else if (networkMessageType == NetworkMessageType.Command_ArtilleryEndStrike)
        {
            Message_Id m = GetMessageObject<Message_Id>(requestMessage, index);
            // The unit is looked up in ScenarioData.Units by the id in Message_Id.
            ArtilleryManager.EndStrike(ScenarioData.Units.FindById(m.Id));
        }
        else if (networkMessageType == NetworkMessageType.Command_MinefieldStopRemoval)
        {
            Message_Id m = GetMessageObject<Message_Id>(requestMessage, index);
            MinefieldManager.StopRemoval(NetworkExtensions.ToStack(m.Id));
        }
        else if (networkMessageType == NetworkMessageType.Command_BridgeStopAction)
        {
            Message_Id m = GetMessageObject<Message_Id>(requestMessage, index);
            BridgeManager.StopAction(NetworkExtensions.ToStack(m.Id));
        }
        else if (networkMessageType == NetworkMessageType.Command_ExecuteRout)
        {
            Message_Id m = GetMessageObject<Message_Id>(requestMessage, index);
            AITacManager.ExecuteRout(NetworkExtensions.ToStack(m.Id));
        }
        else if (networkMessageType == NetworkMessageType.Command_ToggleDefaultFireMode)
        {
            Message_DefaultFireMode m = GetMessageObject<Message_DefaultFireMode>(requestMessage, index);
            GameManager.ToggleDefaultFireMode(m.IsAxis);
        }
        else if (networkMessageType == NetworkMessageType.Status_Surrender)
        {
            // A received surrender is applied to the side opposite the local player's,
            // !ScenarioData.IsPlayerAxis, with false as the second argument.
            GameManager.MenuSurrender(!ScenarioData.IsPlayerAxis, false);
        }
    }

    public static void CheckStartDay()
    {
        // The battle starts only when both own and opponent statuses equal StartDayClicked. Here
        // it is checked right after the opponent's status is set, so it fires only if the local
        // player has already clicked.
        if (GameGlobal.Multiplayer_OwnStatus == MultiplayerStatus.StartDayClicked && GameGlobal.Multiplayer_OpponentStatus == MultiplayerStatus.StartDayClicked)
        {
            GameGlobal.GameManager.Initialize(false, GameState.Battle);
        }
    }

    public static void CheckNextTurn()
    {
        // Only the host advances turns, and only in a multiplayer WeGo game with no WeGo turn
        // currently active; on the other peer this check does nothing.
        if (ScenarioData.IsMultiplayer() && GameGlobal.Multiplayer_IsHost && GameGlobal.TimeMode == TimeModeType.WeGo && !ScenarioData.WeGoTurnActive)
        {
            // Both players must have clicked next turn before the panel view's NextTurn runs.
            if (GameGlobal.Multiplayer_OwnStatus == MultiplayerStatus.NextTurnClicked && GameGlobal.Multiplayer_OpponentStatus == MultiplayerStatus.NextTurnClicked)
            {
                GameGlobal.GameManager._panelView.NextTurn();
            }
        }
    }
}
