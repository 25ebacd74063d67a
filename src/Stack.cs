/*
 * Represents one map stack of at most two units as a Unity component: it derives shared attributes
 * from its units, keeps movement, targeting and combat state, and draws the stack in three UI
 * variants (counter, model and strategic view) plus combat bars and minimap icons. Most state
 * setters report changes through GameGlobal.AddMultiplayerCycle keyed by StackId, and the order
 * methods (OrderMove, OrderHalt, SplitStack, JoinStacks) on a multiplayer client that is not the
 * host only forward the request through NetworkMessage and leave local state alone. Stacks come
 * from GameGlobal.StackPool in CreateStack and go back to it in DeleteStack, so a reused object
 * keeps its cached UI references and has its game state reset; InitializeUI runs only for freshly
 * instantiated stacks and must precede any UI method. Each frame Update runs model fire checks,
 * and LateUpdate refreshes visibility, then on-screen positions, then the throttled static UI and
 * finally the minimap icons.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Util;

public class Stack : MonoBehaviour {

    #region Fields

    /// <summary>
    /// Key sent with every multiplayer report this stack makes. CreateStack assigns it on both the
    /// new and the pooled path, and SplitStack draws a fresh value from ScenarioData.NextStackId.
    /// </summary>
    public int StackId;
    /// <summary>
    /// IsAxis through FireMode are recomputed from Units by UpdateData on every AddUnit, RemoveUnit
    /// and split, so values written here directly are overwritten the next time membership changes.
    /// </summary>
    public bool IsAxis;
    public UnitCountry Country;

    /// <summary>
    /// Lowest MovementFactor among the units, starting from 100 each time UpdateData runs; an empty
    /// stack keeps 100.
    /// </summary>
    public float MovementFactor;

    /// <summary>
    /// Combined symbol built pairwise by GetUnitSymbol, e.g. a tank unit plus an anti-tank unit
    /// becomes TankAntiTank.
    /// </summary>
    public UnitSymbol Symbol;
    /// <summary>
    /// Short unit names joined with '+', e.g. two units named A and B give "A+B"; empty when the
    /// stack has no units.
    /// </summary>
    public string UnitName;

    /// <summary>
    /// Taken from the first unit by UpdateData and then copied onto every unit, so after that call
    /// both units of a stack share the same detached flag and fire mode.
    /// </summary>
    public bool IsDetached;
    public FireModeType FireMode;

    /// <summary>
    /// Last value applied to the model sprite renderers by UpdateVisibility; the loop over all
    /// renderers runs only when the wanted value differs from this or a forced update is requested.
    /// Pool reuse resets it to true.
    /// </summary>
    private bool _visibilitySpritesEnabled = true;
    /// <summary>
    /// Same caching for model movement animations: MovementStart or MovementStop is called only
    /// when the wanted state differs from this flag.
    /// </summary>
    private bool _visibilityAnimationsStarted = false;
    /// <summary>
    /// Twelve bar objects, CombatBar0 to CombatBar11, added in index order by InitializeUI so that
    /// a morale box count from GetMoraleBoxCount (0 to 11) directly indexes the bar to show.
    /// </summary>
    private List<GameObject> _CombatBarList = new List<GameObject>();


    /// <summary>
    /// One minimap icon per side; UpdateMinimapIcons activates the one matching IsAxis, and only
    /// while the stack is visible.
    /// </summary>
    private GameObject _UI_MinimapAX;
    private GameObject _UI_MinimapAL;

    /// <summary>
    /// Time.fixedTime before which UpdateStaticUI does nothing. Setting it to 0, as SplitStack,
    /// JoinStacks and RedrawUI do, makes the next LateUpdate redraw the counter, model and
    /// strategic UI.
    /// </summary>
    public float UI_NextRedrawTime;

    /// <summary>
    /// Offsets read through CounterDelta and ModelDelta by GetCounterUIPosition and
    /// GetModelUIPosition; each unit of delta moves that UI one unit left and one unit up.
    /// </summary>
    private int _counterDelta;
    private int _modelDelta;

    /// <summary>
    /// Canvas holding all three UI variants; its sortingOrder is managed by the UpdateSortingOrder
    /// overloads and its pixelPerfect flag by UpdatePixelPerfect.
    /// </summary>
    private Transform _UI_StackCanvasTransform;
    private GameObject _UI_StackCanvasGameObject;
    private Canvas _UI_StackCanvasCanvas;

    /// <summary>
    /// Parent of the combat bars; UpdateVisibility shows or hides the whole group while
    /// UpdateCombatBar picks which single bar inside it is active.
    /// </summary>
    private GameObject _UI_CombatBars;
    private SpriteRenderer[] _spriteRenderers_CombatBar;

    /// <summary>
    /// Mirrors of each UI object's activeSelf, seeded in InitializeUI, so UpdateVisibility calls
    /// SetActive only on a real change instead of every frame.
    /// </summary>
    private bool _visibleCombatBars;
    private bool _visibleStackCanvas;
    private bool _visibleCounterUI;
    private bool _visibleModelUI;
    private bool _visibleStratUI;
    private bool _visibleStratRout;

    /// <summary>
    /// References into the counter-view UI, filled once by InitializeUI through Transform.Find by
    /// child name; renaming a child in the stack template leaves its lookup null and the chained
    /// call throws.
    /// </summary>
    private Transform _UI_Counter;
    private GameObject _UI_CounterUI;
    private RectTransform _UI_CounterUIRect;
    private Transform _UI_CounterLerpTransform;
    private GameObject _UI_CounterSelect;
    private GameObject _UI_Counter_UnitData;
    private GameObject _UI_Counter_SupplyData;
    private Image _UI_Counter_GroupHeader;
    private TextMeshProUGUI _UI_Counter_UnitName;
    private Transform _UI_Counter_SupplyBar;
    private RectTransform _UI_Counter_SupplyFuelFront;
    private RectTransform _UI_Counter_SupplyFuelBack;
    private RectTransform _UI_Counter_SupplyAmmoFront;
    private RectTransform _UI_Counter_SupplyAmmoBack;
    private TextMeshProUGUI _UI_Counter_SupplyResupplyTime;
    private Image _UI_Counter_GroupHeader2;
    private GameObject _UI_Counter_MoraleBar;
    private GameObject _UI_Counter_MoraleBarBack;
    private Image _UI_Counter_MoraleBarBackImage;
    private RectTransform _UI_Counter_MoraleBarBackRectTransform;
    private GameObject _UI_Counter_MoraleBarFront;
    private Image _UI_Counter_MoraleBarFrontImage;
    private RectTransform _UI_Counter_MoraleBarFrontRectTransform;
    private GameObject _UI_Counter_EnemyRoutedBar;
    private TextMeshProUGUI _UI_Counter_Strength;
    private TextMeshProUGUI _UI_Counter_StrengthOutline;
    private GameObject _UI_Counter_ArtilleryGO;
    private GameObject _UI_Counter_ArtilleryOutlineWhiteGO;
    private GameObject _UI_Counter_ArtilleryOutlineBlackGO;
    private TextMeshProUGUI _UI_Counter_Artillery;
    private TextMeshProUGUI _UI_Counter_ArtilleryOutlineWhite;
    private TextMeshProUGUI _UI_Counter_ArtilleryOutlineBlack;
    private TextMeshProUGUI _UI_Counter_Factors;

    private GameObject _UI_Counter_BritA;
    private GameObject _UI_Counter_BritAT;
    private GameObject _UI_Counter_BritHvyAT;
    private GameObject _UI_Counter_BritI;
    private GameObject _UI_Counter_BritRecon;
    private GameObject _UI_Counter_BritT;
    private GameObject _UI_Counter_BritMatilda;
    private GameObject _UI_Counter_BritSherman;

    private GameObject _UI_Counter_GerA;
    private GameObject _UI_Counter_GerAT;
    private GameObject _UI_Counter_GerHvyAT;
    private GameObject _UI_Counter_GerI;
    private GameObject _UI_Counter_GerMechAT;
    private GameObject _UI_Counter_GerRecon;
    private GameObject _UI_Counter_GerT;
    private GameObject _UI_Counter_GerHvyT;

    private GameObject _UI_Counter_ItaA;
    private GameObject _UI_Counter_ItaAT;
    private GameObject _UI_Counter_ItaI;
    private GameObject _UI_Counter_ItaRecon;
    private GameObject _UI_Counter_ItaT;

    private GameObject _UI_Counter_BackImage2;
    private GameObject _UI_Counter_BritBack2;
    private GameObject _UI_Counter_GerBack2;
    private GameObject _UI_Counter_ItaBack2;

    private GameObject _UI_Counter_HQ;
    private GameObject _UI_Counter_HQFar;
    private GameObject _UI_Counter_LockIcon;
    private GameObject _UI_Counter_LinkIcon;
    private GameObject _UI_Counter_DisorganizedIcon;
    private GameObject _UI_Counter_FuelLow;
    private GameObject _UI_Counter_FuelNo;
    private GameObject _UI_Counter_AmmoLow;
    private GameObject _UI_Counter_AmmoNo;
    private GameObject _UI_Counter_Truck;
    private GameObject _UI_Counter_FireModeAlways;
    private GameObject _UI_Counter_FireModeActive;
    private GameObject _UI_Counter_FireModeHold;
    private RectTransform _UI_Counter_LockIconTransform;
    private RectTransform _UI_Counter_LinkIconTransform;
    private RectTransform _UI_Counter_DisorganizedIconTransform;
    private RectTransform _UI_Counter_FuelIconTransform;
    private RectTransform _UI_Counter_AmmoIconTransform;
    private RectTransform _UI_Counter_TruckIconTransform;
    private RectTransform _UI_Counter_FireModeIconTransform;


    /// <summary>
    /// Matching references for the model-view UI. Its symbol set differs from the counter's: one
    /// BritHvyT image instead of the BritMatilda and BritSherman images, and the strength,
    /// artillery and icon objects sit under UnitData.
    /// </summary>
    private Transform _UI_Model;
    private GameObject _UI_ModelUI;
    private RectTransform _UI_ModelUIRect;
    private Transform _UI_ModelLerpTransform;
    private GameObject _UI_ModelSelect;
    private GameObject _UI_Model_UnitData;
    private GameObject _UI_Model_SupplyData;
    private Image _UI_Model_GroupHeader;
    private Transform _UI_Model_SupplyBar;
    private RectTransform _UI_Model_SupplyFuelFront;
    private RectTransform _UI_Model_SupplyFuelBack;
    private RectTransform _UI_Model_SupplyAmmoFront;
    private RectTransform _UI_Model_SupplyAmmoBack;
    private TextMeshProUGUI _UI_Model_SupplyResupplyTime;
    private Image _UI_Model_GroupHeader2;
    private GameObject _UI_Model_MoraleBar;
    private GameObject _UI_Model_MoraleBarBack;
    private Image _UI_Model_MoraleBarBackImage;
    private RectTransform _UI_Model_MoraleBarBackRectTransform;
    private GameObject _UI_Model_MoraleBarFront;
    private Image _UI_Model_MoraleBarFrontImage;
    private RectTransform _UI_Model_MoraleBarFrontRectTransform;
    private GameObject _UI_Model_EnemyRoutedBar;
    private TextMeshProUGUI _UI_Model_Strength;
    private TextMeshProUGUI _UI_Model_StrengthOutline;
    private GameObject _UI_Model_ArtilleryGO;
    private GameObject _UI_Model_ArtilleryOutlineWhiteGO;
    private GameObject _UI_Model_ArtilleryOutlineBlackGO;
    private TextMeshProUGUI _UI_Model_Artillery;
    private TextMeshProUGUI _UI_Model_ArtilleryOutlineWhite;
    private TextMeshProUGUI _UI_Model_ArtilleryOutlineBlack;
    private TextMeshProUGUI _UI_Model_Factors;

    private GameObject _UI_Model_BritA;
    private GameObject _UI_Model_BritAT;
    private GameObject _UI_Model_BritHvyAT;
    private GameObject _UI_Model_BritI;
    private GameObject _UI_Model_BritRecon;
    private GameObject _UI_Model_BritT;
    private GameObject _UI_Model_BritHvyT;

    private GameObject _UI_Model_GerA;
    private GameObject _UI_Model_GerAT;
    private GameObject _UI_Model_GerHvyAT;
    private GameObject _UI_Model_GerI;
    private GameObject _UI_Model_GerMechAT;
    private GameObject _UI_Model_GerRecon;
    private GameObject _UI_Model_GerT;
    private GameObject _UI_Model_GerHvyT;

    private GameObject _UI_Model_ItaA;
    private GameObject _UI_Model_ItaAT;
    private GameObject _UI_Model_ItaI;
    private GameObject _UI_Model_ItaRecon;
    private GameObject _UI_Model_ItaT;

    private GameObject _UI_Model_BackImage2;
    private GameObject _UI_Model_BritBack2;
    private GameObject _UI_Model_GerBack2;
    private GameObject _UI_Model_ItaBack2;

    private GameObject _UI_Model_HQ;
    private GameObject _UI_Model_HQFar;
    private GameObject _UI_Model_LockIcon;
    private GameObject _UI_Model_LinkIcon;
    private GameObject _UI_Model_DisorganizedIcon;
    private GameObject _UI_Model_FuelLow;
    private GameObject _UI_Model_FuelNo;
    private GameObject _UI_Model_AmmoLow;
    private GameObject _UI_Model_AmmoNo;
    private GameObject _UI_Model_Truck;
    private GameObject _UI_Model_FireModeAlways;
    private GameObject _UI_Model_FireModeActive;
    private GameObject _UI_Model_FireModeHold;
    private RectTransform _UI_Model_LockIconTransform;
    private RectTransform _UI_Model_LinkIconTransform;
    private RectTransform _UI_Model_DisorganizedIconTransform;
    private RectTransform _UI_Model_FuelIconTransform;
    private RectTransform _UI_Model_AmmoIconTransform;
    private RectTransform _UI_Model_TruckIconTransform;
    private RectTransform _UI_Model_FireModeIconTransform;

    /// <summary>
    /// Strategic-view UI: a symbol image, a selection frame and a rout marker; UpdateStaticUI
    /// changes only the symbol sprite.
    /// </summary>
    private GameObject _UI_StratUI;
    private RectTransform _UI_StratUIRect;
    private Transform _UI_StratLerpTransform;
    private GameObject _UI_StratSelect;
    private GameObject _UI_StratRout;
    private Image _UI_StratSprite;

    /// <summary>
    /// Morale bar fill colours: the morale bar methods use Color_Crvena for the back of a routed
    /// unit's bar and Color_Zelena for the front of a bar whose unit is not routed.
    /// </summary>
    private static Color Color_Zelena = new Color(0f, 200f, 0f);
    private static Color Color_Crvena = new Color(200f, 0f, 0f);

    /// <summary>
    /// Member units; AddUnit caps the list at two, and index 0 is the representative unit for
    /// InRout and for the IsDetached and FireMode values in UpdateData.
    /// </summary>
    public UnitList Units = new UnitList();
    public int UnitCount {
        get { return this.Units.Count; }
    }

    private float _movementFactorCurrent;
    /// <summary>
    /// Reports a change only when the rounded-up value changes, so small changes within one whole
    /// step are not reported: 3.2 to 3.8 both round to 4 and send nothing, while 3.8 to 4.1 goes
    /// from 4 to 5 and sends a Data_StackFrequent report.
    /// </summary>
    public float MovementFactorCurrent {
        get { return _movementFactorCurrent; }
        set {
            if (Mathf.CeilToInt(_movementFactorCurrent) != Mathf.CeilToInt(value))
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _movementFactorCurrent = value;
        }
    }

    public bool IsAttached {
        get { return !this.IsDetached; }
    }

    public int CounterDelta {
        get { return _counterDelta; }
        set { _counterDelta = value; }
    }

    public int ModelDelta {
        get { return _modelDelta; }
        set { _modelDelta = value; }
    }

    private Group _grp;
    /// <summary>
    /// Reports only when the group reference actually changes; the new value is stored either way.
    /// </summary>
    public Group Grp {
        get { return _grp; }
        set {
            if (_grp != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _grp = value;
        }
    }
    /// <summary>
    /// Area reference copied onto a stack split off this one by SplitStack_Detail and cleared on
    /// pool reuse.
    /// </summary>
    public AIArea CurrentArea;
    /// <summary>
    /// Strength rating written by UpdateBC; CreateStack resets it to 0 on reuse.
    /// </summary>
    public int BC;

    /// <summary>
    /// Current selection state; ShowSelect compares against it to skip redundant work unless told
    /// to ignore it.
    /// </summary>
    public bool IsSelected = false;
    /// <summary>
    /// When true, the next UpdateDynamicUI places each UI variant directly at its target instead of
    /// easing toward it, then clears this and zeroes the three velocities; CreateStack sets it so a
    /// new or reused stack does not slide in from a stale position.
    /// </summary>
    public bool JumpPosition = true;

    private HexCoordinates _hexCoord;
    /// <summary>
    /// Plain storage: assigning HexCoord does not move the stack in GameGlobal's data grids;
    /// SetPosition removes it from the old hex and adds it to the new one before assigning.
    /// </summary>
    public HexCoordinates HexCoord {
        get { return _hexCoord; }
        set { _hexCoord = value; }
    }

    /// <summary>
    /// Velocity state passed by ref to Util.SmoothDampSnapped for each UI variant; all three being
    /// zero is also one of the conditions for UpdatePixelPerfect to enable pixel-perfect rendering.
    /// </summary>
    public Vector3 CounterPositionVelocity = Vector3.zero;
    public Vector3 ModelPositionVelocity = Vector3.zero;
    public Vector3 StratPositionVelocity = Vector3.zero;

    private List<Vector3> _movePath = new List<Vector3>();
    /// <summary>
    /// The setter reports on every assignment, even of the same list, but calls such as
    /// MovePath.Clear() go through the getter and report nothing, which is why OrderHalt reports
    /// explicitly before clearing the path lists. The same holds for MovePathHex, PlannedPath and
    /// PlannedPathHex below.
    /// </summary>
    public List<Vector3> MovePath {
        get { return _movePath; }
        set {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _movePath = value;
        }
    }

    private List<HexCoordinates> _movePathHex = new List<HexCoordinates>();
    public List<HexCoordinates> MovePathHex {
        get { return _movePathHex; }
        set {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _movePathHex = value;
        }
    }

    private List<Vector3> _plannedPath = new List<Vector3>();
    /// <summary>
    /// Path kept for later use: OrderHalt with moveToPlanned stores the path it interrupted here,
    /// and OrderMovePath clears it whenever a new path is applied.
    /// </summary>
    public List<Vector3> PlannedPath {
        get { return _plannedPath; }
        set {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _plannedPath = value;
        }
    }

    private List<HexCoordinates> _plannedPathHex = new List<HexCoordinates>();
    public List<HexCoordinates> PlannedPathHex {
        get { return _plannedPathHex; }
        set {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _plannedPathHex = value;
        }
    }

    private float _moveProgress;
    /// <summary>
    /// Reports only when progress crosses an eighth: the value is scaled by 8 and rounded up, so
    /// 0.30 to 0.37 (3 and 3) sends nothing while 0.37 to 0.38 (3 to 4) sends a report.
    /// </summary>
    public float MoveProgress {
        get { return _moveProgress; }
        set {
            if (Mathf.CeilToInt(_moveProgress * 8) != Mathf.CeilToInt(value * 8))
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _moveProgress = value;
        }
    }

    /// <summary>
    /// Set from ScenarioData.GameTime whenever a path is accepted by OrderMovePath or the stack is
    /// halted by OrderHalt.
    /// </summary>
    public DateTime OrderTimeStamp;

    private Stack _target;
    /// <summary>
    /// Reports and stores only on an actual change. Assigning null additionally drops the
    /// designated target and its loss records, but only when a designated target exists; the
    /// DesignatedTarget assignment then reports on its own.
    /// </summary>
    public Stack Target {
        get { return _target; }
        set {
            if (_target != value) {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
                _target = value;
            }
            if (_target == null && DesignatedTarget != null) {
                TargetLosses.Clear();
                DesignatedTarget = null;
            }
        }
    }

    private Stack _designatedTarget;
    public Stack DesignatedTarget {
        get { return _designatedTarget; }
        set {
            if (_designatedTarget != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _designatedTarget = value;
        }
    }

    private List<CombatData> _targetLosses = new List<CombatData>();
    /// <summary>
    /// Reports unless both the old and the new list are empty; the new value must not be null
    /// because its Count is read. Clear() through the getter reports nothing.
    /// </summary>
    public List<CombatData> TargetLosses {
        get { return _targetLosses; }
        set {
            if (_targetLosses.Count > 0 || value.Count > 0)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _targetLosses = value;
        }
    }

    public List<Stack> InCombatList = new List<Stack>();

    private bool _inCombat;
    /// <summary>
    /// Reports only on a change of value.
    /// </summary>
    public bool InCombat {
        get { return _inCombat; }
        set {
            if (_inCombat != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _inCombat = value;
        }
    }

    public float OwnMoraleLosses = 0f;

    public bool IsSurrounded = false;
    public bool IsGeneralRout = false;

    /// <summary>
    /// Judged by the first unit only; an empty stack is never in rout.
    /// </summary>
    public bool InRout {
        get {
            return (Units.Count > 0) && (Units[0].InRout);
        }
    }

    /// <summary>
    /// Sums a weighted strength of every unit not in rout: tanks count triple if heavy and double
    /// otherwise, light anti-tank and artillery count half, heavy anti-tank and other types count
    /// once, and any unit at morale 25 or less is halved again. The sum is divided by 4 and rounded
    /// up. Example: a heavy tank of strength 8 (24) plus infantry of strength 6 at morale 20 (3)
    /// gives 27, and ceil(27 / 4) = 7. An empty or fully routed stack gets 0.
    /// </summary>
    public void UpdateBC() {
        float bc = 0f;
        float unitBC = 0f;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            if (unit.InRout)
                continue;

            unitBC = unit.Strength;
            if (unit.TypeOfUnit == UnitType.Tank)
                unitBC *= unit.IsHeavy ? 3f : 2f;
            else if ((unit.TypeOfUnit == UnitType.AntiTank && !unit.IsHeavy) || unit.TypeOfUnit == UnitType.Artillery)
                unitBC *= 0.5f;

            if (unit.Morale <= 25f)
                unitBC *= 0.5f;
            bc += unitBC;
        }
        this.BC = Mathf.CeilToInt(bc / 4f);
    }

    /// <summary>
    /// True as soon as any unit has fuel left. Units whose symbol has a maximum fuel of 0 are
    /// counted in s, and the stack also counts as fuelled when every unit is of that kind, which
    /// includes an empty stack (0 of 0). A stack with one such unit and one dry unit returns false.
    /// </summary>
    public bool HasFuel {
        get {
            int s = 0;
            for (int u = 0; u < this.Units.Count; u++) {
                Unit unit = this.Units[u];
                if (unit.SupplyFuel > 0)
                    return true;
                else if (SupplyManager.GetSupplyFuelMax(unit.Symbol) == 0)
                    s++;
            }
            if (s == this.UnitCount)
                return true;
            return false;
        }
    }

    /// <summary>
    /// True if any unit has ammunition; unlike HasFuel there is no exception for unit kinds, and an
    /// empty stack returns false.
    /// </summary>
    public bool HasAmmo {
        get {
            for (int u = 0; u < this.Units.Count; u++)
                if (this.Units[u].SupplyAmmo > 0)
                    return true;
            return false;
        }
    }

    private bool _visibleToEnemy = false;
    /// <summary>
    /// Reports only on a change; GetVisibility hides a stack of the other side whose value is false
    /// during Battle and BattlePrep.
    /// </summary>
    public bool VisibleToEnemy {
        get { return _visibleToEnemy; }
        set {
            if (_visibleToEnemy != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _visibleToEnemy = value;
        }
    }
    /// <summary>
    /// A stack counts as moving while MovePath holds any point, even a single one; animations and
    /// the move sound in UpdateVisibility require more than one point.
    /// </summary>
    public bool IsMoving {
        get {
            if (this.MovePath.Count > 0)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Decided per side by ScenarioData.IsAI, so every stack of the same side gives the same
    /// answer.
    /// </summary>
    public bool IsAI {
        get {
            if (ScenarioData.IsAI(this.IsAxis))
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Copied from the source stack when CreateStack is given an originalStack, so a split keeps
    /// the parent's values.
    /// </summary>
    public int Luck = 0;
    public float NextLuckRecalc = 0;

    /// <summary>
    /// Reset to MovementCheck.OK on pool reuse.
    /// </summary>
    public MovementCheck MovementCheckLast;

    /// <summary>
    /// Free-form flag strings matched by prefix; timed flags are stored as the flag name, a space
    /// and an expiry in whole seconds of GameGlobal.GameTimeElapsed.
    /// </summary>
    public List<string> AIFlags = new List<string>();

    /// <summary>
    /// Foot wins over Mech, and Mech over everything else, so a Foot unit paired with a Mech unit
    /// gives Foot; a stack with neither, including an empty one, reports Mot.
    /// </summary>
    public MovementType Movement {
        get {
            bool foot = false;
            bool mech = false;

            for (int u = 0; u < this.Units.Count; u++) {
                Unit unit = this.Units[u];
                if (unit.Movement == MovementType.Foot) {
                    foot = true;
                } else if (unit.Movement == MovementType.Mech) {
                    mech = true;
                }
            }

            if (foot)
                return MovementType.Foot;
            else if (mech)
                return MovementType.Mech;
            else
                return MovementType.Mot;
        }
    }

    /// <summary>
    /// Raw sum of unit strengths without the weighting used by UpdateBC; 0 when empty.
    /// </summary>
    public int Strength {
        get {
            return this.Units.Sum(x => x.Strength);
        }
    }

    /// <summary>
    /// Skips the add only when an existing entry starts with the full new text. With "Hold 130"
    /// stored, adding "Hold" is skipped but "Hold 150" is added, so timed entries with different
    /// expiries can coexist.
    /// </summary>
    public void AddAIFlag(string flag) {
        if (this.AIFlags.Where(x => x.StartsWith(flag)).Count() == 0)
            this.AIFlags.Add(flag);
    }

    /// <summary>
    /// Example: at 100.7 elapsed seconds with a timer of 30 the stored text is "flag 130", because
    /// the elapsed time is truncated to an int before the timer is added.
    /// </summary>
    public void AIFlag_Add(string flag, int timerSeconds) {
        this.AddAIFlag(string.Format("{0} {1}", flag, (int)GameGlobal.GameTimeElapsed + timerSeconds));
    }

    /// <summary>
    /// Removes every entry starting with the text, timed or not; because matching is by prefix,
    /// removing "Hold" also removes an entry such as "HoldLine".
    /// </summary>
    public void AIFlag_Remove(string flag) {
        this.AIFlags.RemoveAll(x => x.StartsWith(flag));
    }

    /// <summary>
    /// Prefix match as in AddAIFlag, so a timed entry "flag 130" counts as existing for "flag".
    /// </summary>
    public bool AIFlag_Exists(string flag) {
        return this.AIFlags.Where(x => x.StartsWith(flag)).Count() > 0;
    }

    /// <summary>
    /// Compares against the expiry of the first matching entry; with no match the timer is 0, so
    /// the method returns true as soon as elapsed time is not negative.
    /// </summary>
    public bool AIFlag_TimerReached(string flag) {
        return GameGlobal.GameTimeElapsed >= this.AIFlag_GetTimer(flag);
    }

    /// <summary>
    /// Takes the first entry starting with the flag, deletes every occurrence of the flag text and
    /// parses what remains: "Hold 130" leaves " 130", which int.Parse accepts with its leading
    /// space, giving 130. Entries made by AIFlag_Add carry that number; an entry with nothing after
    /// the name reaches int.Parse as an empty string and throws.
    /// </summary>
    private int AIFlag_GetTimer(string flag) {
        int intTimer = 0;
        string lastTimer = this.AIFlags.Where(x => x.StartsWith(flag)).FirstOrDefault();
        if (lastTimer != null && lastTimer != "")
            intTimer = int.Parse(lastTimer.Replace(flag, ""));
        return intTimer;
    }

    private bool _isNearHQ = true;
    /// <summary>
    /// Defaults to true for new and reused stacks and reports only on change; UpdateCounter and
    /// UpdateModel show the HQ-far icon for own-side units while this is false.
    /// </summary>
    public bool IsNearHQ {
        get { return _isNearHQ; }
        set {
            if(_isNearHQ != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
            _isNearHQ = value;
        }
    }


    /// <summary>
    /// Recent distinct hexes, oldest first, at most four, filled by InsertLastHex and read by
    /// CheckVibration.
    /// </summary>
    public List<HexCoordinates> LastHexes = new List<HexCoordinates>();

    #endregion Fields

    /// <summary>
    /// Draws all three UI variants once regardless of the current view; UI_NextRedrawTime starts at
    /// 0, so the throttle check passes.
    /// </summary>
    private void Start() {
        this.UpdateStaticUI(true);
    }

    /// <summary>
    /// Fire checks run in Update so they precede the LateUpdate UI refresh of the same frame.
    /// </summary>
    private void Update() {
        this.ModelsFireCheck();
    }

    /// <summary>
    /// Visibility runs first so the canvases it activates are positioned by UpdateDynamicUI and
    /// filled by UpdateStaticUI in the same frame; UpdateStaticUI is throttled and usually returns
    /// at once.
    /// </summary>
    private void LateUpdate() {
        this.UpdateVisibility(false);
        this.UpdateDynamicUI();
        this.UpdateStaticUI(false);
        this.UpdateMinimapIcons();
    }

    #region Create, Split, Join, Destroy

    /// <summary>
    /// Takes the first pooled stack when one exists and resets its state, or instantiates
    /// GameGlobal.StackTemplate and initializes its UI. Either way the stack gets the new id, the
    /// hex of position, selection overlays matching IsSelected and a snapped UI. With an
    /// originalStack the group, luck and recalc time are copied and the stack joins that group. The
    /// stack is listed in ScenarioData.Stacks in the scenario editor, with no unit or with an
    /// active unit; otherwise it is deactivated and listed in StacksInactive. The unit is added
    /// afterwards and model scale and positions are refreshed.
    /// </summary>
    public static Stack CreateStack(int stackId, Unit unit, Vector3 position, Stack originalStack) {
        Stack stack;
        // A recycled stack keeps its InitializeUI references and canvas camera, so only game state
        // is reset here; the property setters used below still report through
        // GameGlobal.AddMultiplayerCycle wherever their change rules apply.
        if (GameGlobal.StackPool.Count > 0) {
            //recycle stack
            stack = GameGlobal.StackPool[0];
            GameGlobal.StackPool.RemoveAt(0);

            stack.gameObject.SetActive(true);
            stack.transform.position = position;

            stack.Units.Clear();
            stack._visibilitySpritesEnabled = true;
            stack._visibilityAnimationsStarted = false;
            stack.MovementFactorCurrent = 0;
            stack.Grp = null;
            stack.CurrentArea = null;
            stack.BC = 0;
            stack.IsSelected = false;
            stack.MovePath.Clear();
            stack.MovePathHex.Clear();
            stack.PlannedPath.Clear();
            stack.PlannedPathHex.Clear();
            stack.MoveProgress = 0f;
            stack.Target = null;
            stack.DesignatedTarget = null;
            stack.TargetLosses.Clear();
            stack.InCombat = false;
            stack.InCombatList.Clear();
            stack.OwnMoraleLosses = 0f;
            stack.VisibleToEnemy = false;
            stack.Luck = 0;
            stack.NextLuckRecalc = 0;
            stack.AIFlags.Clear();
            stack.LastHexes.Clear();
            stack.MovementCheckLast = MovementCheck.OK;
            stack.IsNearHQ = true;
        } else {
            //create new stack
            stack = Instantiate(GameGlobal.StackTemplate, position, Quaternion.identity, GameGlobal.DynamicFolder).GetComponent<Stack>();
            stack.InitializeUI();
            // The stack canvas needs the game camera; pooled stacks keep the value set here.
            stack._UI_StackCanvasCanvas.worldCamera = GameGlobal.Camera;
        }

        stack.StackId = stackId;
        stack.HexCoord = Util.Hex(position);
        // ignoreFlag forces the overlays to match IsSelected, which is false for a fresh stack and
        // after the reset above; it runs before any unit is added, so only the stack's own
        // overlays change.
        stack.ShowSelect(stack.IsSelected, true);
        stack.CounterPositionVelocity = Vector3.zero;
        stack.ModelPositionVelocity = Vector3.zero;
        stack.StratPositionVelocity = Vector3.zero;
        stack.JumpPosition = true;

        if (originalStack != null) {
            stack.Grp = originalStack.Grp;
            stack.Luck = originalStack.Luck;
            stack.NextLuckRecalc = originalStack.NextLuckRecalc;
            if (originalStack.Grp != null)
                originalStack.Grp.AddStack(stack);
        }

        if (GameGlobal.State == GameState.ScenarioEditor || unit == null || unit.State == UnitState.Active) {
            ScenarioData.Stacks.Add(stack);
        } else {
            stack.gameObject.SetActive(false);
            ScenarioData.StacksInactive.Add(stack);
        }

        // On a stack that is still empty every AddUnit check passes, so the unit is added.
        if (unit != null)
            stack.AddUnit(unit);

        // Runs after AddUnit so the new unit's models are scaled and laid out around HexCoord.
        stack.UpdateUnitScale();

        return stack;
    }

    /// <summary>
    /// Rescales every model first, then lays out each unit's models around HexCoord through
    /// UnitModel.SetModelPositions.
    /// </summary>
    public void UpdateUnitScale() {
        foreach(Unit unit in Units) {
            foreach(UnitModel model in unit.ModelList) {
                model.UpdateUnitScale();
            }
        }

        for (int u = 0; u < this.Units.Count; u++) {
            UnitModel.SetModelPositions(this.Units[u], this.HexCoord);
        }
    }

    /// <summary>
    /// Removes a stack from play and returns it to GameGlobal.StackPool for reuse by CreateStack. A
    /// DESTROYED or SURRENDER marker is left at the stack's position only for those two states; the
    /// default null, used by JoinStacks_Detail, leaves none. The object is deactivated and removed
    /// from both group lists and from ScenarioData.Stacks; its units and other state are left for
    /// CreateStack to clear on reuse.
    /// </summary>
    public static void DeleteStack(Stack stack, UnitState? unitState = null) {
        if (unitState == UnitState.Destroyed || unitState == UnitState.Surrendered) {
            string prefixText = unitState == UnitState.Destroyed ? "DESTROYED" : "SURRENDER";
            StackMarker.CreateMarker(stack.transform.position, prefixText);
        }

        stack.gameObject.SetActive(false);

        ScenarioData.Groups.RemoveStackFromGroup(stack);
        ScenarioData.GroupsInactive.RemoveStackFromGroup(stack);
        ScenarioData.Stacks.Remove(stack);
        GameGlobal.StackPool.Add(stack);
    }

    /// <summary>
    /// Unlike DeleteStack, the object is destroyed through Unity rather than pooled; Destroy takes
    /// effect at the end of the frame, so the list removals that follow still work with a live
    /// object.
    /// </summary>
    public static void DestroyStack(Stack stack) {
        MonoBehaviour.Destroy(stack.gameObject);
        ScenarioData.Groups.RemoveStackFromGroup(stack);
        ScenarioData.GroupsInactive.RemoveStackFromGroup(stack);
        ScenarioData.Stacks.Remove(stack);
    }
    #endregion

    /// <summary>
    /// Caches every UI reference once, right after instantiation; the Update*UI methods, ShowSelect
    /// and SetPosition rely on these fields being set. Being private and called only from
    /// CreateStack's new-object path, it does not run again for a pooled stack.
    /// </summary>
    private void InitializeUI() {
        _UI_StackCanvasTransform = this.transform.Find("StackCanvas");
        _UI_StackCanvasGameObject = _UI_StackCanvasTransform.gameObject;
        _UI_StackCanvasCanvas = _UI_StackCanvasTransform.GetComponent<Canvas>();
        _UI_CombatBars = this.transform.Find("CombatBars").gameObject;

        // Counter view: everything below is found under StackCounterUI/LerpTransform, which
        // UpdateDynamicUI moves for easing while StackCounterUI itself is placed at the stack's
        // screen point.
        _UI_Counter = _UI_StackCanvasTransform.Find("StackCounterUI");
        _UI_CounterUI = _UI_StackCanvasTransform.Find("StackCounterUI").gameObject;
        _UI_CounterUIRect = _UI_CounterUI.GetComponent<RectTransform>();
        _UI_CounterLerpTransform = _UI_Counter.Find("LerpTransform").GetComponent<RectTransform>();
        _UI_CounterSelect = _UI_CounterLerpTransform.Find("Select").gameObject;
        _UI_Counter_UnitData = _UI_CounterLerpTransform.Find("UnitData").gameObject;
        _UI_Counter_SupplyData = _UI_CounterLerpTransform.Find("SupplyData").gameObject;
        _UI_Counter_GroupHeader = _UI_CounterLerpTransform.Find("BackImage").Find("Header").GetComponent<Image>();
        _UI_Counter_UnitName = _UI_Counter_UnitData.transform.Find("TextName").GetComponent<TextMeshProUGUI>();
        _UI_Counter_SupplyBar = _UI_Counter_SupplyData.transform.Find("SupplyBar");
        _UI_Counter_SupplyFuelFront = _UI_Counter_SupplyBar.Find("SupplyFuelFront").GetComponent<RectTransform>();
        _UI_Counter_SupplyFuelBack = _UI_Counter_SupplyBar.Find("SupplyFuelBack").GetComponent<RectTransform>();
        _UI_Counter_SupplyAmmoFront = _UI_Counter_SupplyBar.Find("SupplyAmmoFront").GetComponent<RectTransform>();
        _UI_Counter_SupplyAmmoBack = _UI_Counter_SupplyBar.Find("SupplyAmmoBack").GetComponent<RectTransform>();
        _UI_Counter_SupplyResupplyTime = _UI_Counter_SupplyData.transform.Find("ResupplyTime").GetComponent<TextMeshProUGUI>();
        _UI_Counter_GroupHeader2 = _UI_CounterLerpTransform.Find("BackImage2").Find("Header").GetComponent<Image>();
        _UI_Counter_MoraleBar = _UI_CounterLerpTransform.Find("MoraleBar").gameObject;
        _UI_Counter_MoraleBarBack = _UI_Counter_MoraleBar.transform.Find("Back").gameObject;
        _UI_Counter_MoraleBarBackImage = _UI_Counter_MoraleBarBack.GetComponent<Image>();
        _UI_Counter_MoraleBarBackRectTransform = _UI_Counter_MoraleBarBack.GetComponent<RectTransform>();
        _UI_Counter_MoraleBarFront = _UI_Counter_MoraleBar.transform.Find("Front").gameObject;
        _UI_Counter_MoraleBarFrontImage = _UI_Counter_MoraleBarFront.GetComponent<Image>();
        _UI_Counter_MoraleBarFrontRectTransform = _UI_Counter_MoraleBarFront.GetComponent<RectTransform>();
        _UI_Counter_EnemyRoutedBar = _UI_CounterLerpTransform.Find("EnemyRoutedBar").gameObject;
        _UI_Counter_Strength = _UI_CounterLerpTransform.Find("TextStrength").GetComponent<TextMeshProUGUI>();
        _UI_Counter_StrengthOutline = _UI_CounterLerpTransform.Find("TextStrengthOutline").GetComponent<TextMeshProUGUI>();
        _UI_Counter_ArtilleryGO = _UI_CounterLerpTransform.Find("TextArtillery").gameObject;
        _UI_Counter_ArtilleryOutlineWhiteGO = _UI_CounterLerpTransform.Find("TextArtilleryOutlineWhite").gameObject;
        _UI_Counter_ArtilleryOutlineBlackGO = _UI_CounterLerpTransform.Find("TextArtilleryOutlineBlack").gameObject;
        _UI_Counter_Artillery = _UI_CounterLerpTransform.Find("TextArtillery").GetComponent<TextMeshProUGUI>();
        _UI_Counter_ArtilleryOutlineWhite = _UI_CounterLerpTransform.Find("TextArtilleryOutlineWhite").GetComponent<TextMeshProUGUI>();
        _UI_Counter_ArtilleryOutlineBlack = _UI_CounterLerpTransform.Find("TextArtilleryOutlineBlack").GetComponent<TextMeshProUGUI>();
        _UI_Counter_Factors = _UI_CounterLerpTransform.Find("TextFactors").GetComponent<TextMeshProUGUI>();

        _UI_Counter_BritA = _UI_CounterLerpTransform.Find("BackImage").Find("BritA").gameObject;
        _UI_Counter_BritAT = _UI_CounterLerpTransform.Find("BackImage").Find("BritAT").gameObject;
        _UI_Counter_BritHvyAT = _UI_CounterLerpTransform.Find("BackImage").Find("BritHvyAT").gameObject;
        _UI_Counter_BritI = _UI_CounterLerpTransform.Find("BackImage").Find("BritI").gameObject;
        _UI_Counter_BritRecon = _UI_CounterLerpTransform.Find("BackImage").Find("BritRecon").gameObject;
        _UI_Counter_BritT = _UI_CounterLerpTransform.Find("BackImage").Find("BritT").gameObject;
        _UI_Counter_BritMatilda = _UI_CounterLerpTransform.Find("BackImage").Find("BritMatilda").gameObject;
        _UI_Counter_BritSherman = _UI_CounterLerpTransform.Find("BackImage").Find("BritSherman").gameObject;

        _UI_Counter_GerA = _UI_CounterLerpTransform.Find("BackImage").Find("GerA").gameObject;
        _UI_Counter_GerAT = _UI_CounterLerpTransform.Find("BackImage").Find("GerAT").gameObject;
        _UI_Counter_GerHvyAT = _UI_CounterLerpTransform.Find("BackImage").Find("GerHvyAT").gameObject;
        _UI_Counter_GerI = _UI_CounterLerpTransform.Find("BackImage").Find("GerI").gameObject;
        _UI_Counter_GerMechAT = _UI_CounterLerpTransform.Find("BackImage").Find("GerMechAT").gameObject;
        _UI_Counter_GerRecon = _UI_CounterLerpTransform.Find("BackImage").Find("GerRecon").gameObject;
        _UI_Counter_GerT = _UI_CounterLerpTransform.Find("BackImage").Find("GerT").gameObject;
        _UI_Counter_GerHvyT = _UI_CounterLerpTransform.Find("BackImage").Find("GerHvyT").gameObject;

        _UI_Counter_ItaA = _UI_CounterLerpTransform.Find("BackImage").Find("ItaA").gameObject;
        _UI_Counter_ItaAT = _UI_CounterLerpTransform.Find("BackImage").Find("ItaAT").gameObject;
        _UI_Counter_ItaI = _UI_CounterLerpTransform.Find("BackImage").Find("ItaI").gameObject;
        _UI_Counter_ItaRecon = _UI_CounterLerpTransform.Find("BackImage").Find("ItaRecon").gameObject;
        _UI_Counter_ItaT = _UI_CounterLerpTransform.Find("BackImage").Find("ItaT").gameObject;

        _UI_Counter_BackImage2 = _UI_CounterLerpTransform.Find("BackImage2").gameObject;
        _UI_Counter_BritBack2 = _UI_CounterLerpTransform.Find("BackImage2").Find("BritBack").gameObject;
        _UI_Counter_GerBack2 = _UI_CounterLerpTransform.Find("BackImage2").Find("GerBack").gameObject;
        _UI_Counter_ItaBack2 = _UI_CounterLerpTransform.Find("BackImage2").Find("ItaBack").gameObject;

        _UI_Counter_HQ = _UI_CounterLerpTransform.Find("Icons").Find("HQIcon").Find("HQ").gameObject;
        _UI_Counter_HQFar = _UI_CounterLerpTransform.Find("Icons").Find("HQIcon").Find("HQFar").gameObject;
        _UI_Counter_LockIcon = _UI_CounterLerpTransform.Find("Icons").Find("LockIcon").gameObject;
        _UI_Counter_LinkIcon = _UI_CounterLerpTransform.Find("Icons").Find("LinkIcon").gameObject;
        _UI_Counter_DisorganizedIcon = _UI_CounterLerpTransform.Find("Icons").Find("DisorganizedIcon").gameObject;
        _UI_Counter_FuelLow = _UI_CounterLerpTransform.Find("Icons").Find("FuelIcon").Find("FuelLow").gameObject;
        _UI_Counter_FuelNo = _UI_CounterLerpTransform.Find("Icons").Find("FuelIcon").Find("FuelNo").gameObject;
        _UI_Counter_AmmoLow = _UI_CounterLerpTransform.Find("Icons").Find("AmmoIcon").Find("AmmoLow").gameObject;
        _UI_Counter_AmmoNo = _UI_CounterLerpTransform.Find("Icons").Find("AmmoIcon").Find("AmmoNo").gameObject;
        _UI_Counter_Truck = _UI_CounterLerpTransform.Find("Icons").Find("TruckIcon").gameObject;
        _UI_Counter_FireModeAlways = _UI_CounterLerpTransform.Find("Icons").Find("FireModeIcon").Find("FireAlways").gameObject;
        _UI_Counter_FireModeActive = _UI_CounterLerpTransform.Find("Icons").Find("FireModeIcon").Find("FireActive").gameObject;
        _UI_Counter_FireModeHold = _UI_CounterLerpTransform.Find("Icons").Find("FireModeIcon").Find("HoldFire").gameObject;
        _UI_Counter_LockIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("LockIcon").GetComponent<RectTransform>();
        _UI_Counter_LinkIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("LinkIcon").GetComponent<RectTransform>();
        _UI_Counter_DisorganizedIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("DisorganizedIcon").GetComponent<RectTransform>();
        _UI_Counter_FuelIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("FuelIcon").GetComponent<RectTransform>();
        _UI_Counter_AmmoIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("AmmoIcon").GetComponent<RectTransform>();
        _UI_Counter_TruckIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("TruckIcon").GetComponent<RectTransform>();
        _UI_Counter_FireModeIconTransform = _UI_CounterLerpTransform.Find("Icons").Find("FireModeIcon").GetComponent<RectTransform>();

        // The icon containers are switched on here so that visibility is decided only by the
        // individual icon children that UpdateCounter toggles.
        _UI_CounterLerpTransform.Find("Icons").Find("HQIcon").gameObject.SetActive(true);
        _UI_CounterLerpTransform.Find("Icons").Find("FuelIcon").gameObject.SetActive(true);
        _UI_CounterLerpTransform.Find("Icons").Find("AmmoIcon").gameObject.SetActive(true);
        _UI_CounterLerpTransform.Find("Icons").Find("FireModeIcon").gameObject.SetActive(true);

        // Model view: same layout as the counter, except that strength, artillery and icon objects
        // live under UnitData instead of directly under LerpTransform.
        _UI_Model = _UI_StackCanvasTransform.Find("StackModelUI");
        _UI_ModelUI = _UI_StackCanvasTransform.Find("StackModelUI").gameObject;
        _UI_ModelUIRect = _UI_ModelUI.GetComponent<RectTransform>();
        _UI_ModelLerpTransform = _UI_Model.Find("LerpTransform").GetComponent<RectTransform>();
        _UI_ModelSelect = _UI_ModelLerpTransform.Find("Select").gameObject;
        _UI_Model_UnitData = _UI_ModelLerpTransform.Find("UnitData").gameObject;
        _UI_Model_SupplyData = _UI_ModelLerpTransform.Find("SupplyData").gameObject;
        _UI_Model_GroupHeader = _UI_ModelLerpTransform.Find("BackImage").Find("Header").GetComponent<Image>();
        _UI_Model_SupplyBar = _UI_Model_SupplyData.transform.Find("SupplyBar");
        _UI_Model_SupplyFuelFront = _UI_Model_SupplyBar.Find("SupplyFuelFront").GetComponent<RectTransform>();
        _UI_Model_SupplyFuelBack = _UI_Model_SupplyBar.Find("SupplyFuelBack").GetComponent<RectTransform>();
        _UI_Model_SupplyAmmoFront = _UI_Model_SupplyBar.Find("SupplyAmmoFront").GetComponent<RectTransform>();
        _UI_Model_SupplyAmmoBack = _UI_Model_SupplyBar.Find("SupplyAmmoBack").GetComponent<RectTransform>();
        _UI_Model_SupplyResupplyTime = _UI_Model_SupplyData.transform.Find("ResupplyTime").GetComponent<TextMeshProUGUI>();
        _UI_Model_GroupHeader2 = _UI_ModelLerpTransform.Find("BackImage2").Find("Header").GetComponent<Image>();
        _UI_Model_MoraleBar = _UI_ModelLerpTransform.Find("MoraleBar").gameObject;
        _UI_Model_MoraleBarBack = _UI_Model_MoraleBar.transform.Find("Back").gameObject;
        _UI_Model_MoraleBarBackImage = _UI_Model_MoraleBarBack.GetComponent<Image>();
        _UI_Model_MoraleBarBackRectTransform = _UI_Model_MoraleBarBack.GetComponent<RectTransform>();
        _UI_Model_MoraleBarFront = _UI_Model_MoraleBar.transform.Find("Front").gameObject;
        _UI_Model_MoraleBarFrontImage = _UI_Model_MoraleBarFront.GetComponent<Image>();
        _UI_Model_MoraleBarFrontRectTransform = _UI_Model_MoraleBarFront.GetComponent<RectTransform>();
        _UI_Model_EnemyRoutedBar = _UI_ModelLerpTransform.Find("EnemyRoutedBar").gameObject;
        _UI_Model_Strength = _UI_Model_UnitData.transform.Find("TextStrength").GetComponent<TextMeshProUGUI>();
        _UI_Model_StrengthOutline = _UI_Model_UnitData.transform.Find("TextStrengthOutline").GetComponent<TextMeshProUGUI>();
        _UI_Model_ArtilleryGO = _UI_Model_UnitData.transform.Find("TextArtillery").gameObject;
        _UI_Model_ArtilleryOutlineWhiteGO = _UI_Model_UnitData.transform.Find("TextArtilleryOutlineWhite").gameObject;
        _UI_Model_ArtilleryOutlineBlackGO = _UI_Model_UnitData.transform.Find("TextArtilleryOutlineBlack").gameObject;
        _UI_Model_Artillery = _UI_Model_UnitData.transform.Find("TextArtillery").GetComponent<TextMeshProUGUI>();
        _UI_Model_ArtilleryOutlineWhite = _UI_Model_UnitData.transform.Find("TextArtilleryOutlineWhite").GetComponent<TextMeshProUGUI>();
        _UI_Model_ArtilleryOutlineBlack = _UI_Model_UnitData.transform.Find("TextArtilleryOutlineBlack").GetComponent<TextMeshProUGUI>();
        _UI_Model_Factors = _UI_ModelLerpTransform.Find("TextFactors").GetComponent<TextMeshProUGUI>();

        _UI_Model_BritA = _UI_ModelLerpTransform.Find("BackImage").Find("BritA").gameObject;
        _UI_Model_BritAT = _UI_ModelLerpTransform.Find("BackImage").Find("BritAT").gameObject;
        _UI_Model_BritHvyAT = _UI_ModelLerpTransform.Find("BackImage").Find("BritHvyAT").gameObject;
        _UI_Model_BritI = _UI_ModelLerpTransform.Find("BackImage").Find("BritI").gameObject;
        _UI_Model_BritRecon = _UI_ModelLerpTransform.Find("BackImage").Find("BritRecon").gameObject;
        _UI_Model_BritT = _UI_ModelLerpTransform.Find("BackImage").Find("BritT").gameObject;
        _UI_Model_BritHvyT = _UI_ModelLerpTransform.Find("BackImage").Find("BritHvyT").gameObject;

        _UI_Model_GerA = _UI_ModelLerpTransform.Find("BackImage").Find("GerA").gameObject;
        _UI_Model_GerAT = _UI_ModelLerpTransform.Find("BackImage").Find("GerAT").gameObject;
        _UI_Model_GerHvyAT = _UI_ModelLerpTransform.Find("BackImage").Find("GerHvyAT").gameObject;
        _UI_Model_GerI = _UI_ModelLerpTransform.Find("BackImage").Find("GerI").gameObject;
        _UI_Model_GerMechAT = _UI_ModelLerpTransform.Find("BackImage").Find("GerMechAT").gameObject;
        _UI_Model_GerRecon = _UI_ModelLerpTransform.Find("BackImage").Find("GerRecon").gameObject;
        _UI_Model_GerT = _UI_ModelLerpTransform.Find("BackImage").Find("GerT").gameObject;
        _UI_Model_GerHvyT = _UI_ModelLerpTransform.Find("BackImage").Find("GerHvyT").gameObject;

        _UI_Model_ItaA = _UI_ModelLerpTransform.Find("BackImage").Find("ItaA").gameObject;
        _UI_Model_ItaAT = _UI_ModelLerpTransform.Find("BackImage").Find("ItaAT").gameObject;
        _UI_Model_ItaI = _UI_ModelLerpTransform.Find("BackImage").Find("ItaI").gameObject;
        _UI_Model_ItaRecon = _UI_ModelLerpTransform.Find("BackImage").Find("ItaRecon").gameObject;
        _UI_Model_ItaT = _UI_ModelLerpTransform.Find("BackImage").Find("ItaT").gameObject;

        _UI_Model_BackImage2 = _UI_ModelLerpTransform.Find("BackImage2").gameObject;
        _UI_Model_BritBack2 = _UI_ModelLerpTransform.Find("BackImage2").Find("BritBack").gameObject;
        _UI_Model_GerBack2 = _UI_ModelLerpTransform.Find("BackImage2").Find("GerBack").gameObject;
        _UI_Model_ItaBack2 = _UI_ModelLerpTransform.Find("BackImage2").Find("ItaBack").gameObject;

        _UI_Model_HQ = _UI_Model_UnitData.transform.Find("Icons").Find("HQIcon").Find("HQ").gameObject;
        _UI_Model_HQFar = _UI_Model_UnitData.transform.Find("Icons").Find("HQIcon").Find("HQFar").gameObject;
        _UI_Model_LockIcon = _UI_Model_UnitData.transform.Find("Icons").Find("LockIcon").gameObject;
        _UI_Model_LinkIcon = _UI_Model_UnitData.transform.Find("Icons").Find("LinkIcon").gameObject;
        _UI_Model_DisorganizedIcon = _UI_Model_UnitData.transform.Find("Icons").Find("DisorganizedIcon").gameObject;
        _UI_Model_FuelLow = _UI_Model_UnitData.transform.Find("Icons").Find("FuelIcon").Find("FuelLow").gameObject;
        _UI_Model_FuelNo = _UI_Model_UnitData.transform.Find("Icons").Find("FuelIcon").Find("FuelNo").gameObject;
        _UI_Model_AmmoLow = _UI_Model_UnitData.transform.Find("Icons").Find("AmmoIcon").Find("AmmoLow").gameObject;
        _UI_Model_AmmoNo = _UI_Model_UnitData.transform.Find("Icons").Find("AmmoIcon").Find("AmmoNo").gameObject;
        _UI_Model_Truck = _UI_Model_UnitData.transform.Find("Icons").Find("TruckIcon").gameObject;
        _UI_Model_FireModeAlways = _UI_Model_UnitData.transform.Find("Icons").Find("FireModeIcon").Find("FireAlways").gameObject;
        _UI_Model_FireModeActive = _UI_Model_UnitData.transform.Find("Icons").Find("FireModeIcon").Find("FireActive").gameObject;
        _UI_Model_FireModeHold = _UI_Model_UnitData.transform.Find("Icons").Find("FireModeIcon").Find("HoldFire").gameObject;
        _UI_Model_LockIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("LockIcon").GetComponent<RectTransform>();
        _UI_Model_LinkIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("LinkIcon").GetComponent<RectTransform>();
        _UI_Model_DisorganizedIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("DisorganizedIcon").GetComponent<RectTransform>();
        _UI_Model_FuelIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("FuelIcon").GetComponent<RectTransform>();
        _UI_Model_AmmoIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("AmmoIcon").GetComponent<RectTransform>();
        _UI_Model_TruckIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("TruckIcon").GetComponent<RectTransform>();
        _UI_Model_FireModeIconTransform = _UI_Model_UnitData.transform.Find("Icons").Find("FireModeIcon").GetComponent<RectTransform>();

        _UI_Model_UnitData.transform.Find("Icons").Find("HQIcon").gameObject.SetActive(true);
        _UI_Model_UnitData.transform.Find("Icons").Find("FuelIcon").gameObject.SetActive(true);
        _UI_Model_UnitData.transform.Find("Icons").Find("AmmoIcon").gameObject.SetActive(true);
        _UI_Model_UnitData.transform.Find("Icons").Find("FireModeIcon").gameObject.SetActive(true);

        // Strategic view and minimap icons; the minimap icons sit on the stack object itself,
        // outside the canvas.
        _UI_StratUI = _UI_StackCanvasTransform.Find("StackStratUI").gameObject;
        _UI_StratUIRect = _UI_StratUI.GetComponent<RectTransform>();
        _UI_StratLerpTransform = _UI_StratUI.transform.Find("LerpTransform").GetComponent<RectTransform>();
        _UI_StratSelect = _UI_StratLerpTransform.Find("Select").gameObject;
        _UI_StratRout = _UI_StratLerpTransform.Find("RoutImage").gameObject;
        _UI_StratSprite = _UI_StratLerpTransform.Find("BackImage").GetComponent<Image>();
        _UI_MinimapAX = this.transform.Find("MinimapIconStackAX").gameObject;
        _UI_MinimapAL = this.transform.Find("MinimapIconStackAL").gameObject;

        // Added in numeric order so the list index equals the morale box count.
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar0").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar1").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar2").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar3").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar4").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar5").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar6").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar7").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar8").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar9").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar10").gameObject);
        this._CombatBarList.Add(_UI_CombatBars.transform.Find("CombatBar11").gameObject);

        // All SpriteRenderers under the stack, inactive ones included, whose object name contains
        // "CombatBar".
        this._spriteRenderers_CombatBar = this.gameObject.GetComponentsInChildren<SpriteRenderer>(true)
            .Where(x => x.gameObject.name.Contains("CombatBar")).ToArray();

        // Seed the visibility caches from the template's current state so the first
        // UpdateVisibility toggles only what really changes.
        _visibleCombatBars = _UI_CombatBars.activeSelf;
        _visibleStackCanvas = _UI_StackCanvasGameObject.activeSelf;
        _visibleCounterUI = _UI_CounterUI.activeSelf;
        _visibleModelUI = _UI_ModelUI.activeSelf;
        _visibleStratUI = _UI_StratUI.activeSelf;
        _visibleStratRout = _UI_StratRout.activeSelf;
    }
    /// <summary>
    /// Removes one unit that was destroyed or surrendered. It returns at once if the unit is
    /// already in that state, so a repeated call does not notify twice. One notification is sent to
    /// the opponent and one shown locally with opposite perspectives: for an own unit the local
    /// text begins "UNIT" and the remote one "ENEMY". The unit then leaves the stack with its
    /// models, takes the new state and is listed again; the group HQ is refreshed when this unit
    /// was the HQ or none is set, an emptied stack is deleted with a marker, and VictoryManager
    /// learns which side lost a unit.
    /// </summary>
    public void DestroySurrenderUnit(Unit unit, UnitState unitState) {
        if (unit.State == unitState)
            return;

        string message = "";
        NotificationType type;
        if (unitState == UnitState.Destroyed) {
            message = "DESTROYED";
            type = NotificationType.UnitDestroyed;
        } else {
            message = "SURRENDERED";
            type = NotificationType.UnitSurrendered;
        }

        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AddNotification, 0, JsonUtility.ToJson(new Data_AddNotification(
            type, unit.IsAxis == ScenarioData.IsPlayerAxis, true, 
            (unit.IsAxis != ScenarioData.IsPlayerAxis ? "UNIT " : "ENEMY ") + message + ": " + unit.UnitName + " (" + unit.GroupName + ")", 
            unit.Hex)));
        PanelNotification.AddNotification(
            type, unit.IsAxis != ScenarioData.IsPlayerAxis, true, 
            (unit.IsAxis == ScenarioData.IsPlayerAxis ? "UNIT " : "ENEMY ") + message + ": " + unit.UnitName + " (" + unit.GroupName + ")", 
            unit.Hex);

        // The removal is reported before RemoveUnit changes the list.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackUnitsRemove, StackId, null, unit.UnitId);

        RemoveUnit(unit);
        unit.State = unitState;
        GameManager.UpdateUnitList(unit);

        if (this.Grp != null) {
            if (this.Grp.HQUnit == unit || this.Grp.HQUnit == null) {
                ScenarioSave.UpdateGroupHQ(this.Grp);
            }
        }

        // Reported with the state name as text, then deleted locally with the matching DESTROYED
        // or SURRENDER marker.
        if (this.Units.Count == 0) {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackDelete, StackId, unitState.ToString());
            DeleteStack(this, unitState);
        }

        VictoryManager.UnitEliminated(unit.IsAxis);
    }

    /// <summary>
    /// Adds the unit only when the stack has fewer than two units, the unit is on the same side and
    /// in the same State as the first unit, and it is not already a member; otherwise it returns
    /// false and changes nothing. On success the unit points back at this stack, derived data is
    /// recomputed (which also copies the stack's detached flag and fire mode onto it), and its
    /// models are updated and bound to this stack.
    /// </summary>
    public bool AddUnit(Unit unit) {
        if (this.UnitCount >= 2)
            return false;
        if (this.Units.Count > 0 && unit.IsAxis != this.Units[0].IsAxis)
            return false;
        if (this.Units.Count > 0 && unit.State != this.Units[0].State)
            return false;
        if (Units.Contains(unit))
            return false;

        this.Units.Add(unit);
        unit.ParentStack = this;
        this.UpdateData();

        UnitModel.UpdateUnitModels(unit, this);
        UnitModel.UpdateUnitStack(unit, this);

        return true;
    }

    /// <summary>
    /// Clears ParentStack even when the unit was not a member. JoinStacks_Detail passes
    /// deleteAllModels false so the unit's models survive the move into the parent stack.
    /// </summary>
    public void RemoveUnit(Unit unit, bool deleteAllModels = true) {
        this.Units.Remove(unit);
        unit.ParentStack = null;
        this.UpdateData();

        if (deleteAllModels)
            UnitModel.DeleteAllModels(unit);
    }


    /// <summary>
    /// Returns the resulting stacks. On a non-host multiplayer client the request goes to the host
    /// and the list holds only this unchanged stack. Otherwise a two-unit stack gives its second
    /// unit (Units[1]) to a new stack and the list is [new stack, this]; a single-unit stack
    /// returns [this] unchanged. Counters in the hex are re-laid out and this stack redraws on the
    /// next LateUpdate.
    /// </summary>
    public StackList SplitStack() {

        StackList stackList = new StackList();

        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost) {
            NetworkMessage.Send_SplitStack(GameGlobal.Multiplayer_OpponentID, this);

            stackList.Add(this);
            return stackList;
        }

        if (this.Units.Count > 1) {
            // ScenarioData.NextStackId is post-incremented, so its current value becomes the new
            // stack's id and the counter moves on by one.
            Stack newStack = SplitStack_Detail(this, ScenarioData.NextStackId++, this.Units[1]);
            stackList.Add(newStack);
        }
        UnitModel.ResetModelsCountersInHex(this.HexCoord, false, false, true);
        this.UI_NextRedrawTime = 0;

        stackList.Add(this);
        return stackList;
    }

    /// <summary>
    /// Forces every active stack to redraw its static UI on its next LateUpdate; stacks in
    /// StacksInactive are untouched.
    /// </summary>
    public static void RedrawUI() {
        foreach (Stack stack in ScenarioData.Stacks) {
            stack.UI_NextRedrawTime = 0;
        }
    }

    /// <summary>
    /// Moves one unit into a new stack at the same position. The split is reported first with the
    /// new id and unit id. The unit leaves the list directly rather than through RemoveUnit, so its
    /// models are kept and re-bound by CreateStack's AddUnit. CreateStack copies group and luck
    /// from the source stack; the area is copied here and the new stack is left unselected. The
    /// source stack's derived data is recomputed only after the unit has left, and the new stack is
    /// registered in the data grids at its hex.
    /// </summary>
    public static Stack SplitStack_Detail(Stack stack, int newStackId, Unit unit) {

        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackSplit, stack.StackId, newStackId.ToString(), unit.UnitId);

        stack.Units.Remove(unit);
        unit.ParentStack = null;

        Stack newStack = CreateStack(newStackId, unit, stack.transform.position, stack);
        newStack.CurrentArea = stack.CurrentArea;
        newStack.ShowSelect(false, true);
        stack.UpdateData();

        GameGlobal.UpdateDataGrids_AddStack(newStack, newStack.HexCoord);

        return newStack;
    }

    /// <summary>
    /// Accepts a null or empty neighbour list, and one or two neighbours when each is either moving
    /// or joinable with the stack; a list of three or more gives false.
    /// </summary>
    private static bool CanJoinOrMoving(Stack stack, StackList stackList) {
        if (stackList == null || stackList.Count == 0)
            return true;
        else {
            if (stackList.Count == 1) {
                if (stackList[0].IsMoving || CanJoinStacks(stack, stackList[0]))
                    return true;
            } else if (stackList.Count == 2) {
                if (stackList[0].IsMoving || CanJoinStacks(stack, stackList[0])) {
                    if (stackList[1].IsMoving || CanJoinStacks(stack, stackList[1]))
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Two stacks can merge when they share the same group reference (two null groups count as
    /// equal), the same rout state and side, and hold at most two units together: 1 + 1 passes, 2 +
    /// 1 fails.
    /// </summary>
    public static bool CanJoinStacks(Stack stack1, Stack stack2) {
        if (stack1.Grp != stack2.Grp)
            return false;
        if (stack1.InRout != stack2.InRout)
            return false;
        if (stack1.IsAxis != stack2.IsAxis)
            return false;
        if (stack1.UnitCount + stack2.UnitCount > 2)
            return false;
        return true;
    }

    /// <summary>
    /// Merges two single-unit stacks in a hex. A non-host client forwards the request. Nothing
    /// happens with fewer than two stacks, or as soon as the scan meets a two-unit stack. The first
    /// pass walks from index 0 and takes stationary stacks joinable with those already taken; if it
    /// finds fewer than two and the hex holds three or more stacks, a second pass restarts at index
    /// 1, skipping stack 0. Example: A in group 1, B and C in group 2: the first pass takes only A,
    /// the second takes B and C, and C is merged into B.
    /// </summary>
    public static void JoinStacks(HexCoordinates hexCoordinates) {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost) {
            NetworkMessage.Send_JoinStacks(GameGlobal.Multiplayer_OpponentID, hexCoordinates);
            return;
        }

        StackList stackList = GameGlobal.GetStacksInHex(hexCoordinates);

        if (stackList == null || stackList.Count < 2)
            return;

        StackList newList = new StackList();

        for (int i = 0; i < stackList.Count; i++) {
            // Any two-unit stack met by the scan aborts the join before anything changes.
            if (stackList[i].UnitCount > 1)
                return;
            // Only stationary stacks are candidates; CanJoinOrMoving checks each one against the
            // stacks already collected.
            if (CanJoinOrMoving(stackList[i], newList) && stackList[i].MovePath.Count == 0) {
                newList.Add(stackList[i]);
            }
            if (newList.Count == 2)
                break;
        }

        // The second pass can only run after the first pass scanned every stack, so the two-unit
        // check above has already covered the whole hex.
        if (newList.Count < 2 && stackList.Count >= 3) {
            newList.Clear();
            for (int i = 1; i < stackList.Count; i++) {
                if (CanJoinOrMoving(stackList[i], newList) && stackList[i].MovePath.Count == 0) {
                    newList.Add(stackList[i]);
                }
                if (newList.Count == 2)
                    break;
            }
        }

        if (newList.Count < 2)
            return;

        // The second collected stack is dissolved into the first, which survives as the parent.
        Stack.JoinStacks_Detail(newList[1], newList[0]);

        // Counters in the hex are re-laid out, the survivor redraws on its next LateUpdate, and
        // its overlays and all its models, including those that came from the other stack, are
        // forced to match IsSelected.
        UnitModel.ResetModelsCountersInHex(hexCoordinates, false, false, true);
        newList[0].UI_NextRedrawTime = 0;

        newList[0].ShowSelect(newList[0].IsSelected, true);
    }

    /// <summary>
    /// Moves every unit of stack into parentStack and pools stack. The join is reported first, and
    /// if the parent has no group the child's group adds it. The unit list is copied because
    /// RemoveUnit changes stack.Units. Units are removed from the end with their models kept, the
    /// emptied stack leaves the grids and is pooled without a marker, and each unit is then added
    /// through AddUnit, whose checks apply; JoinStacks only passes pairs that CanJoinOrMoving
    /// accepted.
    /// </summary>
    public static void JoinStacks_Detail(Stack stack, Stack parentStack) {

        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackJoin, stack.StackId, null, parentStack.StackId);

        if (parentStack.Grp == null && stack.Grp != null)
            stack.Grp.AddStack(parentStack);

        UnitList addedUnitList = new UnitList();
        addedUnitList.AddRange(stack.Units);

        // Removed from the grids while its HexCoord is still set.
        GameGlobal.UpdateDataGrids_RemoveStack(stack, stack.HexCoord);

        while (stack.Units.Count > 0) {
            Unit u = stack.Units[stack.Units.Count - 1];
            stack.RemoveUnit(u, false);
        }
        Stack.DeleteStack(stack);

        foreach (Unit u in addedUnitList) {
            parentStack.AddUnit(u);
        }

        // When the parent is attached, every unit is marked attached; the parent's own IsDetached,
        // already recomputed by AddUnit from its first unit, is not changed here.
        if (parentStack.IsAttached)
            foreach (Unit u in parentStack.Units)
                u.IsDetached = false;

    }
    #region Movement

    /// <summary>
    /// Moves the stack to a hex and world position. The offset between old and new position is
    /// taken first and divided by the canvas scale so it is in canvas units. The stack leaves the
    /// old hex in the data grids before HexCoord changes. With immediatePosition the three UI
    /// variants jump to their targets; otherwise each LerpTransform is set to the old-minus-new
    /// offset, so the UI stays where it was and UpdateDynamicUI eases it toward its target.
    /// Example: old x 10, new x 12, scales 1 gives a lerp x of -2.
    /// </summary>
    private void SetPosition(HexCoordinates hex, Vector3 position, bool immediatePosition) {
        Vector2 difference = this.transform.position - position;
        difference.x /= this._UI_StackCanvasTransform.localScale.x;
        difference.y /= this._UI_StackCanvasTransform.localScale.y;

        GameGlobal.UpdateDataGrids_RemoveStack(this, HexCoord);
        GameGlobal.UpdateDataGrids_AddStack(this, hex);

        this.HexCoord = hex;
        this.transform.position = position;

        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            // RevertToOldPosition is called on each model only for an eased move, and before the
            // unit is placed at the new hex.
            if (!immediatePosition) {
                for (int m = 0; m < unit.ModelList.Count; m++) {
                    unit.ModelList[m].RevertToOldPosition();
                }
            }
            unit.SetPosition(hex, position);
        }

        if (immediatePosition) {
            this.ResetCounterUIPosition();
            this.ResetModelUIPosition();
            this.ResetStratUIPosition();
        } else {
            // Counter and model offsets are also divided by the scale of their own UI root, which
            // UpdateDynamicUI sets each frame; the strategic offset is used as is.
            this._UI_CounterLerpTransform.localPosition = difference / this._UI_Counter.localScale.x;
            this._UI_ModelLerpTransform.localPosition = difference / this._UI_Model.localScale.x;
            this._UI_StratLerpTransform.localPosition = difference;
        }
    }

    /// <summary>
    /// Converts offset column and row to a hex and its world position, then moves there.
    /// </summary>
    public void SetPosition(int hexCol, int hexRow, bool immediatePosition) {
        HexCoordinates hex = HexCoordinates.FromOffsetCoordinates(hexCol, hexRow);
        Vector3 position = Util.Position(hex);
        this.SetPosition(hex, position, immediatePosition);
    }

    public bool InHex(HexCoordinates hexCoordinates) {
        return this.InHex(hexCoordinates.Col, hexCoordinates.Row);
    }

    public bool InHex(int col, int row) {
        if (this.HexCoord.Equals(col, row))
            return true;
        return false;
    }

    /// <summary>
    /// Issues a move toward hexCoordinates, returning OK without changing anything in several
    /// cases: a non-host client forwards the full order to the host; an AI or routed stack holding
    /// the InBypass flag ignores orders unless overrideBypass is set, which also removes the flag;
    /// an AI stack ordered one step into a hex holding a stationary, non-routed stack of its own
    /// side but another group stays put; and with checkExistingOrder an order to the current path's
    /// last hex counts as already given. Without a path, MovementManager builds one, and
    /// OrderMovePath validates and applies it.
    /// </summary>
    public MovementCheck OrderMove(HexCoordinates hexCoordinates, List<Vector3> movePath, bool dropFromFormation, bool checkExistingOrder,
        bool roadMove, bool moveNonJoined, bool overrideBypass, bool moveToPlanned) {

        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost) {
            NetworkMessage.Send_OrderMove(GameGlobal.Multiplayer_OpponentID, this, hexCoordinates, movePath, dropFromFormation, checkExistingOrder,
                roadMove, moveNonJoined, overrideBypass, moveToPlanned);
            return MovementCheck.OK;
        }

        if ((this.IsAI || this.InRout) && this.AIFlag_Exists("InBypass")) {
            if (!overrideBypass)
                return MovementCheck.OK;
            else
                this.AIFlag_Remove("InBypass");
        }

        // A two-point path is a single step: the current position and the next hex.
        if (this.IsAI && movePath != null && movePath.Count == 2) {
            StackList adjacentHex = GameGlobal.GetStacksInHex(Util.Hex(movePath[1]), this);
            // Both group references must be set for this block to apply, so a stack without a
            // group is not held back here.
            if (adjacentHex != null && adjacentHex.Where(x => x.IsAxis == this.IsAxis && !x.IsMoving && !x.InRout && x.Grp != null && this.Grp != null && x.Grp != this.Grp).Any()) {
                return MovementCheck.OK;
            }
        }

        if (checkExistingOrder && this.MovePathHex.Count > 0) {
            if (this.MovePathHex[this.MovePathHex.Count - 1].Equals(hexCoordinates)) {
                return MovementCheck.OK;
            }
        }

        if (movePath == null || movePath.Count == 0) {
            movePath = MovementManager.GetMovePath(this, hexCoordinates, roadMove, false);
        }

        return this.OrderMovePath(movePath, dropFromFormation, moveNonJoined, moveToPlanned);
    }

    /// <summary>
    /// Artillery counts as firing while it has a target name set.
    /// </summary>
    public bool HasFiringArtillery() {
        for(int i=0; i<this.Units.Count; i++) {
            Unit u = this.Units[i];
            if (u.TypeOfUnit == UnitType.Artillery && u.ArtilleryTargetName != null)
                return true;
        }
        return false;
    }

    public bool IsRemovingMinefield() {
        for (int i = 0; i < this.Units.Count; i++) {
            Unit u = this.Units[i];
            if (u.RemovingMinefield.Equals(MinefieldManager.NullMinefield) == false)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when any unit is removing or building a bridge, both judged against
    /// BridgeManager.NullBridge.
    /// </summary>
    public bool IsRemovingBuildingBridge() {
        for (int i = 0; i < this.Units.Count; i++) {
            Unit u = this.Units[i];
            if (u.RemovingBridge.Equals(BridgeManager.NullBridge) == false)
                return true;
            if (u.BuildingBridge.Equals(BridgeManager.NullBridge) == false)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Validates and applies a prepared path. The order is dropped (OK, no change) while a unit
    /// fires artillery, clears a minefield or works on a bridge, or when an AI stack with artillery
    /// finds it in danger along the path. Formation is dropped before the empty-path check, so even
    /// a NoPath result leaves the formation. For AI or routed stacks a next step that would repeat
    /// an A-B-A-B oscillation is ignored while no other stack shares the current hex. Otherwise the
    /// path replaces the current one, the planned path is discarded and
    /// MovementManager.CheckExecuteMovement decides; on failure the stack is halted and the check
    /// returned.
    /// </summary>
    public MovementCheck OrderMovePath(List<Vector3> movePath, bool dropFromFormation, bool moveNonJoined, bool moveToPlanned = false) {

        if (this.HasFiringArtillery()) {
            return MovementCheck.OK;
        }

        if(this.IsRemovingMinefield()) {
            return MovementCheck.OK;
        }

        if(this.IsRemovingBuildingBridge()) {
            return MovementCheck.OK;
        }

        if (this.IsAI && HasArtillery() && AITacManager.IsArtyInDanger(this, movePath)) {
            return MovementCheck.OK;
        }

        if (dropFromFormation)
            AIFormation.DropFromFormation(this);

        if (movePath == null || movePath.Count == 0)
            return MovementCheck.NoPath;

        if (this.IsAI || this.InRout) {
            if (movePath != null && movePath.Count > 1) {
                if (this.CheckVibration(Util.Hex(movePath[1])) && GameGlobal.IsHexEmpty(this.HexCoord, this)) {
                    return MovementCheck.OK;
                }
            }
        }

        // The old list object stays intact because the MovePathHex setter below stores a new list
        // instead of clearing this one.
        List<HexCoordinates> oldPathHex = this.MovePathHex;
        // A copy is stored, so later changes to the caller's list do not affect the stack.
        this.MovePath = new List<Vector3>(movePath);
        this.MovePathHex = Util.PositionListToHexes(movePath, GameGlobal.LandMap);
        this.PlannedPath.Clear();
        this.PlannedPathHex.Clear();

        MovementCheck check = MovementManager.CheckExecuteMovement(this);

        // Halting with pathObstructed and haltRouted set clears the path just stored, also for a
        // routed stack; moveNonJoined and moveToPlanned are passed on so the halt can step aside
        // or keep the path as planned.
        if (check != MovementCheck.OK) {
            this.OrderHalt(true, true, moveNonJoined, false, true, moveToPlanned);
            return check;
        }

        OrderTimeStamp = ScenarioData.GameTime;

        // Progress is kept only when both paths have a next hex and it is the same: old hexes [H0,
        // H1, H2] with new [H0, H1, H5] keep progress toward H1, while new [H0, H3] resets it to
        // 0.
        if (this.MovePathHex.Count < 2 || oldPathHex.Count < 2 || this.MovePathHex[1].Equals(oldPathHex[1]) == false)
            this.MoveProgress = 0f;
        return MovementCheck.OK;
    }

    /// <summary>
    /// Stops the stack and resolves hex sharing. A non-host client forwards the order, and a routed
    /// stack ignores it unless haltRouted is set. Join eligibility is judged against the other
    /// stacks in the hex before anything is cleared. With moveToPlanned, a human-controlled stack
    /// outside any formation keeps a copy of its current path. All path lists are cleared, progress
    /// and current movement factor zeroed, and the order time stamped. If the hex is shared and
    /// joining is impossible, one stack steps to an adjacent hex; if joining is possible, the hex's
    /// stacks are merged.
    /// </summary>
    public void OrderHalt(bool pathObstructed = false, bool joinStacks = true, bool moveNonJoined = true, bool dropFromFormation = true, bool haltRouted = false, bool moveToPlanned = false) {
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost) {
            NetworkMessage.Send_OrderHalt(GameGlobal.Multiplayer_OpponentID, this, pathObstructed, joinStacks, moveNonJoined, dropFromFormation, haltRouted);
            return;
        }

        if (this.InRout && !haltRouted)
            return;

        if (dropFromFormation)
            AIFormation.DropFromFormation(this);

        StackList stackList = GameGlobal.GetStacksInHex(this.HexCoord, this);
        bool joinStackSelect = joinStacks && Stack.CanJoinOrMoving(this, stackList);

        List<Vector3> oldPath = null;
        List<HexCoordinates> oldPathHex = null;
        if (moveToPlanned) {
            if (this.MovePath != null && this.MovePathHex != null && this.IsAI == false && AIFormation.InFormation(this) == false) {
                oldPath = this.MovePath.ToList();
                oldPathHex = this.MovePathHex.ToList();
            }
        }

        // Reported explicitly because Clear() through the getters bypasses the reporting setters.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackFrequent, StackId);
        this.MovePath.Clear();
        this.MovePathHex.Clear();
        this.PlannedPath.Clear();
        this.PlannedPathHex.Clear();

        this.MoveProgress = 0f;
        this.MovementFactorCurrent = 0f;

        this.OrderTimeStamp = ScenarioData.GameTime;

        if (stackList != null && stackList.Count > 0) {
            if (joinStackSelect == false && moveNonJoined) {
                // An AI stack sends the other stack aside when that stack is routed or out of
                // ammunition, and moves itself otherwise; a human-controlled stack moves itself.
                if (this.IsAI) {

                    if (stackList[0].InRout || !stackList[0].HasAmmo) {
                        stackList[0].MoveToAdjacentHex(true);
                    } else {
                        this.MoveToAdjacentHex(true);
                    }
                } else {
                    this.MoveToAdjacentHex(true);
                }
            } else if (joinStackSelect) {
                // CanJoinOrMoving returned true, but JoinStacks applies its own selection over the
                // whole hex and may merge nothing.
                Stack.JoinStacks(this.HexCoord);
            }
        }

        if (moveToPlanned) {
            // An empty path here means this stack received no new path from the step-aside above,
            // so the path held when the halt began becomes PlannedPath.
            if (this.MovePath != null && this.MovePath.Count == 0 && oldPath != null) {
                this.PlannedPath = oldPath;
                this.PlannedPathHex = oldPathHex;
            }
        }
    }
    #endregion

    /// <summary>
    /// Tries to step to any adjacent hex, loosening the rules over three passes: first only empty
    /// hexes without minefields, then occupied hexes too, then also hexes that can only be passed
    /// through and minefields. Each pass tries six consecutive direction indexes starting after a
    /// random one, e.g. rngNum 2 tries 3 to 8, so the first choice varies between calls. Returns
    /// true on the first accepted step and false if all eighteen attempts fail.
    /// </summary>
    public bool MoveToAdjacentHex(bool dropFromFormation = true) {

        int rngNum = UnityEngine.Random.Range(0, 6);
        for (int i = rngNum + 1; i <= rngNum + 6; i++) {
            HexCoordinates adjHex = Util.GetAdjacentHex(this.HexCoord, i);
            if (MoveToAdjacentHex(adjHex, dropFromFormation, false, false, false))
                return true;
        }

        for (int i = rngNum + 1; i <= rngNum + 6; i++) {
            HexCoordinates adjHex = Util.GetAdjacentHex(this.HexCoord, i);
            if (MoveToAdjacentHex(adjHex, dropFromFormation, true, false, false))
                return true;
        }

        for (int i = rngNum + 1; i <= rngNum + 6; i++) {
            HexCoordinates adjHex = Util.GetAdjacentHex(this.HexCoord, i);
            if (MoveToAdjacentHex(adjHex, dropFromFormation, true, true, true))
                return true;
        }

        return false;
    }
    /// <summary>
    /// Attempts a one-hex move. Impassable hexes fail at once; occupied hexes and minefields fail
    /// unless allowed; a routed stack also rejects hexes inside the other side's active ZOC per
    /// GameGlobal.IsInsideZOCActive. An empty hex, joinable or moving occupants, or occupants it
    /// may pass through when allowed lead to OrderMove with checkExistingOrder and overrideBypass
    /// set. Success needs the resulting path to be exactly two points; an AI or routed stack then
    /// gets the untimed InBypass flag, which makes OrderMove ignore later orders until one
    /// overrides it.
    /// </summary>
    public bool MoveToAdjacentHex(HexCoordinates adjacentHex, bool dropFromFormation, bool allowOccupiedHex, bool allowPassThrough, bool allowMinefield) {

        if (Util.IsPassable(this.IsAxis, adjacentHex) == false)
            return false;

        StackList stackList = GameGlobal.GetStacksInHex(adjacentHex, this);

        if (allowOccupiedHex == false) {
            if (stackList != null && stackList.Count > 0)
                return false;
        }

        if (allowMinefield == false) {
            if (MapManager.IsMinefield(adjacentHex))
                return false;
        }

        if (this.InRout) {
            if (GameGlobal.IsInsideZOCActive(!this.IsAxis, adjacentHex.Col, adjacentHex.Row))
                return false;
        }

        if (stackList == null || stackList.Count == 0 || (Stack.CanJoinOrMoving(this, stackList) || (allowPassThrough && MovementManager.CanPassThrough(this, stackList)))) {
            if (this.OrderMove(adjacentHex, null, dropFromFormation, true, false, false, true, false) == MovementCheck.OK) {
                if (this.MovePath.Count == 2) {
                    if (this.IsAI || this.InRout) {
                        this.AddAIFlag("InBypass");
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A paused game (GameSpeed 0) skips all checks; otherwise every model of every unit checks
    /// combat against this stack each frame.
    /// </summary>
    private void ModelsFireCheck() {
        if (ScenarioData.GameSpeed == 0)
            return;

        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            for (int m = 0; m < unit.ModelList.Count; m++) {
                unit.ModelList[m].CheckCombat(this);
            }
        }
    }

    /// <summary>
    /// Advances the stack one hex along its path: the step is reported, the position eased through
    /// SetPosition, the hex recorded for oscillation checks, and counters re-laid out in both the
    /// old and the new hex since each now holds a different set of stacks.
    /// </summary>
    public void MoveStep_UpdatePosition(HexCoordinates newHex, Vector3 newPosition) {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackMoveUpdatePosition, StackId);

        HexCoordinates oldHex = this.HexCoord;

        this.SetPosition(newHex, newPosition, false);
        this.InsertLastHex(newHex);

        UnitModel.ResetModelsCountersInHex(oldHex, true, true);
        UnitModel.ResetModelsCountersInHex(newHex, true, true);
    }

    /// <summary>
    /// Appends only when the hex differs from the newest entry, then trims from the front to four
    /// entries. Example: [A, B, A, B] plus C gives [B, A, B, C]; adding C again changes nothing.
    /// </summary>
    private void InsertLastHex(HexCoordinates hex) {
        if (this.LastHexes.Count == 0 || this.LastHexes.Last().Equals(hex) == false)
            this.LastHexes.Add(hex);
        while (this.LastHexes.Count > 4) {
            this.LastHexes.RemoveAt(0);
        }
    }

    /// <summary>
    /// Detects oscillation: with a full history [A, B, A, B] (oldest first), a next hex A repeats
    /// the pattern, since entries 0 and 2 equal the new hex and entries 1 and 3 match. With fewer
    /// than four recorded hexes it returns false.
    /// </summary>
    private bool CheckVibration(HexCoordinates newHex) {
        if (this.LastHexes.Count < 4)
            return false;
        if (this.LastHexes[0].Equals(newHex)) {
            if (this.LastHexes[2].Equals(newHex)) {
                if (this.LastHexes[1].Equals(this.LastHexes[3])) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Reference comparison; the string overload below matches the full unit name exactly.
    /// </summary>
    public bool Contains(Unit u) {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i] == u)
                return true;
        }
        return false;
    }

    public bool Contains(string unitName) {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].UnitName == unitName)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The Has* checks look at TypeOfUnit, except HasRecon, which looks at Symbol; all return false
    /// for an empty stack.
    /// </summary>
    public bool HasTank() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].TypeOfUnit == UnitType.Tank)
                return true;
        }
        return false;
    }
    public bool HasInfantry() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].TypeOfUnit == UnitType.Infantry)
                return true;
        }
        return false;
    }
    public bool HasAntiTank() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].TypeOfUnit == UnitType.AntiTank)
                return true;
        }
        return false;
    }

    public bool HasAntiTankHeavy() {
        for (int i = 0; i < this.Units.Count; i++) {
            Unit u = this.Units[i];
            if (u.TypeOfUnit == UnitType.AntiTank && u.IsHeavy)
                return true;
        }
        return false;
    }
    public bool HasRecon() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].Symbol == UnitSymbol.Recon)
                return true;
        }
        return false;
    }

    public bool HasArtillery() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].TypeOfUnit == UnitType.Artillery)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Requires a group; true when either unit is the group's HQUnit.
    /// </summary>
    public bool HasHQ() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Grp != null) {
                if (this.Grp.HQUnit == this.Units[i])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks one type by priority Tank, Infantry, AntiTank, Artillery, so a tank with infantry
    /// reports Tank; an empty stack or one holding only other types reports None.
    /// </summary>
    public UnitType GetUnitType() {
        bool hasTank = false;
        bool hasAntiTank = false;
        bool hasInfantry = false;
        bool hasArtillery = false;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            if (unit.TypeOfUnit == UnitType.Tank)
                hasTank = true;
            else if (unit.TypeOfUnit == UnitType.Infantry)
                hasInfantry = true;
            else if (unit.TypeOfUnit == UnitType.AntiTank)
                hasAntiTank = true;
            else if (unit.TypeOfUnit == UnitType.Artillery)
                hasArtillery = true;
        }

        if (hasTank)
            return UnitType.Tank;
        else if (hasInfantry)
            return UnitType.Infantry;
        else if (hasAntiTank)
            return UnitType.AntiTank;
        else if (hasArtillery)
            return UnitType.Artillery;
        else
            return UnitType.None;
    }

    /// <summary>
    /// Hardness is per unit; a mixed stack is both soft and hard, an empty one neither.
    /// </summary>
    public bool HasSoft() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (!this.Units[i].IsHard)
                return true;
        }
        return false;
    }

    public bool HasHard() {
        for (int i = 0; i < this.Units.Count; i++) {
            if (this.Units[i].IsHard)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each Alone* check ignores artillery and other types: a tank with artillery still counts as
    /// AloneTank, while a tank with infantry does not.
    /// </summary>
    public bool AloneTank() {
        if (this.HasTank() && !this.HasInfantry() && !this.HasAntiTank())
            return true;
        return false;
    }
    public bool AloneInfantry() {
        if (this.HasInfantry() && !this.HasAntiTank() && !this.HasTank())
            return true;
        return false;
    }
    public bool AloneAntiTank() {
        if (this.HasAntiTank() && !this.HasTank() && !this.HasInfantry())
            return true;
        return false;
    }

    #region Private
    /// <summary>
    /// Recomputes the stack-level fields from its units and reports an occasional update. Fields
    /// are reset first, so an empty stack ends with defaults: not Axis, no country, movement factor
    /// 100, no symbol, empty name, attached, default fire mode. The first unit's detached flag and
    /// fire mode become the stack's and are written back onto every unit. Side and country end as
    /// those of the last unit, e.g. [Italy, Germany] gives Germany and [Germany, Italy] gives
    /// Italy; movement factor is the minimum, the symbol is combined pairwise and names are joined
    /// with '+'.
    /// </summary>
    public void UpdateData() {
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_StackOccasional, StackId);
        this.IsAxis = false;
        this.Country = UnitCountry.None;

        this.MovementFactor = 100;

        this.Symbol = UnitSymbol.None;
        this.UnitName = "";

        this.IsDetached = false;
        this.FireMode = FireModeType.Default;
        if (this.Units.Count > 0) {
            this.IsDetached = this.Units[0].IsDetached;
            this.FireMode = this.Units[0].FireMode;
        }

        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            this.IsAxis = unit.IsAxis;
            if (this.Country == UnitCountry.Italy && unit.Country == UnitCountry.Germany)
                this.Country = UnitCountry.Germany;
            else
                this.Country = unit.Country;

            this.MovementFactor = Mathf.Min(this.MovementFactor, unit.MovementFactor);


            this.Symbol = GetUnitSymbol(this.Symbol, unit.Symbol);

            this.UnitName = this.UnitName + unit.UnitNameShort + "+";

            unit.IsDetached = this.IsDetached;
            unit.FireMode = this.FireMode;
        }
        // Drops the trailing '+': "A+B+" becomes "A+B". With no units the name stays empty.
        if (this.UnitName.Length > 1)
            this.UnitName = this.UnitName.Substring(0, this.UnitName.Length - 1);
    }

    /// <summary>
    /// Both icons turn off when GetVisibility hides the stack; otherwise only the icon of the
    /// stack's side shows.
    /// </summary>
    private void UpdateMinimapIcons() {
        bool visible = this.GetVisibility();
        this._UI_MinimapAX.SetActive(this.IsAxis && visible);
        this._UI_MinimapAL.SetActive(!this.IsAxis && visible);
    }

    /// <summary>
    /// For the active camera view only, places the root of that UI variant at the stack's screen
    /// point and eases its LerpTransform toward the target offset. Screen coordinates are shifted
    /// by half the screen size, so the screen centre maps to local 0. Counter and model scale with
    /// UnitScale divided by the camera's orthographic size, e.g. 10 / 20 gives 0.5, while the
    /// strategic UI uses a fixed UnitScale / 2. Easing uses a 0.2 second smooth time unless
    /// JumpPosition asks for a snap.
    /// </summary>
    private void UpdateDynamicUI() {

        if (CameraController.IsCounterView) {
            Vector3 stackCenter = GameGlobal.Camera.WorldToScreenPoint(this.transform.position);
            stackCenter = new Vector3(stackCenter.x - Screen.width / 2f, stackCenter.y - Screen.height / 2f);
            _UI_CounterUIRect.localPosition = stackCenter;
            float uiScale = GameGlobal.UnitScale / GameGlobal.Camera.orthographicSize;
            _UI_CounterUIRect.localScale = new Vector3(uiScale, uiScale, 1);

            Vector3 position = this.GetCounterUIPosition();
            if (JumpPosition) {
                this._UI_CounterLerpTransform.localPosition = position;
            } else {
                this._UI_CounterLerpTransform.localPosition =
                    Util.SmoothDampSnapped(this._UI_CounterLerpTransform.localPosition, position, ref this.CounterPositionVelocity, 0.2f, float.MaxValue, 1);
            }
        }

        if (CameraController.IsModelView) {
            Vector3 stackCenter = GameGlobal.Camera.WorldToScreenPoint(this.transform.position);
            stackCenter = new Vector3(stackCenter.x - Screen.width / 2f, stackCenter.y - Screen.height / 2f);
            _UI_ModelUIRect.localPosition = stackCenter;
            float uiScale = GameGlobal.UnitScale / GameGlobal.Camera.orthographicSize;
            _UI_ModelUIRect.localScale = new Vector3(uiScale, uiScale, 1);

            Vector3 position = this.GetModelUIPosition();
            if (JumpPosition) {
                this._UI_ModelLerpTransform.localPosition = position;
            } else {
                this._UI_ModelLerpTransform.localPosition =
                    Util.SmoothDampSnapped(this._UI_ModelLerpTransform.localPosition, position, ref this.ModelPositionVelocity, 0.2f, float.MaxValue, 1);
            }
        }

        if (CameraController.IsStratView) {
            Vector3 stackCenter = GameGlobal.Camera.WorldToScreenPoint(this.transform.position);
            stackCenter = new Vector3(stackCenter.x - Screen.width / 2f, stackCenter.y - Screen.height / 2f);
            _UI_StratUIRect.localPosition = stackCenter;
            float uiScale = GameGlobal.UnitScale / 2;
            _UI_StratUIRect.localScale = new Vector3(uiScale, uiScale, 1);

            if (JumpPosition) {
                this._UI_StratLerpTransform.localPosition = Vector3.zero;
            } else {
                this._UI_StratLerpTransform.localPosition =
                    Util.SmoothDampSnapped(this._UI_StratLerpTransform.localPosition, Vector3.zero, ref this.StratPositionVelocity, 0.2f, float.MaxValue, 1);
            }
        }

        // The jump is consumed only after all views were handled, and the velocities are zeroed so
        // the next eased move starts from rest.
        if (JumpPosition) {
            JumpPosition = false;
            CounterPositionVelocity = Vector3.zero;
            ModelPositionVelocity = Vector3.zero;
            StratPositionVelocity = Vector3.zero;
        }

        // Runs after this frame's velocities are known, since they decide the pixel-perfect flag.
        this.UpdatePixelPerfect();
    }

    /// <summary>
    /// Target offset of the counter: CounterDelta moves it left and up, and a two-unit stack adds 4
    /// more on each axis. Example: delta 8 with two units gives (-12, 12).
    /// </summary>
    private Vector3 GetCounterUIPosition() {
        Vector3 lerpPosition = Vector3.zero;

        lerpPosition.x -= this.CounterDelta;
        lerpPosition.y += this.CounterDelta;
        if (this.UnitCount > 1) {
            lerpPosition.x -= 4;
            lerpPosition.y += 4;
        }
        return lerpPosition;
    }

    /// <summary>
    /// Same rule as the counter, using ModelDelta.
    /// </summary>
    private Vector3 GetModelUIPosition() {
        Vector3 lerpPosition = Vector3.zero;

        lerpPosition.x -= this.ModelDelta;
        lerpPosition.y += this.ModelDelta;
        if (this.UnitCount > 1) {
            lerpPosition.x -= 4;
            lerpPosition.y += 4;
        }

        return lerpPosition;
    }

    /// <summary>
    /// Snaps the counter UI to its target and stops any easing; the model and strategic versions
    /// below do the same for their variants.
    /// </summary>
    public void ResetCounterUIPosition() {
        this.CounterPositionVelocity = Vector3.zero;
        this._UI_CounterLerpTransform.localPosition = this.GetCounterUIPosition();
    }

    public void ResetModelUIPosition() {
        this.ModelPositionVelocity = Vector3.zero;
        this._UI_ModelLerpTransform.localPosition = this.GetModelUIPosition();
    }

    public void ResetStratUIPosition() {
        this.StratPositionVelocity = Vector3.zero;
        this._UI_StratLerpTransform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Refreshes the slow-changing UI at most about every 0.4 to 0.7 seconds per stack; the random
    /// part spreads the redraws of many stacks over different frames. fullUpdate draws all three
    /// variants regardless of the current view but still obeys the throttle. Nothing is drawn for
    /// an empty stack, yet the combat bar and the multiplayer position check still run.
    /// </summary>
    private void UpdateStaticUI(bool fullUpdate) {

        if(Time.fixedTime < UI_NextRedrawTime) {
            return;
        }

        Unit topUnit, botUnit;
        // The top unit supplies the symbol, strength and factors; the bottom unit only tints the
        // second background.
        this.GetTopUnit(this.Units, out topUnit, out botUnit);

        if (fullUpdate || CameraController.IsCounterView) {
            if (topUnit != null) {
                this.UpdateCounter(topUnit, botUnit);
            }
        }

        if (fullUpdate || CameraController.IsModelView) {
            if (topUnit != null) {
                this.UpdateModel(topUnit, botUnit);
            }
        }

        if (fullUpdate || CameraController.IsStratView) {
            if (topUnit != null) {
                _UI_StratSprite.sprite = this.GetSymbolSprite(topUnit);
            }
        }

        this.UpdateCombatBar();

        // In multiplayer, any unit whose hex differs from the stack's is moved to the stack's hex
        // and position, and counters are re-laid out in the hexes involved; when several units
        // differ, only the last one's old hex is re-laid out.
        if (ScenarioData.IsMultiplayer()) {
            bool changedPositionFlag = false;
            HexCoordinates oldHex = GameGlobal.NullHex;
            HexCoordinates newHex = GameGlobal.NullHex;

            foreach (Unit unit in this.Units) {
                if (unit.Hex.Equals(this.HexCoord) == false) {
                    changedPositionFlag = true;
                    oldHex = unit.Hex;
                    newHex = this.HexCoord;
                    unit.SetPosition(this.HexCoord, this.transform.position);
                }
            }

            if (changedPositionFlag) {
                UnitModel.ResetModelsCountersInHex(oldHex, true, true);
                UnitModel.ResetModelsCountersInHex(newHex, true, true);
            }
        }

        this.UI_NextRedrawTime = Time.fixedTime + 0.4f + UnityEngine.Random.Range(0f, 0.3f);
    }

    /// <summary>
    /// Fills the counter view from the top unit. It reads Grp.Code, so the stack is expected to
    /// belong to a group whenever it has a unit. Own-side units (per Util.IsAxisOrScenarioEditor)
    /// show supply bars instead of the name when supplies are shown. Morale, artillery count, HQ,
    /// link, low-fuel, low-ammo, truck and fire-mode icons are limited to own-side units, while
    /// lock, disorganized, no-fuel and no-ammo icons show for both sides.
    /// </summary>
    private void UpdateCounter(Unit unit, Unit unit2) {
        this._UI_Counter_GroupHeader.color = Group.GetParentColor(this.Grp.Code);
        this._UI_Counter_GroupHeader2.color = Group.GetParentColor(this.Grp.Code);

        if (GameGlobal.GameManager.ShowSupplies && Util.IsAxisOrScenarioEditor(unit.IsAxis)) {
            this.UpdateCounterSupplyData(unit, Group.GetParentFontColor(this.Grp.Code));

            this._UI_Counter_UnitData.SetActive(false);
            this._UI_Counter_SupplyData.SetActive(true);
        } else {
            this._UI_Counter_UnitName.text = "<color=" + Group.GetParentFontColor(this.Grp.Code) + ">" + unit.UnitNameShort;
            this._UI_Counter_UnitData.SetActive(true);
            this._UI_Counter_SupplyData.SetActive(false);
        }


        // Each image is switched by its own condition; a combination with no matching condition,
        // such as a British tank whose Model is neither Default, Matilda nor Sherman, shows no
        // symbol.
        this._UI_Counter_BritA.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Counter_BritAT.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && !unit.IsHeavy);
        this._UI_Counter_BritHvyAT.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && unit.IsHeavy);
        this._UI_Counter_BritI.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Counter_BritRecon.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Recon);
        this._UI_Counter_BritT.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.Model == ModelType.Default);
        this._UI_Counter_BritMatilda.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.Model == ModelType.Matilda);
        this._UI_Counter_BritSherman.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.Model == ModelType.Sherman);

        this._UI_Counter_GerA.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Counter_GerAT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.AntiTankMot && !unit.IsHeavy);
        this._UI_Counter_GerHvyAT.SetActive(unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && unit.IsHeavy);
        this._UI_Counter_GerI.SetActive(unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Counter_GerMechAT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.AntiTankMech && !unit.IsHeavy);
        this._UI_Counter_GerRecon.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Recon);
        this._UI_Counter_GerT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank && !unit.IsHeavy);
        this._UI_Counter_GerHvyT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank && unit.IsHeavy);

        this._UI_Counter_ItaA.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Counter_ItaAT.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech));
        this._UI_Counter_ItaI.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Counter_ItaRecon.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Recon);
        this._UI_Counter_ItaT.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Tank);

        this._UI_Counter_BackImage2.SetActive(unit2 != null);
        this._UI_Counter_BritBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Britain);
        this._UI_Counter_GerBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Germany);
        this._UI_Counter_ItaBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Italy);

        // The morale bar appears on own-side stacks; for the other side a routed top unit is
        // marked by the enemy-routed bar instead.
        this._UI_Counter_MoraleBar.SetActive(Util.IsAxisOrScenarioEditor(this.IsAxis));
        this._UI_Counter_EnemyRoutedBar.SetActive(!Util.IsAxisOrScenarioEditor(this.IsAxis) && unit.InRout);

        if (Util.IsAxisOrScenarioEditor(unit.IsAxis))
            this.UpdateCounterMoraleBar(unit);

        this._UI_Counter_Strength.text = unit.Strength.ToString();
        this._UI_Counter_StrengthOutline.text = unit.Strength.ToString();

        // The strike count is coloured by state, checked in the order Firing, Unable, Reloading,
        // Used, idle; the outline activated is white behind the green and black cases and black
        // behind the grey, yellow and white ones.
        if (Util.IsAxisOrScenarioEditor(unit.IsAxis) && unit.TypeOfUnit == UnitType.Artillery) {
            string color = "";
            if (unit.Firing) {
                color = "<color=#007800>";
                this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(true);
                this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(false);
            } else if (unit.Unable) {
                color = "<color=#B4B4B4>";
                this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(true);
            } else if (unit.Reloading) {
                color = "<color=#FFD714>";
                this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(true);
            } else if (unit.Used) {
                color = "<color=#FFFFFF>";
                this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(true);
            } else {
                color = "<color=#000000>";
                this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(true);
                this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(false);
            }
            this._UI_Counter_ArtilleryOutlineWhite.text = unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Counter_ArtilleryOutlineBlack.text = unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Counter_Artillery.text = color + unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Counter_ArtilleryGO.SetActive(true);
        } else {
            this._UI_Counter_ArtilleryGO.SetActive(false);
            this._UI_Counter_ArtilleryOutlineBlackGO.SetActive(false);
            this._UI_Counter_ArtilleryOutlineWhiteGO.SetActive(false);
        }

        // Factor line in rich text: a first value, a raised smaller second value, then defence and
        // movement separated by dashes. For artillery the first two are FP_Modified and Range with
        // the second in black; otherwise AFs_Modified and AFh_Modified with the second in red.
        // Defence is red for hard units and black otherwise; movement is blue for Foot, red for
        // Mech and black otherwise. Example: a hard Mech unit with 6, 4, 5 and 8 reads 6, a raised
        // red 4, then a red 5 and a red 8.
        this._UI_Counter_Factors.text = ((unit.TypeOfUnit == UnitType.Artillery) ? unit.FP_Modified : unit.AFs_Modified) + "<color="
            + ((unit.TypeOfUnit == UnitType.Artillery) ? "black" : "red") + "><voffset=0.3em><size=56>"
            + ((unit.TypeOfUnit == UnitType.Artillery) ? unit.Range : unit.AFh_Modified) + "</size></voffset></color>-<color="
            + ((unit.IsHard) ? "red" : "black") + ">" + unit.DF_Modified + "</color>-<color="
            + ((unit.Movement == MovementType.Foot) ? "blue" : (unit.Movement == MovementType.Mech) ? "red" : "black")
            + ">" + unit.MovementFactor + "</color>";


        bool isHQ = (this.Grp != null && this.Grp.HQUnit == unit && Util.IsAxisOrScenarioEditor(unit.IsAxis));
        this._UI_Counter_HQ.SetActive(isHQ);

        bool hqFar = unit.ParentStack != null && unit.ParentStack.IsNearHQ == false && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_HQFar.SetActive(hqFar);

        bool unitDetached = unit.IsDetached && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_LinkIcon.SetActive(unitDetached);

        bool unitLock = this.Grp != null && this.Grp.IsLocked;
        this._UI_Counter_LockIcon.SetActive(unitLock);

        bool unitDisorganized = unit.Disorganized;
        this._UI_Counter_DisorganizedIcon.SetActive(unitDisorganized);

        bool unitFuelLow = unit.FuelLow && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_FuelLow.SetActive(unitFuelLow);
        bool unitFuelNo = unit.FuelNo;
        this._UI_Counter_FuelNo.SetActive(unitFuelNo);

        bool unitAmmoLow = unit.AmmoLow && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_AmmoLow.SetActive(unitAmmoLow);
        bool unitAmmoNo = unit.AmmoNo;
        this._UI_Counter_AmmoNo.SetActive(unitAmmoNo);

        bool unitSupplyBoost = unit.SupplyBoost && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_Truck.SetActive(unitSupplyBoost);

        bool unitFireModeAlways = unit.FireMode == FireModeType.FireAlways && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_FireModeAlways.SetActive(unitFireModeAlways);
        bool unitFireModeActive = unit.FireMode == FireModeType.FireActive && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_FireModeActive.SetActive(unitFireModeActive);
        bool unitFireModeHoldFire = unit.FireMode == FireModeType.HoldFire && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Counter_FireModeHold.SetActive(unitFireModeHoldFire);

        //set position of icons
        int iconCount = 0;
        // Icons after the HQ slot form one row; with more than four of them the spacing shrinks
        // from 48 to 36. Example: HQ, lock, low fuel and a fire mode give three icons at spacing
        // 48, placed at 48, 96 and 144 because the HQ icon takes position 0.
        if (unitLock) { iconCount++; }
        if (unitDetached) { iconCount++; }
        if (unitDisorganized) { iconCount++; }
        if (unitFuelLow || unitFuelNo) { iconCount++; }
        if (unitAmmoLow || unitAmmoNo) { iconCount++; }
        if (unitSupplyBoost) { iconCount++; }
        if (unitFireModeAlways || unitFireModeActive || unitFireModeHoldFire) { iconCount++; }
        int step = (iconCount > 4 ? 36 : 48);

        float position = 0;
        if (isHQ || hqFar) { position += step; }
        if (unitLock) {
            this._UI_Counter_LockIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitDetached) {
            this._UI_Counter_LinkIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitDisorganized) {
            this._UI_Counter_DisorganizedIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitFuelLow || unitFuelNo) {
            this._UI_Counter_FuelIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitAmmoLow || unitAmmoNo) {
            this._UI_Counter_AmmoIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitSupplyBoost) {
            this._UI_Counter_TruckIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
        if (unitFireModeAlways || unitFireModeActive || unitFireModeHoldFire) {
            this._UI_Counter_FireModeIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
        }
    }

    /// <summary>
    /// Bar heights are 4 units per supply point, rounded up; the back is two points taller than the
    /// maximum for the unit's symbol. Example: fuel 3.2 with maximum 5 gives a front of 16 and a
    /// back of 28. The ETA/RTT text uses the group's font colour.
    /// </summary>
    private void UpdateCounterSupplyData(Unit unit, string fontColor) {

        int visualFuel = Mathf.CeilToInt(unit.SupplyFuel);
        int visualFuelMax = Mathf.CeilToInt(SupplyManager.GetSupplyFuelMax(unit.Symbol)) + 2;
        this._UI_Counter_SupplyFuelFront.sizeDelta = new Vector2(16, visualFuel * 4);
        this._UI_Counter_SupplyFuelBack.sizeDelta = new Vector2(24, visualFuelMax * 4);

        int visualAmmo = Mathf.CeilToInt(unit.SupplyAmmo);
        int visualAmmoMax = Mathf.CeilToInt(SupplyManager.GetSupplyAmmoMax(unit.Symbol)) + 2;
        this._UI_Counter_SupplyAmmoFront.sizeDelta = new Vector2(16, visualAmmo * 4);
        this._UI_Counter_SupplyAmmoBack.sizeDelta = new Vector2(24, visualAmmoMax * 4);

        string etaString, rttString;
        GetEtaRttText(unit, out etaString, out rttString);
        this._UI_Counter_SupplyResupplyTime.text = "<color=" + fontColor + ">" + etaString + "<size=32>/" + rttString;
    }

    /// <summary>
    /// Both values are whole hours, rounded up: RTT from SupplyRTT, ETA from the seconds left until
    /// ResupplyETA divided by 3600. ETA is clamped to 0..RTT, and either value of 100 or more is
    /// shown as "-". Example: 7200 seconds left with SupplyRTT 3.4 gives ETA 2 and RTT 4; an ETA
    /// already passed gives 0.
    /// </summary>
    public static void GetEtaRttText(Unit unit, out string etaString, out string rttString) {
        int rtt = Mathf.CeilToInt(unit.SupplyRTT);
        int eta = Mathf.CeilToInt((unit.ResupplyETA - GameGlobal.GameTimeElapsed) / 3600f);

        if (eta > rtt)
            eta = rtt;
        else if (eta < 0)
            eta = 0;

        etaString = eta < 100 ? eta.ToString() : "-";
        rttString = rtt < 100 ? rtt.ToString() : "-";
    }

    /// <summary>
    /// Colours are assigned only when they differ. Widths use 50 cells per 150 morale at 4 units
    /// per cell, and the back adds two cells. Example: MoraleMax 100 gives ceil(33.3) + 2 = 36
    /// cells, width 144; Morale 60 gives 20 cells, width 80.
    /// </summary>
    private void UpdateCounterMoraleBar(Unit unit) {
        Color backFillColor = unit.InRout ? Color_Crvena : Color.black;
        Color frontFillColor = unit.InRout ? Color.white : Color_Zelena;

        if (this._UI_Counter_MoraleBarBackImage.color.Equals(backFillColor) == false)
            this._UI_Counter_MoraleBarBackImage.color = backFillColor;
        if (this._UI_Counter_MoraleBarFrontImage.color.Equals(frontFillColor) == false)
            this._UI_Counter_MoraleBarFrontImage.color = frontFillColor;

        int backSize = Mathf.CeilToInt(50 * unit.MoraleMax / 150f) + 2;
        int frontSize = Mathf.CeilToInt(50 * unit.Morale / 150f);

        this._UI_Counter_MoraleBarBackRectTransform.sizeDelta = new Vector2(4 * backSize, 24);
        this._UI_Counter_MoraleBarFrontRectTransform.sizeDelta = new Vector2(4 * frontSize, 16);
    }

    /// <summary>
    /// Model-view counterpart of UpdateCounter with the same group, side and icon rules. It has no
    /// name text, British tanks use BritT for Default models and BritHvyT for heavy ones, and the
    /// icon row uses a fixed 24 spacing with at most three icons positioned after the HQ slot.
    /// </summary>
    private void UpdateModel(Unit unit, Unit unit2) {
        this._UI_Model_GroupHeader.color = Group.GetParentColor(this.Grp.Code);
        this._UI_Model_GroupHeader2.color = Group.GetParentColor(this.Grp.Code);

        if (GameGlobal.GameManager.ShowSupplies && Util.IsAxisOrScenarioEditor(unit.IsAxis)) {
            this.UpdateModelSupplyData(unit);

            this._UI_Model_UnitData.SetActive(false);
            this._UI_Model_SupplyData.SetActive(true);
        } else {

            this._UI_Model_UnitData.SetActive(true);
            this._UI_Model_SupplyData.SetActive(false);
        }

        this._UI_Model_BritA.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Model_BritAT.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && !unit.IsHeavy);
        this._UI_Model_BritHvyAT.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && unit.IsHeavy);
        this._UI_Model_BritI.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Model_BritRecon.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Recon);
        this._UI_Model_BritT.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.Model == ModelType.Default);
        // Heavy British tanks are chosen by IsHeavy here, not by Model as in the counter view.
        this._UI_Model_BritHvyT.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.IsHeavy);

        this._UI_Model_GerA.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Model_GerAT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.AntiTankMot && !unit.IsHeavy);
        this._UI_Model_GerHvyAT.SetActive(unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) && unit.IsHeavy);
        this._UI_Model_GerI.SetActive(unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Model_GerMechAT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.AntiTankMech && !unit.IsHeavy);
        this._UI_Model_GerRecon.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Recon);
        this._UI_Model_GerT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank && !unit.IsHeavy);
        this._UI_Model_GerHvyT.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank && unit.IsHeavy);

        this._UI_Model_ItaA.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Artillery);
        this._UI_Model_ItaAT.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech));
        this._UI_Model_ItaI.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        this._UI_Model_ItaRecon.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Recon);
        this._UI_Model_ItaT.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Tank);

        this._UI_Model_BackImage2.SetActive(unit2 != null);
        this._UI_Model_BritBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Britain);
        this._UI_Model_GerBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Germany);
        this._UI_Model_ItaBack2.SetActive(unit2 != null && unit2.Country == UnitCountry.Italy);

        this._UI_Model_MoraleBar.SetActive(Util.IsAxisOrScenarioEditor(this.IsAxis));
        this._UI_Model_EnemyRoutedBar.SetActive(!Util.IsAxisOrScenarioEditor(this.IsAxis) && unit.InRout);

        if (Util.IsAxisOrScenarioEditor(unit.IsAxis))
            this.UpdateModelMoraleBar(unit);

        this._UI_Model_Strength.text = unit.Strength.ToString();
        this._UI_Model_StrengthOutline.text = unit.Strength.ToString();

        if (Util.IsAxisOrScenarioEditor(unit.IsAxis) && unit.TypeOfUnit == UnitType.Artillery) {
            string color = "";
            if (unit.Firing) {
                color = "<color=#007800>";
                this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(true);
                this._UI_Model_ArtilleryOutlineBlackGO.SetActive(false);
            } else if (unit.Unable) {
                color = "<color=#B4B4B4>";
                this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Model_ArtilleryOutlineBlackGO.SetActive(true);
            } else if (unit.Reloading) {
                color = "<color=#FFD714>";
                this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Model_ArtilleryOutlineBlackGO.SetActive(true);
            } else if (unit.Used) {
                color = "<color=#FFFFFF>";
                this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(false);
                this._UI_Model_ArtilleryOutlineBlackGO.SetActive(true);
            } else {
                color = "<color=#000000>";
                this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(true);
                this._UI_Model_ArtilleryOutlineBlackGO.SetActive(false);
            }
            this._UI_Model_ArtilleryOutlineWhite.text = unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Model_ArtilleryOutlineBlack.text = unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Model_Artillery.text = color + unit.ArtilleryStrikeAvailable.ToString();
            this._UI_Model_ArtilleryGO.SetActive(true);
        } else {
            this._UI_Model_ArtilleryGO.SetActive(false);
            this._UI_Model_ArtilleryOutlineBlackGO.SetActive(false);
            this._UI_Model_ArtilleryOutlineWhiteGO.SetActive(false);
        }


        this._UI_Model_Factors.text = ((unit.TypeOfUnit == UnitType.Artillery) ? unit.FP_Modified : unit.AFs_Modified) + "<color="
            + ((unit.TypeOfUnit == UnitType.Artillery) ? "black" : "red") + "><voffset=0.3em><size=56>"
            + ((unit.TypeOfUnit == UnitType.Artillery) ? unit.Range : unit.AFh_Modified) + "</size></voffset></color>-<color="
            + ((unit.IsHard) ? "red" : "black") + ">" + unit.DF_Modified + "</color>-<color="
            + ((unit.Movement == MovementType.Foot) ? "blue" : (unit.Movement == MovementType.Mech) ? "red" : "black")
            + ">" + unit.MovementFactor + "</color>";


        bool isHQ = (this.Grp != null && this.Grp.HQUnit == unit && Util.IsAxisOrScenarioEditor(unit.IsAxis));
        this._UI_Model_HQ.SetActive(isHQ);

        bool hqFar = unit.ParentStack != null && unit.ParentStack.IsNearHQ == false && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_HQFar.SetActive(hqFar);

        bool unitDetached = unit.IsDetached && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_LinkIcon.SetActive(unitDetached);

        bool unitLock = this.Grp != null && this.Grp.IsLocked;
        this._UI_Model_LockIcon.SetActive(unitLock);

        bool unitDisorganized = unit.Disorganized;
        this._UI_Model_DisorganizedIcon.SetActive(unitDisorganized);

        bool unitFuelLow = unit.FuelLow && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_FuelLow.SetActive(unitFuelLow);
        bool unitFuelNo = unit.FuelNo;
        this._UI_Model_FuelNo.SetActive(unitFuelNo);

        bool unitAmmoLow = unit.AmmoLow && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_AmmoLow.SetActive(unitAmmoLow);
        bool unitAmmoNo = unit.AmmoNo;
        this._UI_Model_AmmoNo.SetActive(unitAmmoNo);

        bool unitSupplyBoost = unit.SupplyBoost && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_Truck.SetActive(unitSupplyBoost);

        bool unitFireModeAlways = unit.FireMode == FireModeType.FireAlways && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_FireModeAlways.SetActive(unitFireModeAlways);
        bool unitFireModeActive = unit.FireMode == FireModeType.FireActive && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_FireModeActive.SetActive(unitFireModeActive);
        bool unitFireModeHoldFire = unit.FireMode == FireModeType.HoldFire && Util.IsAxisOrScenarioEditor(unit.IsAxis);
        this._UI_Model_FireModeHold.SetActive(unitFireModeHoldFire);

        //set position of icons
        int iconCount = 0;
        // Only the first three icons that apply, in the order lock, link, disorganized, fuel,
        // ammo, truck, fire mode, receive positions; iconCount counts those placed.
        float step = 24;

        float position = 0;
        if (isHQ || hqFar) { position += step; }
        if (iconCount < 3 && unitLock) {
            this._UI_Model_LockIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && unitDetached) {
            this._UI_Model_LinkIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && unitDisorganized) {
            this._UI_Model_DisorganizedIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && (unitFuelLow || unitFuelNo)) {
            this._UI_Model_FuelIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && (unitAmmoLow || unitAmmoNo)) {
            this._UI_Model_AmmoIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && unitSupplyBoost) {
            this._UI_Model_TruckIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
        if (iconCount < 3 && (unitFireModeAlways || unitFireModeActive || unitFireModeHoldFire)) {
            this._UI_Model_FireModeIconTransform.anchoredPosition = new Vector3(position, 0);
            position += step;
            iconCount++;
        }
    }

    /// <summary>
    /// Same bar rule as UpdateCounterSupplyData, with the ETA/RTT text fixed to black.
    /// </summary>
    private void UpdateModelSupplyData(Unit unit) {

        int visualFuel = Mathf.CeilToInt(unit.SupplyFuel);
        int visualFuelMax = Mathf.CeilToInt(SupplyManager.GetSupplyFuelMax(unit.Symbol)) + 2;
        this._UI_Model_SupplyFuelFront.sizeDelta = new Vector2(16, visualFuel * 4);
        this._UI_Model_SupplyFuelBack.sizeDelta = new Vector2(24, visualFuelMax * 4);

        int visualAmmo = Mathf.CeilToInt(unit.SupplyAmmo);
        int visualAmmoMax = Mathf.CeilToInt(SupplyManager.GetSupplyAmmoMax(unit.Symbol)) + 2;
        this._UI_Model_SupplyAmmoFront.sizeDelta = new Vector2(16, visualAmmo * 4);
        this._UI_Model_SupplyAmmoBack.sizeDelta = new Vector2(24, visualAmmoMax * 4);

        string etaString, rttString;
        GetEtaRttText(unit, out etaString, out rttString);
        this._UI_Model_SupplyResupplyTime.text = "<color=black>" + etaString + "<size=32>/" + rttString;
    }

    /// <summary>
    /// Same colour and width rules as UpdateCounterMoraleBar, applied to the model-view bar.
    /// </summary>
    private void UpdateModelMoraleBar(Unit unit) {
        Color backFillColor = unit.InRout ? Color_Crvena : Color.black;
        Color frontFillColor = unit.InRout ? Color.white : Color_Zelena;

        if (this._UI_Model_MoraleBarBackImage.color.Equals(backFillColor) == false)
            this._UI_Model_MoraleBarBackImage.color = backFillColor;
        if (this._UI_Model_MoraleBarFrontImage.color.Equals(frontFillColor) == false)
            this._UI_Model_MoraleBarFrontImage.color = frontFillColor;

        int backSize = Mathf.CeilToInt(50 * unit.MoraleMax / 150f) + 2;
        int frontSize = Mathf.CeilToInt(50 * unit.Morale / 150f);

        this._UI_Model_MoraleBarBackRectTransform.sizeDelta = new Vector2(4 * backSize, 24);
        this._UI_Model_MoraleBarFrontRectTransform.sizeDelta = new Vector2(4 * frontSize, 16);
    }

    /// <summary>
    /// With a target, one bar is shown, indexed by the morale box count of the summed MoraleLoss in
    /// TargetLosses and turned toward the target hex; every other bar is hidden. Without a target
    /// all bars are hidden. Visibility of the bar group itself is handled by UpdateVisibility.
    /// </summary>
    private void UpdateCombatBar() {
        if (this.Target != null) {
            float lossSum = 0;
            float moraleSum = 0;
            for (int i = 0; i < this.TargetLosses.Count; i++) {
                CombatData data = this.TargetLosses[i];
                lossSum += data.Loss;
                moraleSum += data.MoraleLoss;
            }

            int moraleBoxCount = GetMoraleBoxCount(moraleSum, true);
            // The rotation is (2 - direction) * 60 degrees about the view axis: direction 2 gives
            // 0, direction 0 gives 120, direction 5 gives -180.
            int direction = Util.GetHexDirectionAdjacent(this.HexCoord, this.Target.HexCoord);

            for (int i = 0; i <= 11; i++) {
                bool isActive = moraleBoxCount == i;
                if (isActive) {
                    this._CombatBarList[i].transform.SetPositionAndRotation(this._CombatBarList[i].transform.position, Quaternion.AngleAxis((2 - direction) * 60f, Vector3.forward));
                }
                // SetActive is called only on a change.
                if (this._CombatBarList[i].activeSelf != isActive)
                    this._CombatBarList[i].SetActive(isActive);
            }
            return;
        }

        for (int i = 0; i <= 11; i++) {
            if (this._CombatBarList[i].activeSelf)
                this._CombatBarList[i].SetActive(false);
        }
    }

    /// <summary>
    /// Converts a morale loss into a bar index from 0 to 11. With multiplyMorale the loss is first
    /// multiplied by 3600; the result is divided by 5, lowered by 0.25 and rounded up. Example:
    /// 0.005 x 3600 = 18, 18 / 5 - 0.25 = 3.35, rounded up to 4. A loss of 0 gives ceil(-0.25) = 0,
    /// and large losses stop at 11.
    /// </summary>
    static public int GetMoraleBoxCount(float moraleLoss, bool multiplyMorale) {
        int moraleBox = Mathf.CeilToInt((multiplyMorale ? moraleLoss * 3600f : moraleLoss) / 5f - .25f);
        if (moraleBox < 0)
            moraleBox = 0;
        else if (moraleBox > 11)
            moraleBox = 11;
        return moraleBox;
    }

    /// <summary>
    /// Applies GetVisibility and the camera view to every UI part, model sprites, movement
    /// animations and the move sound, using the cached flags so each SetActive or renderer loop
    /// runs only on change; forceUpdate re-applies sprites and animations regardless. The combat
    /// bar group shows for a visible stack when the setting is Always, when it is OnShowAll and all
    /// are shown, when the stack is selected or hovered, when it is the current order target, or
    /// under HoverSelectFull when its target is selected or hovered.
    /// </summary>
    public void UpdateVisibility(bool forceUpdate) {

        bool show = this.GetVisibility();

        StackList stackList = GameGlobal.GameManager.GetSelectedHoverStacks();
        bool visibleCombatBar = show && (
            (GameGlobal.ShowCombatBar == CombatBarType.Always ||
            (GameGlobal.ShowCombatBar == CombatBarType.OnShowAll && GameGlobal.GameManager.ShowAll) ||
            (stackList.Contains(this)) ||
            (GameGlobal.GameManager._orderTarget != null && GameGlobal.GameManager._orderTarget is Stack && (Stack)GameGlobal.GameManager._orderTarget == this) ||
            (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectFull && stackList.Contains(this.Target))
            ));

        if (this._visibleCombatBars != visibleCombatBar) {
            this._UI_CombatBars.SetActive(visibleCombatBar);
            this._visibleCombatBars = visibleCombatBar;
        }


        if (this._visibleStackCanvas != show) {
            this._UI_StackCanvasGameObject.SetActive(show);
            this._visibleStackCanvas = show;
        }

        if (this._visibleCounterUI != (show && CameraController.IsCounterView)) {
            this._UI_CounterUI.SetActive(show && CameraController.IsCounterView);
            this._visibleCounterUI = show && CameraController.IsCounterView;
        }

        if (this._visibleModelUI != (show && CameraController.IsModelView)) {
            this._UI_ModelUI.SetActive(show && CameraController.IsModelView);
            this._visibleModelUI = show && CameraController.IsModelView;
        }

        if (this._visibleStratUI != (show && CameraController.IsStratView)) {
            this._UI_StratUI.SetActive(show && CameraController.IsStratView);
            this._visibleStratUI = show && CameraController.IsStratView;
        }

        if (this._visibleStratRout != (show && CameraController.IsStratView && this.InRout)) {
            this._UI_StratRout.SetActive(show && CameraController.IsStratView && this.InRout);
            this._visibleStratRout = show && CameraController.IsStratView && this.InRout;
        }

        // Model sprites are enabled only in model view for a visible stack.
        if (forceUpdate || this._visibilitySpritesEnabled != (show && CameraController.IsModelView)) {
            for (int u = 0; u < this.Units.Count; u++) {
                Unit unit = this.Units[u];
                for (int m = 0; m < unit.ModelList.Count; m++) {
                    UnitModel model = unit.ModelList[m];
                    for (int s = 0; s < model._spriteRenderers.Length; s++) {
                        model._spriteRenderers[s].enabled = (show && CameraController.IsModelView);
                    }
                }
            }
            this._visibilitySpritesEnabled = show && CameraController.IsModelView;
        }

        // Movement animations run for a visible stack in model view while its path has more than
        // one point; otherwise every model is stopped.
        if (forceUpdate || this._visibilityAnimationsStarted != (this.MovePath.Count > 1 && show && CameraController.IsModelView)) {

            for (int u = 0; u < this.Units.Count; u++) {
                for (int m = 0; m < this.Units[u].ModelList.Count; m++) {
                    UnitModel model = this.Units[u].ModelList[m];
                    if (this.MovePath.Count > 1 && show && CameraController.IsModelView)
                        model.MovementStart();
                    else
                        model.MovementStop();
                }
            }
            this._visibilityAnimationsStarted = this.MovePath.Count > 1 && show && CameraController.IsModelView;
        }

        // While paused (GameSpeed 0) the move sound is left as it is; otherwise it plays for a
        // visible stack with a multi-point path while move sound is on, and stops in every other
        // case.
        if (ScenarioData.GameSpeed > 0) {
            if (this.MovePath.Count > 1 && show && CameraController.IsSoundMove) {
                GameGlobal.Sound.PlayMove(this.gameObject, this);
            } else if (!(this.MovePath.Count > 1 && show) || !CameraController.IsSoundMove) {
                GameGlobal.Sound.StopMove(this.gameObject);
            }
        }
    }

    /// <summary>
    /// A stack of the other side whose VisibleToEnemy is false is hidden during Battle and
    /// BattlePrep but shown in other game states. The routed and hide-all options hide only stacks
    /// with units, so an empty stack stays visible under them.
    /// </summary>
    private bool GetVisibility() {
        bool show = true;
        if (this.VisibleToEnemy == false && this.IsAxis != ScenarioData.IsPlayerAxis) {
            if (GameGlobal.State == GameState.Battle || GameGlobal.State == GameState.BattlePrep)
                show = false;
        }

        if (this.Units.Count > 0 && GameGlobal.GameManager.HideRoutedUnits && this.InRout) {
            show = false;
        }

        if (this.Units.Count > 0 && GameGlobal.GameManager.HideAllUnits) {
            show = false;
        }
        return show;
    }

    /// <summary>
    /// Orders two units by GetUnitLevel, higher on top; with one unit it is the top, and with none
    /// both outputs are null.
    /// </summary>
    private void GetTopUnit(UnitList unitList, out Unit topUnit, out Unit bottomUnit) {
        if (unitList.Count == 0) {
            topUnit = null;
            bottomUnit = null;
        } else if (unitList.Count == 1) {
            topUnit = unitList[0];
            bottomUnit = null;
        } else {
            // The list index is added to the level, so two equal units put the second on top (200
            // vs 201); with PeekBottomUnit the levels are negated (-200 vs -201) and the first
            // comes on top. Since the bases are multiples of 10, the two levels never tie, so the
            // peek option swaps the pair in every case.
            int unitLevel1 = this.GetUnitLevel(unitList[0], 0);
            int unitLevel2 = this.GetUnitLevel(unitList[1], 1);

            if (unitLevel1 >= unitLevel2) {
                topUnit = unitList[0];
                bottomUnit = unitList[1];
            } else {
                topUnit = unitList[1];
                bottomUnit = unitList[0];
            }
        }
    }

    /// <summary>
    /// Ranks a unit for display: own-side group HQ 610, artillery 600, heavy tank 510, tank 500,
    /// heavy AntiTankMech 430, heavy AntiTankMot 420, light AntiTankMech 410, light AntiTankMot
    /// 400, Recon 300, InfantryMot 210, InfantryFoot 200, anything else 100. The list index is then
    /// added, and the sign flipped when PeekBottomUnit is set.
    /// </summary>
    private int GetUnitLevel(Unit unit, int unitIndex) {
        int returnValue = 0;
        if (unit.ParentStack != null && unit.ParentStack.Grp != null && unit.ParentStack.Grp.HQUnit == unit && Util.IsAxisOrScenarioEditor(unit.IsAxis)) {
            returnValue = 610;
        } else if (unit.Symbol == UnitSymbol.Artillery) {
            returnValue = 600;
        } else if (unit.Symbol == UnitSymbol.Tank && unit.IsHeavy) {
            returnValue = 510;
        } else if (unit.Symbol == UnitSymbol.Tank && !unit.IsHeavy) {
            returnValue = 500;
        } else if (unit.Symbol == UnitSymbol.AntiTankMech && unit.IsHeavy) {
            returnValue = 430;
        } else if (unit.Symbol == UnitSymbol.AntiTankMot && unit.IsHeavy) {
            returnValue = 420;
        } else if (unit.Symbol == UnitSymbol.AntiTankMech && !unit.IsHeavy) {
            returnValue = 410;
        } else if (unit.Symbol == UnitSymbol.AntiTankMot && !unit.IsHeavy) {
            returnValue = 400;
        } else if (unit.Symbol == UnitSymbol.Recon) {
            returnValue = 300;
        } else if (unit.Symbol == UnitSymbol.InfantryMot) {
            returnValue = 210;
        } else if (unit.Symbol == UnitSymbol.InfantryFoot) {
            returnValue = 200;
        } else {
            returnValue = 100;
        }
        returnValue += unitIndex;

        if (GameGlobal.GameManager.PeekBottomUnit)
            returnValue = -returnValue;
        return returnValue;
    }

    /// <summary>
    /// Strategic-view sprite by country, symbol and heaviness; any combination without a match,
    /// including a country other than Britain, Germany or Italy, gives null.
    /// </summary>
    private Sprite GetSymbolSprite(Unit unit) {
        if (unit.Country == UnitCountry.Britain) {
            if (unit.Symbol == UnitSymbol.Tank) {
                if (!unit.IsHeavy)
                    return GameGlobal.SpriteBritT;
                return GameGlobal.SpriteBritHvyT;
            } else if (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) {
                if (!unit.IsHeavy)
                    return GameGlobal.SpriteBritAT;
                return GameGlobal.SpriteBritHvyAT;
            } else if (unit.Symbol == UnitSymbol.Recon) {
                return GameGlobal.SpriteBritRecon;
            } else if (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot) {
                return GameGlobal.SpriteBritI;
            } else if (unit.Symbol == UnitSymbol.Artillery) {
                return GameGlobal.SpriteBritA;
            }
            return null;
        } else if (unit.Country == UnitCountry.Germany) {
            if (unit.Symbol == UnitSymbol.Tank) {
                if (!unit.IsHeavy)
                    return GameGlobal.SpriteGerT;
                return GameGlobal.SpriteGerHvyT;
            } else if (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) {
                // German heavy anti-tank of either symbol returns here; the light ones fall
                // through to the checks below.
                if (unit.IsHeavy) {
                    return GameGlobal.SpriteGerHvyAT;
                }
            }

            if (unit.Symbol == UnitSymbol.AntiTankMech && !unit.IsHeavy) {
                return GameGlobal.SpriteGerMechAT;
            } else if (unit.Symbol == UnitSymbol.AntiTankMot && !unit.IsHeavy) {
                return GameGlobal.SpriteGerAT;
            } else if (unit.Symbol == UnitSymbol.Recon) {
                return GameGlobal.SpriteGerRecon;
            } else if (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot) {
                return GameGlobal.SpriteGerI;
            } else if (unit.Symbol == UnitSymbol.Artillery) {
                return GameGlobal.SpriteGerA;
            }
            return null;

        } else if (unit.Country == UnitCountry.Italy) {
            if (unit.Symbol == UnitSymbol.Tank) {
                return GameGlobal.SpriteItaT;
            } else if (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech) {
                return GameGlobal.SpriteItaAT;
            } else if (unit.Symbol == UnitSymbol.Recon) {
                return GameGlobal.SpriteItaRecon;
            } else if (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot) {
                return GameGlobal.SpriteItaI;
            } else if (unit.Symbol == UnitSymbol.Artillery) {
                return GameGlobal.SpriteItaA;
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Mean x of all model positions and the lowest model y; with no models, the stack's own
    /// position.
    /// </summary>
    private Vector3 LowermostModelPosition() {
        int count = 0;
        float sumX = 0;
        float minY = float.MaxValue;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            for (int m = 0; m < unit.ModelList.Count; m++) {
                UnitModel model = unit.ModelList[m];
                sumX += model.transform.position.x;
                count++;
                if (model.transform.position.y < minY)
                    minY = model.transform.position.y;
            }
        }
        if (count > 0)
            return new Vector3(sumX / count, minY);
        else
            return this.transform.position;
    }

    /// <summary>
    /// Combines two symbols: InfantryMot, InfantryFoot or Recon with either anti-tank symbol gives
    /// InfantryAntiTank, a tank with anti-tank gives TankAntiTank, and a tank with infantry or
    /// recon gives TankInfantry, in either order. Any other pair keeps the current symbol, so tank
    /// then artillery stays Tank while artillery then tank stays Artillery; None is replaced by the
    /// new symbol.
    /// </summary>
    private static UnitSymbol GetUnitSymbol(UnitSymbol currentSymbol, UnitSymbol newSymbol) {
        if (currentSymbol == UnitSymbol.None) {
            return newSymbol;
        } else if ((currentSymbol == UnitSymbol.InfantryMot || currentSymbol == UnitSymbol.InfantryFoot || currentSymbol == UnitSymbol.Recon)
            && (newSymbol == UnitSymbol.AntiTankMot || newSymbol == UnitSymbol.AntiTankMech) ||
            (currentSymbol == UnitSymbol.AntiTankMot || currentSymbol == UnitSymbol.AntiTankMech)
            && (newSymbol == UnitSymbol.InfantryMot || newSymbol == UnitSymbol.InfantryFoot || newSymbol == UnitSymbol.Recon)) {
            return UnitSymbol.InfantryAntiTank;
        } else if ((currentSymbol == UnitSymbol.Tank && (newSymbol == UnitSymbol.AntiTankMot || newSymbol == UnitSymbol.AntiTankMech)) ||
            ((currentSymbol == UnitSymbol.AntiTankMot || currentSymbol == UnitSymbol.AntiTankMech) && newSymbol == UnitSymbol.Tank)) {
            return UnitSymbol.TankAntiTank;
        } else if ((currentSymbol == UnitSymbol.Tank && (newSymbol == UnitSymbol.InfantryMot || newSymbol == UnitSymbol.InfantryFoot || newSymbol == UnitSymbol.Recon))
            || ((currentSymbol == UnitSymbol.InfantryMot || currentSymbol == UnitSymbol.InfantryFoot || currentSymbol == UnitSymbol.Recon) && newSymbol == UnitSymbol.Tank)) {
            return UnitSymbol.TankInfantry;
        } else {
            return currentSymbol;
        }
    }



    #endregion

    /// <summary>
    /// Returns early when the state would not change, unless ignoreFlag is set; models, the three
    /// selection overlays and IsSelected are then set together, and ignoreFlag is passed on to the
    /// models.
    /// </summary>
    public void ShowSelect(bool show, bool ignoreFlag = false) {
        if (!ignoreFlag && this.IsSelected == show)
            return;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            for (int m = 0; m < unit.ModelList.Count; m++) {
                unit.ModelList[m].ShowSelect(show, ignoreFlag);
            }
        }

        this._UI_CounterSelect.SetActive(show);
        this._UI_ModelSelect.SetActive(show);
        this._UI_StratSelect.SetActive(show);

        this.IsSelected = show;
    }

    /// <summary>
    /// Direction of the first path segment as a unit vector; null when the path has fewer than two
    /// points. Identical first two points give Vector3.zero, since Unity normalizes a near-zero
    /// vector to zero.
    /// </summary>
    public Vector3? GetMoveDirection() {
        if (this.MovePath.Count <= 1) {
            return null;
        } else {
            Vector3 path0, path1, vector2;
            path0 = this.MovePath[0];
            path1 = this.MovePath[1];

            vector2 = (path1 - path0);
            return vector2.normalized;
        }
    }

    public bool HasDisorganized() {
        for (int u = 0; u < this.Units.Count; u++)
            if (this.Units[u].Disorganized)
                return true;
        return false;
    }

    /// <summary>
    /// Low morale means 0 or below; GetMaxMoraleUnits lists units at or above their MoraleMax.
    /// </summary>
    public bool HasLowMorale() {
        if (this.GetLowMoraleUnits().Count > 0)
            return true;
        return false;
    }

    public List<Unit> GetLowMoraleUnits() {
        return this.Units.Where(x => x.Morale <= 0).ToList();
    }

    public List<Unit> GetMaxMoraleUnits() {
        return this.Units.Where(x => x.Morale >= x.MoraleMax).ToList();
    }

    /// <summary>
    /// Lowest morale among the units; an empty stack returns float.MaxValue.
    /// </summary>
    public float GetMinMorale() {
        float min = float.MaxValue;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            if (unit.Morale < min)
                min = unit.Morale;
        }
        return min;
    }

    /// <summary>
    /// Largest gap between MoraleMax and Morale; 0 for an empty stack or when no unit has lost
    /// morale.
    /// </summary>
    public float MaxMoraleLost() {
        float max = 0;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            if (unit.MoraleMax - unit.Morale > max)
                max = unit.MoraleMax - unit.Morale;
        }
        return max;
    }

    /// <summary>
    /// Highest morale, floored at 0: an empty stack or all-negative morale gives 0.
    /// </summary>
    public float GetMaxMorale() {
        float max = 0;
        for (int u = 0; u < this.Units.Count; u++) {
            Unit unit = this.Units[u];
            if (unit.Morale > max)
                max = unit.Morale;
        }
        return max;
    }


    /// <summary>
    /// Sorting orders form two bands, below 10 and from 10 up; this sets the position inside the
    /// current band. Example: order 12 with position 3 gives 13, order 5 with position 3 gives 3.
    /// </summary>
    public void UpdateSortingOrder(int position) {
        int sort = this._UI_StackCanvasCanvas.sortingOrder;
        if (sort < 10) {
            sort = position;
        } else if (sort >= 10) {
            sort = position + 10;
        }
        this._UI_StackCanvasCanvas.sortingOrder = sort;
    }

    /// <summary>
    /// Moves the canvas between the two bands by 10: order 3 sent to the front gives 13, 13 sent
    /// back gives 3, and a request for the band already held changes nothing.
    /// </summary>
    public void UpdateSortingOrder(bool toFront) {

        // Unity's overloaded == makes a destroyed component compare equal to null, so a call on a
        // stack removed by DestroyStack returns here.
        if (this == null) {
            return;
        }

        int sort = this._UI_StackCanvasCanvas.sortingOrder;
        if (sort < 10 && toFront) {
            sort = sort + 10;
        } else if (sort >= 10 && !toFront) {
            sort = sort - 10;
        }
        this._UI_StackCanvasCanvas.sortingOrder = sort;
    }

    /// <summary>
    /// Pixel-perfect rendering is enabled only while the camera neither zooms nor scrolls and none
    /// of the three UI variants is easing.
    /// </summary>
    private void UpdatePixelPerfect() {

        if (!CameraController.IsZooming && !CameraController.IsScrolling && 
            this.CounterPositionVelocity.Equals(Vector3.zero) && this.ModelPositionVelocity.Equals(Vector3.zero) && this.StratPositionVelocity.Equals(Vector3.zero)) {
            this._UI_StackCanvasCanvas.pixelPerfect = true;
        } else {
            this._UI_StackCanvasCanvas.pixelPerfect = false;
        }
    }
}
