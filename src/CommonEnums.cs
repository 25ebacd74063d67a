using UnityEngine;


public enum GameState
{
	Battle,
	BattlePrep,
	ScenarioEditor
}

public enum ModelType
{
	Default,
	L3_35,
	Matilda,
	Sherman

}

public enum SFXCategory
{
	None,
	Move,
	FireExplosion
}

public enum SFXType
{
	None,
	Move_Tank,
	Move_Wheeled,
	Move_Infantry,
	Move_Air,
	Fire_Tank,
	Fire_AntiTank,
	Fire_AntiTankHeavy,
	Fire_Artillery,
	Fire_ReconGun,
	Fire_InfantryGer,
	Fire_InfantryBrit,
	Explosion_Flak,
	Explosion_Artillery,
	Explosion_IncomingArt,
	Explosion_IncomingAir
}

public enum SFXAmbienceType
{
	Desert,
	Ocean
}

public enum UnitType
{
	None,
	Tank,
	Infantry,
	AntiTank,
	Artillery
}

public enum UnitSymbol
{
	None,
	Tank,
	InfantryMot,
	InfantryFoot,
	Recon,
	AntiTankMot,
	AntiTankMech,
	Artillery,
	InfantryAntiTank,
	TankInfantry,
	TankAntiTank
}

/// <summary>
/// Active is 0, so an unset UnitState field reads as Active.
/// </summary>
public enum UnitState
{
	Active,
	Inactive,
	Surrendered,
	Destroyed
}

public enum UnitCountry
{
	None,
	Germany,
	Italy,
	Britain,
	GermanyItaly
}

public enum TimeModeType
{
	RealTime,
	WeGo
}

public enum WeGoTurn
{
	HalfHour,
	Hour,
	TwoHours
}

public enum FireModeType
{

	Default,
	FireAlways,
	FireActive,
	HoldFire
}

public enum ExplosionType
{
	None,
	Artillery,
	Air,
	StrikeFirst,
	StrikeSecond
}

public enum OrderMode
{
	None,
	ArtilleryStrike,
	AirMissionStrike,
	AirMissionRecon,
	AirMissionFerry,
	BuildMinefieldAX,
	BuildMinefieldAL,
	RemoveMinefield,
	RemoveBuildBridge,
	BuildBox,
	BuildSupplyDump,
	BuildAirfield
}

public enum OOBUnitType
{
	Unit,
	Regiment,
	Group
}

public enum WeatherType
{
	Clear,
	Sandstorm,
	Rainstorm
}

public enum WeatherChanceType
{
	Sandstorm,
	Rainstorm
}

/// <summary>
/// OK is 0, so a zeroed MovementCheck reports no blocking.
/// </summary>
public enum MovementCheck
{
	OK,
	NoPath,
	BlockingEnemy,
	BlockingEnemyZOC,
	BlockingFriend
}

public enum MovementType
{
	None,
	Foot,
	Mech,
	Mot
}

/// <summary>
/// Relative supply costs: one terrain step costs as much as three road steps, and a minefield step
/// costs 80 road steps.
/// </summary>
public enum SupplyWeight
{
	Road = 1,
	Terrain = 3,
    Minefield = 80,
	Bridge = 3,
	Impassable = 255
}

/// <summary>
/// RoadStand and TrackMot are both 20, so ToString or a name lookup on 20 may return either name.
/// Clear at 30 costs three motorised road steps. Superpassable adds no cost. An active bridge
/// (Bridge, also 30) costs as much as clear ground.
/// </summary>
public enum MovementWeight
{
	Superpassable = 0,
	RoadMot = 10,
	RoadStand = 20,
	TrackMot = 20,
	TrackStand = 25,
	Clear = 30,
	SlopeRoughWadi = 60,
	Minefield = 120,
	Bridge = 30,
	Impassable = 255
}

public enum TerrainType
{
	None,
	Fort,
	SmallFort,
	Box,
	Town,
	Village,
	Road,
	Track,
	Railroad,
	Escarpment,
	Slope,
	Sea,
	Sebkha,
	Lake,
	Canal,
	River,
	Sand,
	Rough,
	Wadi
}

public enum ScreenScenarioTab
{
	Scenario,
	History
}

public enum ScreenshotMode
{
	None,
	Single,
    Folder
}

/// <summary>
/// Written as bytes into the combat grids; CombatManager tests the slope (1) and escarpment (2) values.
/// </summary>
public enum CombatWeight
{
	Clear = 0,
	SlopeRoughWadi = 1,
	Escarpment = 2,
	Impassable = 255
}

public enum DijkstraGraphType
{
	Standard,
	Clear,
	AvoidNarrows
}

/// <summary>
/// Luck 0 means not rolled yet; ArtilleryManager uses the same 1 to 3 scale as literals.
/// </summary>
public enum LuckType
{
	VeryBad = 1,
	Normal = 2,
	VeryGood = 3
}

public enum AirMissionType
{
	Strike,
	Recon,
	Ferry
}

/// <summary>
/// The state of an air mission and of an air unit; an air unit that is Active is ready.
/// </summary>
public enum AirMissionState
{
	Active,
	Damaged,
	Destroyed
}

/// <summary>
/// A mission starts ToTarget and AirManager flies the outbound leg as Work: the two name the
/// same phase, nothing else switching from one to the other.
/// </summary>
public enum AirMissionDirection
{
	ToTarget,
	Work = ToTarget,
	Return
}

public enum AirUnitType
{
	Bomber,
	Recon
}

public enum AIEngagementType
{
	Enemy,
	EnemySiege,
	EnemyZOC,
	DefenceBefore,
	DefenceAfter,
	DefenceBesiege,
	Support,
	Disengage,
	RepositionArtillery,
	RepositionReserve,
	ClearMinefield,
	BuildBridge,
	RemoveBridge
}

public enum AIFormationType
{
	Default,
	Road,
	Line,
	NoFormation
}

public enum AILevelType
{
	Easy,
	Normal,
	Hard
}

/// <summary>
/// Parsed by name from AI scripts. RoadTrack is 0, which IsConnectedArea also counts as connected.
/// </summary>
public enum AILinkType
{
	RoadTrack,
	Standard,
	Narrow,
	River,
	Minefield,
	CrossingRepair
}

public enum AIAreaHexType
{
	None,
	Objective,
	SupplySource,
	Airfield,
	Fort,
	Box,
	Town,
	Village,
	Terrain
}

public enum AIAgentType
{
	OffensiveSpearhead,
	OffensiveFrontline,
	OffensiveReserve,
	DefensiveObjective,
	DefensivePosition,
	DefensiveMobile
}

public enum AIMissionType
{
	None,
	Attack,
	DefendAttack,
	Defend,
	DefendOnly,
	Hold,
	SiegeAttack,
	Besiege,
	ClearMinefield,
	BuildBridge,
	RemoveBridge,
	Retreat,
	Follow
}

public enum AIStrikeTriggerType
{
	AdjacentToFriendly,
	InArea,
	InHex
}

public enum AIGroupOrderType
{
	Move,
	Engage,
	Disengage
}

public enum AITrafficJamAvoidingType
{
	NoAvoiding,
	Static,
	Moving
}
