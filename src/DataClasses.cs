/*
 * Defines serializable containers that carry game state and player orders as flat fields: integer
 * ids, hex coordinates, vectors, enums and flags rather than object references. The Data_ types
 * hold snapshots of entities such as units, stacks, air missions, bridges, minefields and scenario
 * counters, while the Message_ types hold the parameters of a single order or request. A few types
 * also convert between live objects and these containers: combat records and formation positions
 * are flattened to ids one way and rebuilt by id lookup the other way, so the referenced entities
 * must already exist when rebuilding. The explosion containers copy a live explosion and can
 * recreate it from the stored id and position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Data_AddNotification
{
    public NotificationType TypeOfNotification;
    public string IsGoodString;
    public bool IsLong;
    public string Text;
    public HexMap.HexCoordinates Hex;

    /// <summary>
    /// The nullable flag is kept as text: a null isGood becomes the literal "null", otherwise bool
    /// formatting yields "True" or "False", so readers must compare against these three strings
    /// rather than read a bool field.
    /// </summary>
    public Data_AddNotification(NotificationType typeOfNotification, bool? isGood, bool isLong, string text, HexMap.HexCoordinates hex)
    {
        TypeOfNotification = typeOfNotification;
        IsGoodString = isGood.HasValue ? isGood.ToString() : "null";
        IsLong = isLong;
        Text = text;
        Hex = hex;
    }
}

[Serializable]
public class Data_AirMission
{
    public int AirMissionId;
    public AirMissionDirection MissionDirection;
    public AirMissionState State;
    public bool VisibleToEnemy;
    public bool UnderAAFire;
    public Vector3 PositionTarget;
}

/// <summary>
/// Holds strike, recon and ferry targets side by side with the mission type, plus a launch time
/// kept as a string and two floats X and Y.
/// </summary>
[Serializable]
public class Data_AirMissionCreate
{
    public int AirMissionId;
    public bool IsAxis;
    public int AirUnitCount;
    public int AirfieldId;
    public AirMissionType TypeOfMission;
    public int StrikeUnitId;
    public HexMap.HexCoordinates ReconHex;
    public int FerryAirfieldId;
    public string LaunchTime;
    public float X;
    public float Y;
}

[Serializable]
public class Data_AirUnit
{
    public int AirUnitId;
    public int AirfieldId;
    public AirMissionState State;
    public int AirMissionId;
    public int AvailableMissions;
    public float ReadyInSeconds;
}

[Serializable]
public class Data_Airfield
{
    public int AirfieldId;
    public bool IsAxis;
}

[Serializable]
public class Data_Box
{
    public int BoxId;
    public bool VisibleToEnemy;
}

/// <summary>
/// Creation payload that adds the placement (Map, Col, Row) and the creating side to what Data_Box
/// carries, which is only the id and visibility.
/// </summary>
[Serializable]
public class Data_BoxCreate
{
    public int BoxId;
    public int Map;
    public int Col;
    public int Row;
    public bool CreatedByAxis;
    public bool VisibleToEnemy;
}

[Serializable]
public class Data_Bridge
{
    public int BridgeId;
    public float StatePercent;
    public bool IsBuilding;
    public bool IsRemoving;
}

/// <summary>
/// Creation payload for a bridge: the same progress fields as Data_Bridge plus the map, column, row
/// and side it is placed for.
/// </summary>
[Serializable]
public class Data_BridgeCreate
{
    public int BridgeId;
    public int Map;
    public int Col;
    public int Row;
    public bool IsAxis;
    public float StatePercent;
    public bool IsBuilding;
    public bool IsRemoving;
}

/// <summary>
/// Serializable mirror of CombatData in which every object reference is replaced by an id; use
/// ListToData and DataToList to move between the two forms.
/// </summary>
[Serializable]
public class Data_CombatData
{
    public int AttackerUnitId;
    public int AttackerStackId;
    public int DefenderUnitId;
    public int DefenderStackId;
    public int AirAttackerId;
    public int Luck;
    public int CombatShift;
    public int Difference;
    public bool IsHard;
    public int AF;
    public int DF;

    public int FP;
    public float LossCoeff;
    public float Efficency;
    public float Loss;
    public float MoraleLoss;

    /// <summary>
    /// Flattens each CombatData into ids: a null attacker, defender, either stack or air attacker
    /// is written as id 0, and every numeric result is copied field by field, so the output keeps
    /// the input's order and count. A null list throws when enumerated.
    /// </summary>
    public static List<Data_CombatData> ListToData(List<CombatData> list)
    {
        List<Data_CombatData> result = new List<Data_CombatData>();
        foreach (CombatData item in list)
        {
            Data_CombatData itemData = new Data_CombatData()
            {
                AttackerUnitId = item.Attacker != null ? item.Attacker.UnitId : 0,
                AttackerStackId = item.AttackerStack != null ? item.AttackerStack.StackId : 0,
                DefenderUnitId = item.Defender != null ? item.Defender.UnitId : 0,
                DefenderStackId = item.DefenderStack != null ? item.DefenderStack.StackId : 0,
                AirAttackerId = item.AirAttacker?.AirUnitId ?? 0,
                Luck = item.Luck,
                CombatShift = item.CombatShift,
                Difference = item.Difference,
                IsHard = item.IsHard,
                AF = item.AF,
                DF = item.DF,
                FP = item.FP,
                LossCoeff = item.LossCoeff,
                Efficency = item.Efficency,
                Loss = item.Loss,
                MoraleLoss = item.MoraleLoss
            };
            result.Add(itemData);
        }

        return result;
    }

    /// <summary>
    /// Reverses ListToData by resolving each stored id through ScenarioData.Units,
    /// ScenarioData.AirUnits and the ToStack extension, so those entities must be registered before
    /// this runs; what an id of 0 resolves to is decided by those lookups.
    /// </summary>
    public static List<CombatData> DataToList(List<Data_CombatData> list)
    {
        List<CombatData> result = new List<CombatData>();
        foreach (Data_CombatData item in list)
        {
            Unit attacker = ScenarioData.Units.FindById(item.AttackerUnitId);
            Stack attackerStack = item.AttackerStackId.ToStack();
            Unit defender = ScenarioData.Units.FindById(item.DefenderUnitId);
            Stack defenderStack = item.DefenderStackId.ToStack();
            AirUnit airAttacker = ScenarioData.AirUnits.FindById(item.AirAttackerId);
            CombatData itemData = new CombatData()
            {
                Attacker = attacker,
                AttackerStack = attackerStack,
                Defender = defender,
                DefenderStack = defenderStack,
                AirAttacker = airAttacker,
                Luck = item.Luck,
                CombatShift = item.CombatShift,
                Difference = item.Difference,
                IsHard = item.IsHard,
                AF = item.AF,
                DF = item.DF,
                FP = item.FP,
                LossCoeff = item.LossCoeff,
                Efficency = item.Efficency,
                Loss = item.Loss,
                MoraleLoss = item.MoraleLoss
            };
            result.Add(itemData);
        }

        return result;
    }
}

[Serializable]
public class Data_EndBattle
{
    public bool AxisVictory;
    public bool IsSurrender;
    public VictoryDisplayParam VictoryDisplayParam;
}

/// <summary>
/// Copy of an airplane explosion: the constructor takes the id and position from a live
/// ExplosionAirplane, and Create hands the same two values to ExplosionAirplane.CreateExplosion.
/// </summary>
[Serializable]
public class Data_ExplosionAirplane
{
    public int ExplosionAirplaneId;
    public Vector3 Position; //not to be modified after init

    public Data_ExplosionAirplane(ExplosionAirplane explosionAirplane)
    {
        ExplosionAirplaneId = explosionAirplane.ExplosionAirplaneId;
        Position = explosionAirplane.Position; //not to be modified after init
    }

    public ExplosionAirplane Create()
    {
        return ExplosionAirplane.CreateExplosion(ExplosionAirplaneId, Position);
    }
}

[Serializable]
public class Data_ExplosionCreate
{
    public int ExplosionId;
    public HexMap.HexCoordinates Hex;
    public float Delay;
    public ExplosionType TypeOfExplosion;
}

/// <summary>
/// Same pattern as Data_ExplosionAirplane for flak: the constructor copies id and position, and
/// Create passes them to ExplosionFlak.CreateExplosion.
/// </summary>
[Serializable]
public class Data_ExplosionFlak
{
    public int ExplosionFlakId;
    public Vector3 Position; //not to be modified after init

    public Data_ExplosionFlak(ExplosionFlak explosionFlak)
    {
        ExplosionFlakId = explosionFlak.ExplosionFlakId;
        Position = explosionFlak.Position; //not to be modified after init
    }

    public ExplosionFlak Create()
    {
        return ExplosionFlak.CreateExplosion(ExplosionFlakId, Position);
    }
}

/// <summary>
/// FormationPositions uses Data_FormationPosition so that stacks are stored as ids; convert with
/// that type's ListToData and DataToList.
/// </summary>
[Serializable]
public class Data_FormationCreate
{
    public int FormationId;
    public bool IsAxis;
    public AIFormationType TypeOfFormation;
    public List<Data_FormationPosition> FormationPositions;
    public int FormationHexDistance;
    public HexMap.HexCoordinates OriginalDestinationHex;
}

[Serializable]
public class Data_FormationPosition
{
    public int StkId;
    public UnitType TypeOfUnit;
    public HexMap.HexCoordinates Hex;
    public Vector3 Position;
    public int Distance;

    /// <summary>
    /// Reads item.Stk.StackId with no null check, so each position must reference a stack; unit
    /// type, hex, position and distance are copied unchanged, preserving list order.
    /// </summary>
    public static List<Data_FormationPosition> ListToData(List<AIFormationPosition> list)
    {
        List<Data_FormationPosition> result = new List<Data_FormationPosition>();
        foreach (AIFormationPosition item in list)
        {
            Data_FormationPosition itemData = new Data_FormationPosition()
            {
                StkId = item.Stk.StackId,
                TypeOfUnit = item.TypeOfUnit,
                Hex = item.Hex,
                Position = item.Position,
                Distance = item.Distance
            };
            result.Add(itemData);
        }
        return result;
    }

    /// <summary>
    /// Rebuilds each position through the AIFormationPosition constructor, resolving the stack id
    /// with ToStack, so the stacks must exist by the time this runs.
    /// </summary>
    public static List<AIFormationPosition> DataToList(List<Data_FormationPosition> list)
    {
        List<AIFormationPosition> result = new List<AIFormationPosition>();
        foreach (Data_FormationPosition item in list)
        {
            AIFormationPosition itemData = new AIFormationPosition(item.StkId.ToStack(), item.TypeOfUnit, item.Hex, item.Position, item.Distance);
            result.Add(itemData);
        }
        return result;
    }
}

[Serializable]
public class Data_Group
{
    public int GroupId;
    public int HQUnitId;
    public string Locked;
}

[Serializable]
public class Data_Id
{
    public int Id;
}

/// <summary>
/// Generic payload pairing an id with free text; the format of Parameter is not fixed by this type.
/// </summary>
[Serializable]
public class Data_IdParameter
{
    public int Id;
    public string Parameter;
}

/// <summary>
/// Same as Data_IdParameter with a second id for requests that involve two entities.
/// </summary>
[Serializable]
public class Data_IdParameterOther
{
    public int Id;
    public string Parameter;
    public int OtherId;
}

[Serializable]
public class Data_Minefield
{
    public int MinefieldId;
    public float StatePercent;
    public bool IsRemoving;
}

/// <summary>
/// Creation payload for a minefield: Data_Minefield's progress fields plus map, column, row and
/// side.
/// </summary>
[Serializable]
public class Data_MinefieldCreate
{
    public int MinefieldId;
    public int Map;
    public int Col;
    public int Row;
    public bool IsAxis;
    public float StatePercent;
    public bool IsRemoving;
}

[Serializable]
public class Data_Objective
{
    public int ObjectiveId;
    public bool IsAxis;
}

/// <summary>
/// Bundles one hex with three independent flags; the constructor takes them in field order.
/// </summary>
[Serializable]
public class Data_ResetModelsCountersInHex
{
    public HexMap.HexCoordinates Hex;
    public bool UpdateModels;
    public bool RepositionModels;
    public bool ImmediateReposition;

    public Data_ResetModelsCountersInHex(HexMap.HexCoordinates hex, bool updateModels, bool repositionModels, bool immediateReposition)
    {
        Hex = hex;
        UpdateModels = updateModels;
        RepositionModels = repositionModels;
        ImmediateReposition = immediateReposition;
    }
}

/// <summary>
/// Holds the clocks, axis fuel, the two scores and twelve strength-loss floats, one for each of
/// three nations across four unit branches.
/// </summary>
[Serializable]
public class Data_ScenarioDataFrequent
{
    public float GameTimeElapsed; //Seconds
    public int GameTime_Seconds; //GameClock
    public float AxisFuel;
    public int ScoreAX;
    public int ScoreAL;
    public float StrengthLossGer_Infantry;
    public float StrengthLossGer_Tank;
    public float StrengthLossGer_AntiTank;
    public float StrengthLossGer_Artillery;
    public float StrengthLossIta_Infantry;
    public float StrengthLossIta_Tank;
    public float StrengthLossIta_AntiTank;
    public float StrengthLossIta_Artillery;
    public float StrengthLossBrit_Infantry;
    public float StrengthLossBrit_Tank;
    public float StrengthLossBrit_AntiTank;
    public float StrengthLossBrit_Artillery;
}

/// <summary>
/// Holds time mode, speed and WeGo turn state, then the next-id counters, then configuration kept
/// as paired AX and AL fields.
/// </summary>
[Serializable]
public class Data_ScenarioDataOccasional
{
    public TimeModeType TimeMode;
    public int GameSpeed;
    public WeGoTurn WeGoDuration;
    public bool WeGoTurnActive;
    public int WeGoStartTime_Seconds;
    //Static counters
    public int NextAirMissionId;
    public int NextAirUnitId;
    public int NextBoxId;
    public int NextBridgeId;
    public int NextFormationId;
    public int NextExplosionId;
    public int NextExplosionFlakId;
    public int NextExplosionAirplaneId;
    public int NextGroupId;
    public int NextMinefieldId;
    public int NextObjectiveId;
    public int NextStackId;
    public int NextSupplySourceId;
    public int NextAirfieldId;
    public int NextUnitId;
    //Config
    public FireModeType DefaultFireModeAX;
    public FireModeType DefaultFireModeAL;
    public WeatherType ScenarioWeatherToday;
    public WeatherType ScenarioWeatherYesterday;
    public WeatherType ScenarioWeatherTwoDaysAgo;
    public int AvailableMinefieldAX;
    public int AvailableMinefieldAL;
    public int InitialMinefieldRemovalsAX;
    public int InitialMinefieldRemovalsAL;
    public int AvailableBridgeAX;
    public int AvailableBridgeAL;
    public int AvailableBoxAX;
    public int AvailableBoxAL;
    public int AvailableSupplyDumpAX;
    public int AvailableSupplyDumpAL;
    public int CurrentSupplyBoostAX;
    public int CurrentSupplyBoostAL;
    public int CurrentMineRemovalsAX;
    public int CurrentMineRemovalsAL;
    public int CurrentBridgeActionsAX;
    public int CurrentBridgeActionsAL;
    public int AxisFuelNextResupply_Seconds;
}

/// <summary>
/// Path data comes in pairs: MovePath and PlannedPath as world positions, MovePathHex and
/// PlannedPathHex as hex coordinates.
/// </summary>
[Serializable]
public class Data_StackFrequent
{
    public int StackId;
    public int CounterDelta;
    public int ModelDelta;
    public float MovementFactorCurrent;
    public int GroupId;
    public List<Vector3> MovePath;
    public List<HexMap.HexCoordinates> MovePathHex;
    public List<Vector3> PlannedPath;
    public List<HexMap.HexCoordinates> PlannedPathHex;
    public float MoveProgress; //not to be modified after init

    //Attack animation
    public int TargetId;
    public int DesignatedTargetId;
    /// <summary>
    /// Combat results stored in the id-based form; turn them back into CombatData with
    /// Data_CombatData.DataToList, which needs the referenced units and stacks to exist.
    /// </summary>
    public List<Data_CombatData> TargetLosses;
    public bool InCombat;

    public bool VisibleToEnemy;

    public bool IsNearHQ;
}

[Serializable]
public class Data_StackMoveUpdatePosition
{
    public int StackId;
    public HexMap.HexCoordinates NewHex;
    public Vector3 NewPosition;
}

/// <summary>
/// Stack fields listed here are descriptive ones such as side, country, symbol, name and fire mode,
/// kept apart from the movement and combat fields of Data_StackFrequent.
/// </summary>
[Serializable]
public class Data_StackOccasional
{
    public int StackId;
    public bool IsAxis;
    public UnitCountry Country;
    public float MovementFactor;
    public UnitSymbol Symbol;
    public string UnitName;
    public bool IsDetached;
    public FireModeType FireMode;

    public HexMap.HexCoordinates HexCoord; //not to be modified after init
}

/// <summary>
/// Unlike the other containers, the target hex is given as raw HexCol and HexRow values instead of
/// a HexCoordinates.
/// </summary>
[Serializable]
public class Data_StackSetPosition
{
    public int StackId;
    public int HexCol;
    public int HexRow;
    public bool ImmediatePosition;
}

[Serializable]
public class Data_SupplySource
{
    public int SupplySourceId;
    public bool IsAxis;
    public bool VisibleToEnemy;
}

/// <summary>
/// Refers to its stack through ParentStackId and to a supply source through SupplySourceLastId; the
/// hex fields RemovingMinefield, RemovingBridge and BuildingBridge are stored as coordinates, not
/// as minefield or bridge ids.
/// </summary>
[Serializable]
public class Data_Unit
{
    public int UnitId;
    public float StrengthFloat;
    public int ArtilleryStrikeAvailable;
    public float ArtilleryStrikeAvailableInSeconds;
    public int ArtilleryFireRemaining;
    public float ArtilleryFireInSeconds;
    public string ArtilleryTargetName;
    public float Morale;
    public float SupplyFuel;
    public float SupplyAmmo;
    public UnitState State;
    public bool InRout;
    public bool IsDetached;
    public bool Disorganized;
    public float EnemiesKilled; //StatisticsData_Field
    public bool SupplyBoost;
    public float SupplyRTT;
    public float ResupplyETA;
    public List<Vector3> SupplyPath;
    public int SupplySourceLastId;
    public HexMap.HexCoordinates RemovingMinefield;
    public HexMap.HexCoordinates RemovingBridge;
    public HexMap.HexCoordinates BuildingBridge;
    public FireModeType FireMode;
    public int ParentStackId;
}

/// <summary>
/// Identifies one model of a unit by the pair UnitId and UnitModelIndex, with the time of its next
/// shot.
/// </summary>
[Serializable]
public class Data_UnitModelFire // not to be modified outside of the server
{
    public int UnitId;
    public int UnitModelIndex;
    public float NextFireTime;
}

/// <summary>
/// Request form of Data_AirMissionCreate: it lists the chosen air unit ids instead of a count, and
/// has no mission id, side, launch time or X and Y.
/// </summary>
[Serializable]
public class Message_AirCreateMission
{
    public List<int> SelectedAirUnitIds;
    public int AirfieldId;
    public AirMissionType TypeOfMission;
    public int StrikeUnitId;
    public HexMap.HexCoordinates ReconHex;
    public int FerryAirfieldId;
}

[Serializable]
public class Message_ArtilleryExecuteStrike
{
    public int ArtilleryUnitId;
    public int TargetStackId;
}

/// <summary>
/// Asks for a formation from a plain list of stack ids and a destination, while
/// Message_CreateFormation supplies explicit per-stack positions and a hex distance.
/// </summary>
[Serializable]
public class Message_CreateDefaultFormation
{
    public bool IsAxis;
    public AIFormationType FormationType;
    public List<int> StackIdList;
    public HexMap.HexCoordinates DestinationHex;
}

[Serializable]
public class Message_CreateFormation
{
    public bool IsAxis;
    public List<Message_FormationPosition> FormationPositionModels;
    public int FormationHexDistance;
    public AIFormationType FormationType;
    public HexMap.HexCoordinates OriginalDestinationHex;
}

[Serializable]
public class Message_DefaultFireMode
{
    public bool IsAxis;
}

[Serializable]
public class Message_DesignatedTarget
{
    public int StackId;
    public int TargetStackId;
}

/// <summary>
/// Same fields as Data_FormationPosition, with the stack held as StackId; the constructor takes
/// them in field order.
/// </summary>
[Serializable]
public class Message_FormationPosition
{
    public int StackId;
    public UnitType TypeOfUnit;
    public HexMap.HexCoordinates Hex;
    public Vector3 Position;
    public int Distance;

    public Message_FormationPosition(int stackId, UnitType typeOfUnit, HexMap.HexCoordinates hex, Vector3 position, int distance)
    {
        StackId = stackId;
        TypeOfUnit = typeOfUnit;
        Hex = hex;
        Position = position;
        Distance = distance;
    }
}

[Serializable]
public class Message_Hex
{
    public HexMap.HexCoordinates Hex;
}

[Serializable]
public class Message_Id
{
    public int Id;
}

[Serializable]
public class Message_IsAxisHex
{
    public bool IsAxis;
    public HexMap.HexCoordinates Hex;
}

[Serializable]
public class Message_ListId
{
    public List<int> ListId;
}

/// <summary>
/// Each flag is independent; a stack is named by id only, so the receiver resolves it.
/// </summary>
[Serializable]
public class Message_OrderHalt
{
    public int StackId;
    public bool PathObstructed;
    public bool JoinStacks;
    public bool MoveNonJoined;
    public bool DropFromFormation;
    public bool HaltRouted; //true = clear order to rally
}

/// <summary>
/// Single-stack move order: target hex, an optional precomputed path and flags that the receiver
/// reads separately.
/// </summary>
[Serializable]
public class Message_OrderMove
{
    public int StackId;
    public HexMap.HexCoordinates Hex;
    public List<Vector3> MovePath;
    public bool DropFromFormation;
    public bool CheckExistingOrder;
    public bool RoadMove;
    public bool MoveNonJoined;
    public bool OverrideBypass;
    public bool MoveToPlanned;
}

/// <summary>
/// Multi-stack move order sharing one target hex and road flag across all listed stacks.
/// </summary>
[Serializable]
public class Message_OrderMoveList
{
    public List<int> ListStackId;
    public HexMap.HexCoordinates Hex;
    public bool RoadMove;

    /// <summary>
    /// Resolves each id in list order through ToStack and adds the result to a new StackList; an
    /// empty ListStackId gives an empty list, and a null one throws when enumerated.
    /// </summary>
    public StackList GetStackList()
    {
        StackList stackList = new StackList();
        foreach (int stackId in ListStackId)
        {
            stackList.Add(stackId.ToStack());
        }

        return stackList;
    }
}

/// <summary>
/// Carries the time mode together with the scenario as a single string.
/// </summary>
[Serializable]
public class Message_SetupData
{
    public TimeModeType TimeMode;
    public string JsonScenario;
}

[Serializable]
public class Message_StackHex
{
    public int StackId;
    public HexMap.HexCoordinates Hex;
}

[Serializable]
public class Message_TranslateStackPosition
{
    public int StackId;
    public HexMap.HexCoordinates TargetHex;
    public bool AllowJoining;

    /// <summary>
    /// Leaves every field at its default value: StackId 0, AllowJoining false and TargetHex at its
    /// type's default.
    /// </summary>
    public Message_TranslateStackPosition() { }

    /// <summary>
    /// Sets the three fields in declaration order.
    /// </summary>
    public Message_TranslateStackPosition(int stackId, HexMap.HexCoordinates targetHex, bool allowJoining)
    {
        StackId = stackId;
        TargetHex = targetHex;
        AllowJoining = allowJoining;
    }
}
