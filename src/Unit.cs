/*
 * Holds the full state of one game unit as a Unity component and keeps remote copies in step: most
 * mutable properties wrap a backing field and call GameGlobal.AddMultiplayerCycle with Data_Unit
 * and the UnitId only when the value visibly changes, so float values are compared after ceiling
 * or rounding and timers per whole minute. Read-only getters derive artillery status,
 * experience-adjusted combat factors, fuel and ammo warnings, unit type and movement class from
 * the stored fields. Create instantiates the unit template, fills every field through these
 * properties (so syncs are queued during setup), places it on its hex and starts its AI timer.
 * UnitList is a List of units that keeps per-side counts through its own Add, Remove and Clear.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class Unit : MonoBehaviour
{
    /// <summary>
    /// Key for every sync message this class queues and the value FindById searches for.
    /// </summary>
    public int UnitId;
    public string UnitName;
    public string UnitNameShort;
    public string ParentName;
    public string RegimentName;
    public string CompanyParent;
    public bool IsAxis;
    public UnitCountry Country;
    public UnitSymbol Symbol;
    public ModelType Model;
    public bool IsHard;
    public float StartingStrengthFloat;
    public int AttackFactorSoft;
    public int AttackFactorHard;
    public int DefenceFactor;
    public int MovementFactor;
    public int Firepower;
    public int Range;
    public float ArtilleryGameTime;
    public float SurrenderCounter;
    public float Experience;
    public float DisorganizedFinish;
    /// <summary>
    /// These three date strings are parsed only in IsInactive; null or empty means the date is not
    /// set.
    /// </summary>
    public string ActivationDate;
    public string WithdrawalDate;
    public string ReturnDate;
    public float DailyLosses;
    public float CasualtiesDead;
    public float Casualties1;
    public float Casualties2;
    public float Casualties3;
    public float Casualties4;
    public float Casualties5;
    public float Casualties6;
    public float Casualties7;
    public float LastResupply;
    public float NextResupply;
    public float MinefieldGameTime;
    public float BridgeGameTime;
    public Stack ParentStack;
    public HexMap.HexCoordinates Hex;
    /// <summary>
    /// Create stores copies of the passed lists, so later changes to the caller's lists don't reach
    /// the unit.
    /// </summary>
    public List<HexMap.HexCoordinates> TempMovePathHex;
    public List<HexMap.HexCoordinates> TempPlannedPathHex;
    public float TempMoveProgress;
    public string GroupName;
    /// <summary>
    /// Game time in seconds at which the AI next checks for an artillery strike;
    /// InitializeCheckTimers sets it.
    /// </summary>
    public float AIArtyStrikeCheck;

    public List<UnitModel> ModelList = new List<UnitModel>();
    public List<UnitModel> InactiveModelPool = new List<UnitModel>();
    public List<Stack> AIArtilleryTargetsInRange = new List<Stack>();
    public List<Stack> AIArtilleryTargetsOutOfRange = new List<Stack>();

    // Dynamic fields
    public bool Firing { get { return TypeOfUnit == UnitType.Artillery && ArtilleryTargetName != null; } }
    /// <summary>
    /// The artillery status getters split on the target name: Firing when a target is set;
    /// otherwise Used when no strikes are left, Reloading while strikes remain and the timer is
    /// above zero, and Ready or Unable when the timer is exactly 0f, chosen by
    /// ArtilleryManager.CanExecuteStrike. Non-artillery units report false for all five.
    /// </summary>
    public bool Unable { get { return TypeOfUnit == UnitType.Artillery && ArtilleryTargetName == null && ArtilleryStrikeAvailable > 0 && ArtilleryStrikeAvailableInSeconds == 0f && !ArtilleryManager.CanExecuteStrike(this); } }
    public bool Reloading { get { return TypeOfUnit == UnitType.Artillery && ArtilleryTargetName == null && ArtilleryStrikeAvailable > 0 && ArtilleryStrikeAvailableInSeconds > 0; } }
    public bool Ready { get { return TypeOfUnit == UnitType.Artillery && ArtilleryTargetName == null && ArtilleryStrikeAvailableInSeconds == 0f && ArtilleryStrikeAvailable > 0 && ArtilleryManager.CanExecuteStrike(this); } }
    public bool Used { get { return TypeOfUnit == UnitType.Artillery && ArtilleryTargetName == null && ArtilleryStrikeAvailable == 0; } }

    private float strengthFloat;
    /// <summary>
    /// A sync is queued only when the rounded-up strength changes: 2.4 to 2.1 stays at 3 and sends
    /// nothing, while 2.1 to 1.9 goes from 3 to 2 and queues one. The new value is stored either
    /// way.
    /// </summary>
    public float StrengthFloat { get { return strengthFloat; } set { if (Mathf.CeilToInt(strengthFloat) != Mathf.CeilToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } strengthFloat = value; } }
    /// <summary>
    /// Non-artillery units at experience level 3 or 4 get one extra point; artillery and all other
    /// levels, including 5 and above, get the base value. For example Experience 3.7 floors to 3
    /// and an AttackFactorSoft of 4 becomes 5.
    /// </summary>
    public int AFs_Modified {
        get {
            int attackFactorSoftModified = AttackFactorSoft;
            var experience = GetExperienceLevel(Experience);
            if (TypeOfUnit != UnitType.Artillery && experience == 4)
                return attackFactorSoftModified + 1;
            else if (TypeOfUnit != UnitType.Artillery && experience == 3)
                return attackFactorSoftModified += 1;
            else
                return attackFactorSoftModified;
        }
    }
    /// <summary>
    /// Same experience rule as AFs_Modified, applied to AttackFactorHard.
    /// </summary>
    public int AFh_Modified {
        get {
            int attackFactorHardModified = AttackFactorHard;
            var experience = GetExperienceLevel(Experience);
            if (TypeOfUnit != UnitType.Artillery && experience == 4)
                return attackFactorHardModified + 1;
            else if (TypeOfUnit != UnitType.Artillery && experience == 3)
                return attackFactorHardModified += 1;
            else
                return attackFactorHardModified;
        }
    }
    /// <summary>
    /// Only level 4 adds a defence point here; level 3 gets the base value.
    /// </summary>
    public int DF_Modified {
        get {
            int defenceFactorModified = DefenceFactor;
            var experience = GetExperienceLevel(Experience);
            if (TypeOfUnit != UnitType.Artillery && experience == 4)
                return defenceFactorModified + 1;
            else
                return defenceFactorModified;
        }
    }
    /// <summary>
    /// The reverse of the attack factors: only artillery gains the point, at level 3 or 4.
    /// </summary>
    public int FP_Modified {
        get {
            int firepowerModified = Firepower;
            var experience = GetExperienceLevel(Experience);
            if (TypeOfUnit == UnitType.Artillery && experience == 4)
                return firepowerModified + 1;
            else if (TypeOfUnit == UnitType.Artillery && experience == 3)
                return firepowerModified += 1;
            else
                return firepowerModified;
        }
    }

    private int artilleryStrikeAvailable;
    /// <summary>
    /// Whole strike counts are compared directly, so each change queues a sync.
    /// </summary>
    public int ArtilleryStrikeAvailable { get { return artilleryStrikeAvailable; } set { if (artilleryStrikeAvailable != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } artilleryStrikeAvailable = value; } }
    private float artilleryStrikeAvailableInSeconds;
    /// <summary>
    /// Compared in whole minutes rounded up, so a countdown queues about one sync per minute: 125 s
    /// and 121 s both give 3, while 121 s to 119 s goes from 3 to 2 and queues one.
    /// </summary>
    public float ArtilleryStrikeAvailableInSeconds { get { return artilleryStrikeAvailableInSeconds; } set { if (Mathf.CeilToInt(artilleryStrikeAvailableInSeconds / 60f) != Mathf.CeilToInt(value / 60f)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } artilleryStrikeAvailableInSeconds = value; } }
    private int artilleryFireRemaining;
    public int ArtilleryFireRemaining { get { return artilleryFireRemaining; } set { if (artilleryFireRemaining != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } artilleryFireRemaining = value; } }
    private float artilleryFireInSeconds;
    public float ArtilleryFireInSeconds { get { return artilleryFireInSeconds; } set { if (Mathf.CeilToInt(artilleryFireInSeconds / 60f) != Mathf.CeilToInt(value / 60f)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } artilleryFireInSeconds = value; } }
    private string artilleryTargetName;
    /// <summary>
    /// String inequality compares by value. A null target means none, which is what the artillery
    /// status getters test; Create turns an empty name into null.
    /// </summary>
    public string ArtilleryTargetName { get { return artilleryTargetName; } set { if (artilleryTargetName != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } artilleryTargetName = value; } }

    private float morale;
    /// <summary>
    /// MoraleManager changes morale by small fractions every tick; the ceiling comparison lets
    /// those pile up without a message until an integer boundary is crossed, for example 41.0 to
    /// 40.99 goes from 41 to 41 (none), then 40.0 to 39.99 goes from 40 to 40, and the drop below
    /// 40.0 to 39.0 region queues one at each whole step.
    /// </summary>
    public float Morale { get { return morale; } set { if (Mathf.CeilToInt(morale) != Mathf.CeilToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } morale = value; } }

    private float supplyFuel;
    public float SupplyFuel { get { return supplyFuel; } set { if (Mathf.CeilToInt(supplyFuel) != Mathf.CeilToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } supplyFuel = value; } }
    /// <summary>
    /// Foot units never report fuel state. With a symbol maximum of 100, fuel of 25 is low, 25.1 is
    /// not, and exactly 0 gives FuelNo but not FuelLow.
    /// </summary>
    public bool FuelLow { get { return Movement != MovementType.Foot && SupplyFuel > 0f && SupplyFuel <= 0.25f * SupplyManager.GetSupplyFuelMax(Symbol); } }
    public bool FuelNo { get { return Movement != MovementType.Foot && SupplyFuel == 0f; } }

    private float supplyAmmo;
    public float SupplyAmmo { get { return supplyAmmo; } set { if (Mathf.CeilToInt(supplyAmmo) != Mathf.CeilToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } supplyAmmo = value; } }
    /// <summary>
    /// Unlike fuel, ammo warnings apply to every movement type; 0 gives AmmoNo and not AmmoLow.
    /// </summary>
    public bool AmmoLow { get { return SupplyAmmo > 0f && SupplyAmmo <= 0.25f * SupplyManager.GetSupplyAmmoMax(Symbol); } }
    public bool AmmoNo { get { return SupplyAmmo == 0f; } }

    UnitState state;
    public UnitState State { get { return state; } set { if (state != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } state = value; } }

    bool inRout;
    public bool InRout { get { return inRout; } set { if (inRout != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } inRout = value; } }

    bool isDetached;
    public bool IsDetached { get { return isDetached; } set { if (isDetached != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } isDetached = value; } }

    bool disorganized;
    public bool Disorganized { get { return disorganized; } set { if (disorganized != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } disorganized = value; } }

    float enemiesKilled;
    public float EnemiesKilled { get { return enemiesKilled; } set { if (Mathf.CeilToInt(enemiesKilled) != Mathf.CeilToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } enemiesKilled = value; } }

    bool supplyBoost;
    public bool SupplyBoost { get { return supplyBoost; } set { if (supplyBoost != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } supplyBoost = value; } }

    float supplyRTT;
    /// <summary>
    /// These two use rounding instead of ceiling, so 2.4 to 2.6 queues a sync (2 to 3);
    /// Mathf.RoundToInt sends exact halves to the even integer.
    /// </summary>
    public float SupplyRTT { get { return supplyRTT; } set { if (Mathf.RoundToInt(supplyRTT) != Mathf.RoundToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } supplyRTT = value; } }

    float resupplyETA;
    public float ResupplyETA { get { return resupplyETA; } set { if (Mathf.RoundToInt(resupplyETA) != Mathf.RoundToInt(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } resupplyETA = value; } }

    List<Vector3> supplyPath;
    /// <summary>
    /// Queues a sync on every assignment, even when the same list or null is set again.
    /// </summary>
    public List<Vector3> SupplyPath { get { return supplyPath; } set { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); supplyPath = value; } }

    SupplySource supplySourceLast;
    public SupplySource SupplySourceLast { get { return supplySourceLast; } set { if (supplySourceLast != value) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } supplySourceLast = value; } }

    HexMap.HexCoordinates removingMinefield;
    /// <summary>
    /// Hex coordinates are compared through Equals, so assigning an equal value sends nothing.
    /// </summary>
    public HexMap.HexCoordinates RemovingMinefield { get { return removingMinefield; } set { if (!removingMinefield.Equals(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } removingMinefield = value; } }
    HexMap.HexCoordinates removingBridge;
    public HexMap.HexCoordinates RemovingBridge { get { return removingBridge; } set { if (!removingBridge.Equals(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } removingBridge = value; } }
    HexMap.HexCoordinates buildingBridge;
    public HexMap.HexCoordinates BuildingBridge { get { return buildingBridge; } set { if (!buildingBridge.Equals(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } buildingBridge = value; } }

    FireModeType fireMode;
    public FireModeType FireMode { get { return fireMode; } set { if (!fireMode.Equals(value)) { GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Unit, UnitId, null); } fireMode = value; } }

    /// <summary>Derived from supplyPath.</summary>
    public bool HasSupplyPath { get { if (SupplyPath != null && SupplyPath.Count > 0) return true; else return false; } }
    /// <summary>
    /// Rounds up, so any fraction above zero counts as a whole step: 0.1 gives 1 and only exactly 0
    /// or below gives 0.
    /// </summary>
    public int Strength { get { return Mathf.CeilToInt(StrengthFloat); } }

    /// <summary>Returns a formatted string such as 2.5 or 3.</summary>
    public static string GetStrengthDecimalString(float strengthFloat) { return GetStrengthDecimal(strengthFloat).ToString("0.#"); }
    /// <summary>Returns a single-decimal float such as 2.8.</summary>
    public static float GetStrengthDecimal(float strengthFloat) { return Mathf.CeilToInt(strengthFloat * 10) / 10f; }
    /// <summary>This method adds to an existing total.</summary>
    public static void StrengthInNumbers(UnitType unitType, UnitCountry unitCountry, float strength, ref int numberOfType, ref int numberOfSoldiers)
    {

        //Tanks are 1 company of 16-24 Tanks (Medium Tank Company) and total approx 160 crew (step size of 1)
        if (unitType == UnitType.Tank && unitCountry == UnitCountry.Germany)
        {
            // Each result is rounded up before adding, so totals over many units can exceed the
            // rounded total of their summed strength: two units at 0.01 add 1 tank each. A German
            // tank unit at strength 1.5 adds 36 tanks and 300 soldiers. Type and country pairs
            // with no branch below add nothing.
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 24);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 200);
        }
        else if (unitType == UnitType.Tank && unitCountry == UnitCountry.Italy)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 18);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 160);
        }
        else if (unitType == UnitType.Tank && unitCountry == UnitCountry.Britain)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 16);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 140);
        }
        else if (unitType == UnitType.AntiTank && unitCountry == UnitCountry.Germany)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 11);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 220);
        }
        else if (unitType == UnitType.AntiTank && unitCountry == UnitCountry.Italy)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 11);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 220);
        }
        else if (unitType == UnitType.AntiTank && unitCountry == UnitCountry.Britain)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 9);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 220);
        }
        else if (unitType == UnitType.Infantry)
        {
            // Infantry of any country adds only to numberOfType; the soldier total is left as it
            // was passed in.
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 230);
            numberOfSoldiers = numberOfSoldiers;
        }
        else if (unitType == UnitType.Artillery && unitCountry == UnitCountry.Germany)
        {
            // Artillery at strength 0.5 adds 6 guns and 400 soldiers for Germany or Italy, and 12
            // guns and 800 soldiers for Britain.
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 12);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 800);
        }
        else if (unitType == UnitType.Artillery && unitCountry == UnitCountry.Italy)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 12);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 800);
        }
        else if (unitType == UnitType.Artillery && unitCountry == UnitCountry.Britain)
        {
            numberOfType = numberOfType + Mathf.CeilToInt(strength * 24);
            numberOfSoldiers = numberOfSoldiers + Mathf.CeilToInt(strength * 1600);
        }
    }

    /// <summary>
    /// The checks run in a fixed order of precedence: a reached return date makes the unit active,
    /// else a reached withdrawal date makes it inactive, else an unset or reached activation date
    /// makes it active, else it stays inactive. So a unit whose withdrawal has passed but whose
    /// return has not is inactive, and becomes active once the return date passes.
    /// System.DateTime.Parse uses the current culture and throws on a string it can't read.
    /// </summary>
    public bool IsInactive(System.DateTime dateTime)
    {
        // Reinforcements and ungroup
        bool isAvailable = false;
        // Checked first so that a return date overrides any withdrawal date.
        if (ReturnDate != null && ReturnDate != "" && System.DateTime.Parse(ReturnDate) <= dateTime)
        {
            isAvailable = true;
        }
        // Withdrawals and surrenders and ungroup
        else if (WithdrawalDate != null && WithdrawalDate != "" && System.DateTime.Parse(WithdrawalDate) <= dateTime)
        {
            isAvailable = false;
        }
        // Reset back to active
        else if (ActivationDate == null || ActivationDate == "" || System.DateTime.Parse(ActivationDate) <= dateTime)
        {
            isAvailable = true;
        }
        // No change, should still be inactive
        else
        {
            isAvailable = false;
        }
        // The flag tracks availability, so the result is its negation.
        return !isAvailable;
    }

    // Properties

    public UnitType TypeOfUnit { get { return GetUnitType(Symbol); } }
    /// <summary>
    /// Recon counts as infantry; any symbol not listed maps to None, which matches no branch in
    /// StrengthInNumbers and makes every artillery status false.
    /// </summary>
    public static UnitType GetUnitType(UnitSymbol unitSymbol)
    {
        if (unitSymbol == UnitSymbol.Tank)
            return UnitType.Tank;
        else if (unitSymbol == UnitSymbol.InfantryMot || unitSymbol == UnitSymbol.InfantryFoot || unitSymbol == UnitSymbol.Recon)
            return UnitType.Infantry;
        else if (unitSymbol == UnitSymbol.AntiTankMot || unitSymbol == UnitSymbol.AntiTankMech)
            return UnitType.AntiTank;
        else if (unitSymbol == UnitSymbol.Artillery)
            return UnitType.Artillery;
        else
            return UnitType.None;
    }
    public MovementType Movement { get { return GetMovement(Symbol); } }
    /// <summary>
    /// Only InfantryFoot moves on foot; Artillery is motorized, and every other symbol, including
    /// Tank, Recon, AntiTankMech and any unlisted one, falls through to Mech.
    /// </summary>
    public static MovementType GetMovement(UnitSymbol unitSymbol)
    {
        if (unitSymbol == UnitSymbol.InfantryFoot)
            return MovementType.Foot;
        else if (unitSymbol == UnitSymbol.InfantryMot || unitSymbol == UnitSymbol.AntiTankMot || unitSymbol == UnitSymbol.Artillery)
            return MovementType.Mot;
        else
            return MovementType.Mech;
    }
    /// <summary>
    /// Uses the base factors, not the experience-adjusted ones, with 6 as the cutoff: an anti-tank
    /// unit needs a hard attack of 6, a tank needs any of its three factors at 6 or more, and every
    /// other type is never heavy.
    /// </summary>
    public bool IsHeavy { get { if (TypeOfUnit == UnitType.AntiTank && AttackFactorHard >= 6) return true; else if (TypeOfUnit == UnitType.Tank && (AttackFactorSoft >= 6 || AttackFactorHard >= 6 || DefenceFactor >= 6)) return true; else return false; } }
    /// <summary>
    /// Depends only on Experience, so raising experience past a level boundary raises the cap that
    /// morale recovery is clamped to.
    /// </summary>
    public float MoraleMax { get { return GetMoraleMax(Experience); } }

    /// <summary>
    /// Sets the logical hex and the world position together; the caller supplies a position that
    /// matches the hex.
    /// </summary>
    public void SetPosition(HexMap.HexCoordinates hexCoordinates, Vector3 hexPosition)
    {
        Hex = hexCoordinates;
        transform.position = hexPosition;
    }

    // Static methods

    public static Unit Create(
        int unitId,
        string unitName,
        string unitNameShort,
        string parentName,
        string regimentName,
        string companyParent,
        bool isAxis,
        UnitCountry country,
        UnitSymbol symbol,
        ModelType model,
        bool isHard,
        float strength,
        float startingStrength,
        int attackFactorSoft,
        int attackFactorHard,
        int defenceFactor,
        int movementFactor,
        int firepower,
        int range,
        int artilleryStrikeAvailable,
        float artilleryStrikeAvailableInSeconds,
        int artilleryFireRemaining,
        float artilleryFireInSeconds,
        string artilleryTargetName,
        float morale,
        float surrenderCounter,
        float supplyFuel,
        float supplyAmmo,
        float experience,
        UnitState state,
        bool inRout,
        bool isDetached,
        bool disorganized,
        float disorganizedFinish,
        string activationDate,
        string withdrawalDate,
        string returnDate,
        float dailyLosses,
        float casualtiesDead,
        float casualties1,
        float casualties2,
        float casualties3,
        float casualties4,
        float casualties5,
        float casualties6,
        float casualties7,
        float enemiesKilled,
        bool supplyBoost,
        float supplyRTT,
        float lastResupply,
        float nextResupply,
        float resupplyETA,
        int removingMinefieldCol,
        int removingMinefieldRow,
        int removingBridgeCol,
        int removingBridgeRow,
        int buildingBridgeCol,
        int buildingBridgeRow,
        FireModeType fireMode,
        int col,
        int row,
        List<HexMap.HexCoordinates> tempMovePathHex,
        List<HexMap.HexCoordinates> tempPlannedPathHex,
        float tempMoveProgress
    )
    {
        // The template is cloned under the dynamic folder and the Unit component is read from the
        // clone, so the template must carry one.
        var unit = Instantiate(GameGlobal.UnitTemplate, GameGlobal.DynamicFolder).GetComponent<Unit>();
        unit.UnitId = unitId;
        unit.UnitName = unitName;
        unit.UnitNameShort = unitNameShort;
        unit.ParentName = parentName;
        unit.RegimentName = regimentName;
        unit.CompanyParent = companyParent;
        unit.IsAxis = isAxis;
        unit.Country = country;
        unit.Symbol = symbol;
        unit.Model = model;
        unit.IsHard = isHard;
        unit.StrengthFloat = strength;
        unit.StartingStrengthFloat = startingStrength;
        unit.AttackFactorSoft = attackFactorSoft;
        unit.AttackFactorHard = attackFactorHard;
        unit.DefenceFactor = defenceFactor;
        unit.MovementFactor = movementFactor;
        unit.Firepower = firepower;
        unit.Range = range;
        unit.ArtilleryStrikeAvailable = artilleryStrikeAvailable;
        unit.ArtilleryStrikeAvailableInSeconds = artilleryStrikeAvailableInSeconds;
        unit.ArtilleryFireRemaining = artilleryFireRemaining;
        unit.ArtilleryFireInSeconds = artilleryFireInSeconds;
        // Assigned first and then corrected, so an empty name may queue two syncs; the result is
        // null, which the artillery status getters read as no target.
        unit.ArtilleryTargetName = artilleryTargetName;
        if (unit.ArtilleryTargetName == "")
            unit.ArtilleryTargetName = null;
        unit.Morale = morale;
        unit.SurrenderCounter = surrenderCounter;
        unit.SupplyFuel = supplyFuel;
        unit.SupplyAmmo = supplyAmmo;
        unit.Experience = experience;
        unit.State = state;
        unit.InRout = inRout;
        unit.IsDetached = isDetached;
        unit.Disorganized = disorganized;
        unit.DisorganizedFinish = disorganizedFinish;
        unit.ActivationDate = activationDate;
        unit.WithdrawalDate = withdrawalDate;
        unit.ReturnDate = returnDate;
        unit.DailyLosses = dailyLosses;
        unit.CasualtiesDead = casualtiesDead;
        unit.Casualties1 = casualties1;
        unit.Casualties2 = casualties2;
        unit.Casualties3 = casualties3;
        unit.Casualties4 = casualties4;
        unit.Casualties5 = casualties5;
        unit.Casualties6 = casualties6;
        unit.Casualties7 = casualties7;
        unit.EnemiesKilled = enemiesKilled;
        unit.SupplyBoost = supplyBoost;
        unit.SupplyRTT = supplyRTT;
        unit.LastResupply = lastResupply;
        unit.NextResupply = nextResupply;
        unit.ResupplyETA = resupplyETA;
        unit.SupplyPath = null; // So the supply path can be regenerated
        // Stored as offset column and row, converted here to hex coordinates.
        unit.RemovingMinefield = HexMap.HexCoordinates.FromOffsetCoordinates(removingMinefieldCol, removingMinefieldRow);
        unit.RemovingBridge = HexMap.HexCoordinates.FromOffsetCoordinates(removingBridgeCol, removingBridgeRow);
        unit.BuildingBridge = HexMap.HexCoordinates.FromOffsetCoordinates(buildingBridgeCol, buildingBridgeRow);
        unit.FireMode = fireMode;
        unit.Hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        unit.transform.position = Util.Position(unit.Hex); // Visual setting, required for GetComponent<UnitModel>() calls
        // Gives each loaded unit a fresh random delay instead of restoring a saved one.
        unit.InitializeCheckTimers();
        // A null list leaves the field unset rather than empty.
        if (tempMovePathHex != null)
            unit.TempMovePathHex = tempMovePathHex.ToList();
        if (tempPlannedPathHex != null)
            unit.TempPlannedPathHex = tempPlannedPathHex.ToList();
        unit.TempMoveProgress = tempMoveProgress;

        return unit;
    }
    
    // The engine adds components through their parameterless constructor.
    public Unit()
    {
    }

    /// <summary>
    /// Copies identity, factors, artillery and morale values, supply levels, state flags, dates and
    /// the hex through the same properties, so syncs can be queued; casualty figures, supply route
    /// details, work-site hexes, fire mode and temporary paths keep their defaults.
    /// </summary>
    public Unit(Unit original)
    {
        UnitId = original.UnitId;
        UnitName = original.UnitName;
        UnitNameShort = original.UnitNameShort;
        ParentName = original.ParentName;
        RegimentName = original.RegimentName;
        CompanyParent = original.CompanyParent;
        IsAxis = original.IsAxis;
        Country = original.Country;
        Symbol = original.Symbol;
        Model = original.Model;
        IsHard = original.IsHard;
        StrengthFloat = original.StrengthFloat;
        StartingStrengthFloat = original.StartingStrengthFloat;
        AttackFactorSoft = original.AttackFactorSoft;
        AttackFactorHard = original.AttackFactorHard;
        DefenceFactor = original.DefenceFactor;
        MovementFactor = original.MovementFactor;
        Firepower = original.Firepower;
        Range = original.Range;
        ArtilleryStrikeAvailable = original.ArtilleryStrikeAvailable;
        ArtilleryStrikeAvailableInSeconds = original.ArtilleryStrikeAvailableInSeconds;
        ArtilleryFireRemaining = original.ArtilleryFireRemaining;
        ArtilleryFireInSeconds = original.ArtilleryFireInSeconds;
        ArtilleryTargetName = original.ArtilleryTargetName;
        Morale = original.Morale;
        SurrenderCounter = original.SurrenderCounter;
        SupplyFuel = original.SupplyFuel;
        SupplyAmmo = original.SupplyAmmo;
        Experience = original.Experience;
        State = original.State;
        InRout = original.InRout;
        IsDetached = original.IsDetached;
        Disorganized = original.Disorganized;
        DisorganizedFinish = original.DisorganizedFinish;
        ActivationDate = original.ActivationDate;
        WithdrawalDate = original.WithdrawalDate;
        ReturnDate = original.ReturnDate;
        Hex = original.Hex;
    }

    public void InitializeCheckTimers()
    {
        // Random.Range with integers excludes the upper bound, so the delay is 15 to 29 whole
        // minutes, that is 900 to 1740 seconds after the current game time.
        AIArtyStrikeCheck = GameGlobal.GameTimeElapsed + UnityEngine.Random.Range(15, 30) * 60f;
    }

    /// <summary>
    /// Removes the unit from every scenario list before destroying its models and GameObject, so
    /// list lookups stop finding it at once; Unity's Destroy takes effect after the current update.
    /// </summary>
    public static void DestroyUnit(Unit unit)
    {
        ScenarioData.Units.Remove(unit);
        ScenarioData.UnitsActive.Remove(unit);
        ScenarioData.UnitsInactive.Remove(unit);
        ScenarioData.UnitsDestroyed.Remove(unit);
        ScenarioData.UnitsSurrendered.Remove(unit);
        UnitModel.DestroyAllModels(unit);
        Destroy(unit.gameObject);
    }

    /// <summary>
    /// Level 4 gives 150, 3 gives 125, 2 gives 100, and anything else, including levels above 4 and
    /// below 2, gives 75. Experience 2.9 floors to 2 and gives 100.
    /// </summary>
    public static float GetMoraleMax(float experience)
    {
        int experienceInt = GetExperienceLevel(experience);
        if (experienceInt == 4) return 150;
        else if (experienceInt == 3) return 125;
        else if (experienceInt == 2) return 100;
        else return 75;
    }
    public static int GetExperienceLevel(float experience)
    {
        // Floors rather than rounds, so 3.99 is still level 3 and -0.5 becomes -1.
        return Mathf.FloorToInt(experience);
    }
    public static string GetExperienceName(float experience)
    {
        // Uses the same level cut points as GetMoraleMax, so the label and morale cap always
        // agree.
        int experienceInt = GetExperienceLevel(experience);
        if (experienceInt == 4) return "Elite";
        else if (experienceInt == 3) return "Veteran";
        else if (experienceInt == 2) return "Trained";
        else return "Green";
    }
    public void ToggleFireMode()
    {
        // Steps through the enum in order and wraps to Default after HoldFire. The wrap check runs
        // after the assignment, so a sync may be queued for both changes.
        var fireModeValue = FireMode;
        fireModeValue++;
        FireMode = fireModeValue;
        if (FireMode > FireModeType.HoldFire)
            FireMode = FireModeType.Default;
        // Refreshes the command panel so its tooltips and hotkeys show the new mode.
        GameGlobal.GameManager._panelCommand.UpdateTooltipsHotkeys();
    }
}

/// <summary>Keeps a count of Axis and Allied units.</summary>
public class UnitList : List<Unit>
{
    /// <summary>Used for totals display.</summary>
    public int CountAX = 0;
    /// <summary>Used for totals display.</summary>
    public int CountAL = 0;

    /// <summary>
    /// A linear scan returning the first unit whose UnitName matches exactly, or null when none
    /// does.
    /// </summary>
    public new Unit Find(string unitName)
    {
        foreach (Unit unit in this)
        {
            if (unit.UnitName == unitName)
                return unit;
        }
        return null;
    }
    /// <summary>
    /// A linear scan returning the first unit with this UnitId, or null when none matches.
    /// </summary>
    public Unit FindById(int id)
    {
        foreach (Unit unit in this)
        {
            if (unit.UnitId == id)
                return unit;
        }
        return null;
    }
    /// <summary>
    /// Resets both counts together with the list so they start from zero again.
    /// </summary>
    public new void Clear()
    {
        CountAX = 0;
        CountAL = 0;
        base.Clear();
    }
    /// <summary>
    /// These methods hide rather than override the List ones, so calls made through a List of units
    /// or a collection interface, and methods such as AddRange, Insert or RemoveAt, skip the
    /// counts. Duplicates are allowed and each one is counted.
    /// </summary>
    public new void Add(Unit unit)
    {
        if (unit.IsAxis)
            CountAX++;
        else
            CountAL++;
        base.Add(unit);
    }
    public new void Remove(Unit unit)
    {
        // Skipping absent units keeps the counts from dropping below the real number; for a
        // duplicated unit only the first copy is removed and the count falls by one.
        if (!Contains(unit))
            return;
        if (unit.IsAxis)
            CountAX--;
        else
            CountAL--;
        base.Remove(unit);
    }
}
