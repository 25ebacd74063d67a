/*
 * Byte tags naming each kind of network message: join handshake, status changes, commands and data
 * updates. No member sets a value, so each tag is its declaration position counted from 0, and
 * inserting or reordering members renumbers every later tag.
 */
using Steamworks;
using UnityEngine;
/// <summary>
/// The byte base keeps every tag to one byte, so at most 256 kinds fit.
/// </summary>
public enum NetworkMessageType : byte
{
    /// <summary>
    /// A zeroed byte reads back as DummyMessage.
    /// </summary>
    DummyMessage,// 0
    JoinRequest,
    JoinRequestDenied,
    Status_SetupData,
    Status_GameInitialized,         // Server --> Client
    Status_StartDayClicked,         // Server --> Client
    Status_NextTurnClicked,         // Server --> Client
    Status_ExitGame,                // Server --> Client
    Status_Surrender,               // Server --> Client 

    /// <summary>
    /// Command_ tags run from 9 here to 35; blank lines between members only group names and skip
    /// no values.
    /// </summary>
    Command_CreateFormation,
    Command_TranslateStackPosition,

    Command_OrderMove,
    Command_DesignatedTarget,
    Command_CreateDefaultFormation,
    Command_RemoveMinefield,
    Command_CreateMinefieldInitial,
    Command_RemoveBox,
    Command_CreateBox,
    Command_RemoveSupplySource,
    Command_CreateSupplySource,
    Command_MinefieldStartRemoval,
    Command_BridgeStartAction,
    Command_ArtilleryExecuteStrike,
    Command_AirCreateMission,
    Command_SplitStack,
    Command_JoinStacks,
    Command_SetHQ,
    Command_OrderHalt,
    Command_DetachUnit,
    Command_ToggleFireMode,
    Command_ToggleUnitTarget,
    Command_ArtilleryEndStrike,
    Command_MinefieldStopRemoval,
    Command_BridgeStopAction,
    Command_ExecuteRout,
    Command_ToggleDefaultFireMode,

    /// <summary>
    /// Data_ tags start at 36 and run to Data_AddNotification at 81.
    /// </summary>
    Data_Cycle,             // Server --> Client

    Data_Chat,

    Data_Ping,      // bidirectional

    Data_Objective,

    Data_SupplySource,

    Data_Airfield,

    Data_Box,

    Data_BoxCreate,
    Data_BoxDelete,

    Data_Bridge,

    Data_BridgeCreate,
    Data_BridgeDelete,

    Data_FormationCreateUpdate,
    Data_FormationDelete,

    Data_Minefield,

    Data_MinefieldCreate,

    Data_MinefieldDelete,

    Data_Group,

    Data_GroupListMove,

    Data_ExplosionCreate,

    Data_ExplosionFlakCreate,

    Data_ExplosionAirplaneCreate,

    Data_AirUnit,

    /// <summary>
    /// Base tags precede their variants: Data_AirMission is 59, Data_AirMissionCreate 60,
    /// Data_AirMissionDelete 61, Data_AirMissionRemoveFirstWaypoint 62.
    /// </summary>
    Data_AirMission,
    Data_AirMissionCreate,
    Data_AirMissionDelete,
    Data_AirMissionRemoveFirstWaypoint,

    Data_Unit,

    Data_UnitListMove,

    Data_UnitActivate,
    Data_UnitDeactivate,

    Data_UnitModelFire,

    Data_ScenarioDataFrequent,
    Data_ScenarioDataOccasional,

    Data_StackFrequent,
    Data_StackOccasional,
    Data_StackMoveUpdatePosition,
    Data_StackTranslatePosition,
    Data_StackUnitsAdd,
    Data_StackUnitsRemove,
    Data_StackDelete,
    Data_StackSplit,
    Data_StackJoin,

    Data_EndBattle,

    /// <summary>
    /// Data_EndDay is 80, the only Data_ tag besides Data_Ping marked bidirectional.
    /// </summary>
    Data_EndDay,   // bidirectional

    Data_AddNotification,   // 81

    /// <summary>
    /// Last member, 82: the tag of the whole data cycle message (NetworkData.SendDataCycle),
    /// which leaves 173 free byte values for new kinds.
    /// </summary>
    LongDataStream
}
