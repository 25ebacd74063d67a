/*
 * Drives an on-screen info panel that shows whatever the player has selected or is hovering over:
 * one or two units of a single stack, a summary of several stacks, an airfield with its air unit
 * buttons, an objective, a supply source, or the terrain of the hovered hex. Initialize must run
 * first, because it caches the child panel transforms and fills twelve empty air unit name slots
 * that every later method indexes. UpdatePanel then reads the current selection from
 * GameGlobal.GameManager, fills one kind of sub-panel and hides the rest. Each air unit toggle
 * button is linked to an air unit only by the name stored in _airUnitNames at the button's index,
 * and Tgl_Click and UnselectButton use those names to keep SelectedAirUnits in step with the
 * checked buttons. GetFirepower, GetCombatRadius, HasSelectedBomber and HasSelectedRecon read that
 * list for callers outside this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour on the panel root. Every child panel, row and label is reached with Transform.Find
/// by its exact hierarchy name, so renaming a child in the scene breaks the lookups that use it.
/// </summary>
public class PanelInfo : MonoBehaviour
{
    /// <summary>
    /// Backing field for SelectedAirfield. Write it only through the property, so that a change of
    /// airfield also clears the old button state.
    /// </summary>
    private Airfield _selectedAirfield;

    /// <summary>
    /// Setting a different airfield, including null, first calls ClearPanelAirfield, which unchecks
    /// all buttons, empties the name slots and clears SelectedAirUnits. Assigning the airfield that
    /// is already selected does nothing, so refreshing the panel for the same airfield keeps the
    /// player's chosen air units.
    /// </summary>
    public Airfield SelectedAirfield
    {
        get { return _selectedAirfield; }
        set
        {
            if (_selectedAirfield != value)
            {
                ClearPanelAirfield();
                _selectedAirfield = value;
            }
        }
    }

    /// <summary>
    /// Slot i belongs to button "AirUnitButton" + (i + 1); ScenarioData.AirUnits.Find turns a
    /// stored name back into its air unit when a button is clicked or cleared.
    /// </summary>
    private List<string> _airUnitNames = new List<string>(); // unit names for buttons on panel (empty when button is disabled)
    /// <summary>
    /// The loops in this class index _airUnitNames from 0 to this value minus one, so the list
    /// filled in Initialize needs at least this many entries.
    /// </summary>
    private int _maxAirUnits = 12; // must match number of air unit buttons on PanelAirfield

    /// <summary>
    /// Air units whose buttons are currently checked. It is added to only in Tgl_Click, and removed
    /// from in Tgl_Click, UnselectButton and ClearPanelAirfield; the Get/Has methods at the end of
    /// the class read it.
    /// </summary>
    public List<AirUnit> SelectedAirUnits = new List<AirUnit>();

    /// <summary>
    /// Four sprites per aircraft model: the plain one is the button background, _D is shown when
    /// the button is disabled, _G on highlight, press and select, and _S as the checkmark.
    /// GetAirUnitSprite chooses among them. Unity serializes these public fields, so they are set
    /// on the component rather than in code.
    /// </summary>
    public Sprite _airfieldButton_B24;
    public Sprite _airfieldButton_B24_D;
    public Sprite _airfieldButton_B24_G;
    public Sprite _airfieldButton_B24_S;
    public Sprite _airfieldButton_B25;
    public Sprite _airfieldButton_B25_D;
    public Sprite _airfieldButton_B25_G;
    public Sprite _airfieldButton_B25_S;
    public Sprite _airfieldButton_B26;
    public Sprite _airfieldButton_B26_D;
    public Sprite _airfieldButton_B26_G;
    public Sprite _airfieldButton_B26_S;
    public Sprite _airfieldButton_BlenheimIV;
    public Sprite _airfieldButton_BlenheimIV_D;
    public Sprite _airfieldButton_BlenheimIV_G;
    public Sprite _airfieldButton_BlenheimIV_S;
    public Sprite _airfieldButton_Boston;
    public Sprite _airfieldButton_Boston_D;
    public Sprite _airfieldButton_Boston_G;
    public Sprite _airfieldButton_Boston_S;
    public Sprite _airfieldButton_Br20;
    public Sprite _airfieldButton_Br20_D;
    public Sprite _airfieldButton_Br20_G;
    public Sprite _airfieldButton_Br20_S;
    public Sprite _airfieldButton_Ca309;
    public Sprite _airfieldButton_Ca309_D;
    public Sprite _airfieldButton_Ca309_G;
    public Sprite _airfieldButton_Ca309_S;
    public Sprite _airfieldButton_HurricaneIID;
    public Sprite _airfieldButton_HurricaneIID_D;
    public Sprite _airfieldButton_HurricaneIID_G;
    public Sprite _airfieldButton_HurricaneIID_S;
    public Sprite _airfieldButton_Ju87;
    public Sprite _airfieldButton_Ju87_D;
    public Sprite _airfieldButton_Ju87_G;
    public Sprite _airfieldButton_Ju87_S;
    public Sprite _airfieldButton_Ju88;
    public Sprite _airfieldButton_Ju88_D;
    public Sprite _airfieldButton_Ju88_G;
    public Sprite _airfieldButton_Ju88_S;
    public Sprite _airfieldButton_MarylandBaltimore;
    public Sprite _airfieldButton_MarylandBaltimore_D;
    public Sprite _airfieldButton_MarylandBaltimore_G;
    public Sprite _airfieldButton_MarylandBaltimore_S;
    public Sprite _airfieldButton_SM79;
    public Sprite _airfieldButton_SM79_D;
    public Sprite _airfieldButton_SM79_G;
    public Sprite _airfieldButton_SM79_S;
    public Sprite _airfieldButton_Wellington;
    public Sprite _airfieldButton_Wellington_D;
    public Sprite _airfieldButton_Wellington_G;
    public Sprite _airfieldButton_Wellington_S;

    /// <summary>
    /// Child panels cached by Initialize; they stay null until it runs, and UpdatePanel and the
    /// airfield methods rely on them.
    /// </summary>
    private Transform _panelUnit;
    private Transform _panelUnit2;
    private Transform _panelGroup;
    private Transform _panelAirfield;
    private Transform _panelTerrain;
    private Transform _panelObjective;
    private Transform _panelSupplySource;

    /// <summary>
    /// Applies the global UI scale once when the component starts. UpdateUIScale is public so it
    /// can be called again after GameGlobal.UIScale changes.
    /// </summary>
    private void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        // The same factor on all three axes scales the panel evenly without distorting it.
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    /// <summary>
    /// Order matters: the transforms are found first because UpdatePanel and the tooltip setup both
    /// dereference them.
    /// </summary>
    public void Initialize()
    {
        _panelUnit = transform.Find("PanelUnit");
        _panelUnit2 = transform.Find("PanelUnit2");
        _panelGroup = transform.Find("PanelGroup");
        _panelAirfield = transform.Find("PanelAirfield");
        _panelTerrain = transform.Find("PanelTerrain");
        _panelObjective = transform.Find("PanelObjective");
        _panelSupplySource = transform.Find("PanelSupplySource");

        // init _airUnitNames
        if (_airUnitNames == null || _airUnitNames.Count == 0)
        {
            // Twelve empty strings, one per air unit button, matching _maxAirUnits. The Count
            // check means a second call to Initialize does not add another twelve.
            _airUnitNames.AddRange(new string[] { "", "", "", "", "", "", "", "", "", "", "", "" });
        }

        // The panel is filled once right away so it shows the current selection or hovered hex
        // before any later refresh.
        UpdatePanel();

        // init tooltips
        SetTooltipUnits(_panelUnit);
        // Both unit panels share the same child layout, so one helper attaches identical tooltips
        // to each.
        SetTooltipUnits(_panelUnit2);

        // Supply source and airfield tooltips are attached once here; only the visibility and text
        // of those panels change later.
        GameGlobal.TooltipContainer.SetTooltip(
            _panelSupplySource.Find("TextDistanceToDump"), "Distance", null,
            "Distance to the supply source in number of hexes\nUsed if an actual depot is outside the map");

        GameGlobal.TooltipContainer.SetTooltip(
            _panelSupplySource.Find("Entry"), "Entry Supply Source", null,
            "ENTRY source is a main supply source for this side\nIt cannot be captured and always provides supply");

        GameGlobal.TooltipContainer.SetTooltip(
            _panelAirfield.Find("Entry"), "Entry Airfield", null,
            "ENTRY airfield lays outside and near the edge of the map\nIt cannot be captured");

        GameGlobal.TooltipContainer.SetTooltip(
            _panelAirfield.Find("TextTotals"), "Aircrafts", null,
            "Total number of air units on this airfield\nFirst number - READY units\nSecond number - TOTAL units");
    }

    /// <summary>
    /// Expects the panel to contain Header, CenterUnit, CenterSupply and Footer with the named
    /// children below them. Transform.Find returns null for a missing child, and the chained Find
    /// on that null would fail, so every path must exist in the scene.
    /// </summary>
    private void SetTooltipUnits(Transform panelTransform)
    {
        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Header").Find("TextParentName"), "Parent Unit", null,
            "Name of parent unit (division, brigade or group)");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Header").Find("TextUnitName"), "Unit Name", null,
            "Name of this unit");

        // The tooltip uses TextMeshPro voffset and size tags to draw the second factor small and
        // raised, the same markup UpdatePanelUnit uses to build the factor text.
        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("TextFactors"), "Combat Factors", null,
            "ATKs<voffset=0.3em><size=11>ATKh</size></voffset>-DFN-MOV  (Arty only: FP<voffset=0.3em><size=11>RNG</size></voffset>-DFN-MOV)\n" +
            "<color=yellow>ATKs (Attack SOFT)</color> - Attack value attack against SOFT targets\n" +
            "<color=yellow>ATKh (Attack HARD)</color> - Attack value against HARD targets\n" +
            "<color=yellow>DFN (Defence)</color> - Defence value (black=SOFT, red=HARD unit)\n" +
            "<color=yellow>MOV (Movement)</color> - Movement speed in hexes per hour\n" +
            "(black=MOTORISED, red=MECHANISED, blue=FOOT)\n" +
            "<color=yellow>Arty only: FP (Firepower)</color> - Strength of artillery strike\n" +
            "<color=yellow>Arty only: RNG (Range)</color> - Range of artillery strike in hexes");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("TextMorale"), "Morale", null,
            "Current / Maximum morale\nDecreases while moving, firing and taking losses\nIncreases while resting, especially during the night\nUnit routs when morale reaches zero");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("TextStrength"), "Strength", null,
            "Strength of unit in number of companies\nValue in brackets shows number of soldiers,\ntanks or guns (depending on unit type)");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("HQ"), "Headquarters", null,
            "This unit contains divisional/brigade headquarters\nNumber shows HQ command range in number of hexes");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("FarHQ"), "HQ Is Far", null,
            "This unit is out of command range of its HQ,\nand has reduced combat effectiveness");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterUnit").Find("Disorganized"), "Unit Is Disorganised", null,
            "This unit is Disorganised,\nand has reduced combat and movement effectiveness\nThis happens as a result of artillery bombardment,\nand lasts until the bombardment stops");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterSupply").Find("TextEtaRtt"), "ETA / RTT", null,
            "Estimated Time of Arrival / Round Trip Time\n" +
            "<color=yellow>ETA</color> - Estimated Time of Arrival (in hours)\nfor the next resupply\n" +
            "<color=yellow>RTT</color> - Round Trip Time (in hours),\naverage time between two unit resupplies");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterSupply").Find("TextSource"), "Supply Source", null,
            "Supply source from which this unit is taking supplies\nIt is chosen automatically based on the shortest supply path");

        // The Source label sits inside TextSource, so it gets the same tooltip as its parent to
        // cover hovering over either object.
        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterSupply").Find("TextSource").Find("Source"), "Supply Source", null,
            "Supply source from which this unit is taking supplies\nIt is chosen automatically based on the shortest supply path");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterSupply").Find("TextSource").Find("NoLink"), "No Supply Link", null,
            "Unit has no clear supply path to any supply source\n" +
            "To be in supply, unit must have a path to friendly supply source\n" +
            "which stays at least 3 hexes away from active enemy units");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("CenterSupply").Find("TextLast"), "Last Resupply", null,
            "When did this unit receive its last supplies\n" +
            "If today - shows time of receipt\nIf before today - shows how many days ago");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("UnitIcon"), "Unit Type", null,
            "Type and country of this unit");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("Routed"), "Unit Is Routed", null,
            "This unit is Routed, it runs from the enemy\nand does not respond to you commands any more\nIt moves faster than usual and ignores enemy zone of control\nUnit will recover and become active tomorrow morning");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("Locked"), "Unit Is Locked", null,
            "This unit is Locked and is currently unavailable to you\nWhen the enemy attacks this unit (or other unit with same lock name),\nit will become activated");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("SupplyFuel"), "Fuel Supply", null,
            "Remaining / Maximum fuel\nFuel is spent while moving,\nand replenished when supply truck arrives");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("SupplyAmmo"), "Ammo Supply", null,
            "Remaining / Maximum ammo\nAmmo is spent while firing,\nand replenished when supply truck arrives");

        GameGlobal.TooltipContainer.SetTooltip(
            panelTransform.Find("Footer").Find("Experience"), "Experience", null,
            "Units with higher experience have increased\n" +
            "Maximum Morale and Combat Values\n" +
            "<color=yellow>1. Green</color> - Maximum Morale=75\n" +
            "<color=yellow>2. Trained</color> - Maximum Morale=100\n" +
            "<color=yellow>3. Veteran</color> - AFs+1, AFh+1, FP+1, Max Morale=125\n" +
            "<color=yellow>4. Elite</color> - DF+1 (except Arty), Max Morale=150");
    }

    /// <summary>
    /// Returns false whenever the panel or any parent is inactive, so a hidden panel never captures
    /// the pointer. Otherwise it tests the screen point against this object's RectTransform. The
    /// two-argument overload passes no camera, which fits a screen-space overlay canvas.
    /// </summary>
    public bool InsidePanel(Vector3 point)
    {
        if (!gameObject.activeInHierarchy) return false;
        if (RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), point))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Selection takes precedence over hovered objects. Exactly one stack with at least one unit
    /// shows the unit panels, and two or more stacks show the group summary. Otherwise the hovered
    /// object decides between airfield, objective and supply source, and any other case shows the
    /// terrain of the hovered hex. A single stack with no units falls through to the object checks.
    /// Each branch fills its own panel before activating it and deactivates the others.
    /// </summary>
    public void UpdatePanel()
    {
        var selectedStacks = GameGlobal.GameManager.GetSelectedHoverStacks();
        object obj = GameGlobal.GameManager.GetSelectedHoverObject();

        if (selectedStacks.Count == 1 && selectedStacks[0].Units.Count > 0)
        {
            var stack = selectedStacks[0];
            // The branch guarantees at least one unit, so unit1 is always set. Only the first two
            // units of a stack are shown; any further units have no panel.
            var unit1 = stack.Units.Count >= 1 ? stack.Units[0] : null;
            var unit2 = stack.Units.Count >= 2 ? stack.Units[1] : null;

            if (unit1)
            {
                UpdatePanelUnit(1, unit1, stack);
                _panelUnit.gameObject.SetActive(true);
            }
            else
            {
                _panelUnit.gameObject.SetActive(false);
            }

            if (unit2)
            {
                UpdatePanelUnit(2, unit2, stack);
                _panelUnit2.gameObject.SetActive(true);
            }
            else
            {
                _panelUnit2.gameObject.SetActive(false);
            }

            _panelGroup.gameObject.SetActive(false);
            _panelAirfield.gameObject.SetActive(false);
            // Leaving the airfield view drops the air unit selection and the button name slots, so
            // no checked buttons carry over when the player returns.
            ClearPanelAirfield();
            _panelTerrain.gameObject.SetActive(false);
            _panelObjective.gameObject.SetActive(false);
            _panelSupplySource.gameObject.SetActive(false);
        }
        else if (selectedStacks.Count > 1)
        {
            UpdatePanelGroup(selectedStacks);
            _panelGroup.gameObject.SetActive(true);
            _panelUnit.gameObject.SetActive(false);
            _panelUnit2.gameObject.SetActive(false);
            _panelAirfield.gameObject.SetActive(false);
            ClearPanelAirfield();
            _panelTerrain.gameObject.SetActive(false);
            _panelObjective.gameObject.SetActive(false);
            _panelSupplySource.gameObject.SetActive(false);
        }
        else if (obj is Airfield)
        {
            // UpdatePanelAirfield assigns SelectedAirfield, so moving to a different airfield
            // clears the previous airfield's selection before the buttons are refilled.
            UpdatePanelAirfield((Airfield)obj);
            _panelAirfield.gameObject.SetActive(true);
            _panelUnit.gameObject.SetActive(false);
            _panelUnit2.gameObject.SetActive(false);
            _panelGroup.gameObject.SetActive(false);
            _panelTerrain.gameObject.SetActive(false);
            _panelObjective.gameObject.SetActive(false);
            _panelSupplySource.gameObject.SetActive(false);
        }
        else if (obj is Objective)
        {
            UpdatePanelObjective((Objective)obj);
            _panelObjective.gameObject.SetActive(true);
            _panelUnit.gameObject.SetActive(false);
            _panelUnit2.gameObject.SetActive(false);
            _panelAirfield.gameObject.SetActive(false);
            _panelGroup.gameObject.SetActive(false);
            _panelTerrain.gameObject.SetActive(false);
            _panelSupplySource.gameObject.SetActive(false);
        }
        else if (obj is SupplySource)
        {
            UpdatePanelSupplySource((SupplySource)obj);
            _panelSupplySource.gameObject.SetActive(true);
            _panelUnit.gameObject.SetActive(false);
            _panelUnit2.gameObject.SetActive(false);
            _panelAirfield.gameObject.SetActive(false);
            _panelGroup.gameObject.SetActive(false);
            _panelTerrain.gameObject.SetActive(false);
            _panelObjective.gameObject.SetActive(false);
        }
        else
        {
            // The fallback uses the hovered hex coordinates even when nothing is selected, so the
            // terrain panel is what shows over empty map.
            UpdatePanelTerrain(GameGlobal.GameManager._hoverHexCoordinates);
            _panelTerrain.gameObject.SetActive(true);
            _panelUnit.gameObject.SetActive(false);
            _panelUnit2.gameObject.SetActive(false);
            _panelGroup.gameObject.SetActive(false);
            _panelAirfield.gameObject.SetActive(false);
            ClearPanelAirfield();
            _panelObjective.gameObject.SetActive(false);
            _panelSupplySource.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// panelIndex 1 fills _panelUnit, and any other value fills _panelUnit2. The centre area shows
    /// either combat or supply details, while the footer (routed, locked, fuel, ammo, experience)
    /// is filled in both cases.
    /// </summary>
    private void UpdatePanelUnit(int panelIndex, Unit unit, Stack stack)
    {
        Transform panel = panelIndex == 1 ? _panelUnit : _panelUnit2;

        // set unit country back stripes
        panel.Find("BackStripe").Find("German").gameObject.SetActive(unit.Country == UnitCountry.Germany);
        // Each stripe is tied to one country, so exactly one stripe is lit for Germany, Italy or
        // Britain and none for any other country value.
        panel.Find("BackStripe").Find("Italian").gameObject.SetActive(unit.Country == UnitCountry.Italy);
        panel.Find("BackStripe").Find("British").gameObject.SetActive(unit.Country == UnitCountry.Britain);

        // parent unit name and unit name, full unit name
        panel.Find("Header").Find("TextParentName").GetComponent<TextMeshProUGUI>().text = stack.Grp != null ? stack.Grp.FullName : "";
        panel.Find("Header").Find("TextUnitName").GetComponent<TextMeshProUGUI>().text = unit.UnitName;

        // unit symbol picture
        Transform iconUnit = panel.Find("Footer").Find("UnitIcon");
        // Every icon child is switched on or off by its own condition, so at most the matching
        // icon stays visible. For Britain and Germany, IsHeavy separates the normal anti-tank and
        // tank icons from the heavy ones.
        iconUnit.Find("BritA").gameObject.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Artillery);
        iconUnit.Find("BritAT").gameObject.SetActive((unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech)) && !unit.IsHeavy);
        iconUnit.Find("BritHvyAT").gameObject.SetActive((unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech)) && unit.IsHeavy);
        iconUnit.Find("BritHvyT").gameObject.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank && unit.IsHeavy);
        iconUnit.Find("BritI").gameObject.SetActive(unit.Country == UnitCountry.Britain && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        iconUnit.Find("BritRecon").gameObject.SetActive(unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Recon);
        iconUnit.Find("BritT").gameObject.SetActive((unit.Country == UnitCountry.Britain && unit.Symbol == UnitSymbol.Tank) && !unit.IsHeavy);
        iconUnit.Find("GerA").gameObject.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Artillery);
        iconUnit.Find("GerAT").gameObject.SetActive((unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech)) && !unit.IsHeavy);
        iconUnit.Find("GerHvyAT").gameObject.SetActive((unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.AntiTankMot || unit.Symbol == UnitSymbol.AntiTankMech)) && unit.IsHeavy);
        iconUnit.Find("GerHvyT").gameObject.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank && unit.IsHeavy);
        iconUnit.Find("GerI").gameObject.SetActive(unit.Country == UnitCountry.Germany && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        iconUnit.Find("GerRecon").gameObject.SetActive(unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Recon);
        iconUnit.Find("GerT").gameObject.SetActive((unit.Country == UnitCountry.Germany && unit.Symbol == UnitSymbol.Tank) && !unit.IsHeavy);
        iconUnit.Find("ItaA").gameObject.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Artillery);
        // For Italy, the heaviness check applies only to the mechanised anti-tank symbol: a
        // motorised anti-tank unit shows ItaAT whether heavy or not. Italy has no heavy icons
        // here.
        iconUnit.Find("ItaAT").gameObject.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.AntiTankMot || (unit.Symbol == UnitSymbol.AntiTankMech && !unit.IsHeavy)));
        iconUnit.Find("ItaI").gameObject.SetActive(unit.Country == UnitCountry.Italy && (unit.Symbol == UnitSymbol.InfantryMot || unit.Symbol == UnitSymbol.InfantryFoot));
        iconUnit.Find("ItaRecon").gameObject.SetActive(unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Recon);
        iconUnit.Find("ItaT").gameObject.SetActive((unit.Country == UnitCountry.Italy && unit.Symbol == UnitSymbol.Tank) && !unit.IsHeavy);

        // routed, locked
        panel.Find("Footer").Find("Routed").gameObject.SetActive(unit.InRout);
        // The lock state is read from the unit's own ParentStack group, not from the stack
        // argument. The label below is cleared when there is no group so it cannot show an old
        // lock name.
        panel.Find("Footer").Find("Locked").gameObject.SetActive(unit.ParentStack.Grp != null && unit.ParentStack.Grp.IsLocked);
        panel.Find("Footer").Find("Locked").Find("Label").GetComponent<TextMeshProUGUI>().text = unit.ParentStack.Grp != null ? unit.ParentStack.Grp.Locked : "";

        // Supply or Combat info
        if (!GameGlobal.GameManager.ShowSupplies ||
            (GameGlobal.State != GameState.ScenarioEditor && ScenarioData.IsPlayerAxis != unit.IsAxis))
        {
            // combat info
            panel.Find("CenterUnit").gameObject.SetActive(true);
            // This combat view is used when the supply toggle is off, or, outside the scenario
            // editor, when the unit belongs to the side the player is not playing. Supply details
            // therefore appear only for the player's own units, or for any unit in the editor.
            panel.Find("CenterSupply").gameObject.SetActive(false);

            // fp - attack - defence - movement
            var sbFactors = new StringBuilder();
            // Worked example: a non-artillery unit with AFs 4, AFh 2, DF 3, IsHard true and Mech
            // movement 5 gives "4" + raised red "2" + "-" + red "3" + "-" + red "5". Artillery
            // shows FP with an uncoloured raised Range instead. Foot movement is blue and any
            // other movement type stays uncoloured.
            sbFactors.Append(unit.TypeOfUnit == UnitType.Artillery ? unit.FP_Modified.ToString() : unit.AFs_Modified.ToString());
            sbFactors.Append("<voffset=0.3em><size=24>");
            sbFactors.Append(unit.TypeOfUnit == UnitType.Artillery ? unit.Range.ToString() : "<color=red>" + unit.AFh_Modified.ToString() + "</color>");
            sbFactors.Append("</size></voffset>");
            sbFactors.Append("-");
            sbFactors.Append(!unit.IsHard ? unit.DF_Modified.ToString() : "<color=red>" + unit.DF_Modified.ToString() + "</color>");
            sbFactors.Append("-");
            if (unit.Movement == MovementType.Foot) sbFactors.Append("<color=blue>" + unit.MovementFactor.ToString() + "</color>");
            else if (unit.Movement == MovementType.Mech) sbFactors.Append("<color=red>" + unit.MovementFactor.ToString() + "</color>");
            else sbFactors.Append(unit.MovementFactor.ToString());
            panel.Find("CenterUnit").Find("TextFactors").GetComponent<TextMeshProUGUI>().text = sbFactors.ToString();

            // morale
            string moraleText;
            // The exact value is shown when Util.IsAxisOrScenarioEditor accepts the unit's side.
            // Otherwise one of three bands is shown. GOOD means Morale / MoraleMax is at least
            // 0.5. FAIR means morale rounded up is at least 25. Anything lower is LOW. With
            // MoraleMax 100: 60 is GOOD, 24.3 rounds up to 25 and is FAIR, and 24 is LOW.
            if (Util.IsAxisOrScenarioEditor(unit.IsAxis))
            {
                // axis can see actual morale value
                moraleText = string.Format("MOR: <size=18>{0}</size>/{1}", Mathf.CeilToInt(unit.Morale),
                       unit.MoraleMax);
            }
            else
            {
                // allied can only see good, fair, low morale values
                if (unit.Morale / unit.MoraleMax >= 0.5f)
                {
                    moraleText = "MOR: <size=18><color=#007800>GOOD"; // green
                }
                else if (Mathf.CeilToInt(unit.Morale) >= 25)
                {
                    moraleText = "MOR: <size=18><color=orange>FAIR";
                }
                else
                {
                    moraleText = "MOR: <size=18><color=red>LOW";
                }
            }
            panel.Find("CenterUnit").Find("TextMorale").GetComponent<TextMeshProUGUI>().text = moraleText;

            // strength in decimal form
            string unitType = "sol.";
            // "sol." is the default word for every unit type other than tank, anti-tank and
            // artillery.
            if (unit.TypeOfUnit == UnitType.Tank) unitType = "tanks";
            else if (unit.TypeOfUnit == UnitType.AntiTank || unit.TypeOfUnit == UnitType.Artillery) unitType = "guns";

            // get units in number
            int units = 0;
            int firepower = 0;
            // StrengthInNumbers writes both counts through ref parameters; only the unit count is
            // displayed in the label below.
            Unit.StrengthInNumbers(unit.TypeOfUnit, unit.Country, unit.StrengthFloat, ref units, ref firepower);

            // Example: a strength shown as "2.5" with 480 soldiers reads "STR: 2.5 (480 sol.)",
            // with the first number drawn larger.
            panel.Find("CenterUnit").Find("TextStrength").GetComponent<TextMeshProUGUI>().text =
                string.Format("STR: <size=18>{0}</size> ({1} {2})", Unit.GetStrengthDecimalString(unit.StrengthFloat), units, unitType);

            // HQ
            panel.Find("CenterUnit").Find("HQ").gameObject.SetActive((stack.Grp != null && stack.Grp.HQUnit == unit) && Util.IsAxisOrScenarioEditor(unit.IsAxis));
            // The command range is written only when the HQ marker is visible, so the label is
            // empty for non-HQ units and for units of the hidden side.
            panel.Find("CenterUnit").Find("HQ").Find("Label").GetComponent<TextMeshProUGUI>().text =
                (stack.Grp != null && stack.Grp.HQUnit == unit) && Util.IsAxisOrScenarioEditor(unit.IsAxis) ? stack.Grp.CommandRange.ToString() : "";

            // HQ is Far
            panel.Find("CenterUnit").Find("FarHQ").gameObject.SetActive(!stack.IsNearHQ && Util.IsAxisOrScenarioEditor(unit.IsAxis));

            // disorganised
            panel.Find("CenterUnit").Find("Disorganized").gameObject.SetActive(unit.Disorganized);
        }
        else
        {
            // supply info
            panel.Find("CenterUnit").gameObject.SetActive(false);
            // Supply view: ETA/RTT, supply source and time of last resupply replace the combat
            // factors in the centre area.
            panel.Find("CenterSupply").gameObject.SetActive(true);

            // eta/rtt
            string eta;
            string rtt;
            // GetEtaRttText returns both values already formatted. With eta "3" and rtt "12", the
            // label reads "ETA/RTT: 3/12 hours", with "/RTT:" smaller and the ETA larger.
            Stack.GetEtaRttText(unit, out eta, out rtt);
            var sbEtaRtt = new StringBuilder();
            sbEtaRtt.Append("ETA<size=14>/RTT: </size>");
            sbEtaRtt.Append("<size=28>");
            sbEtaRtt.Append(eta);
            sbEtaRtt.Append("</size>/");
            sbEtaRtt.Append(rtt);
            sbEtaRtt.Append(" hours");
            panel.Find("CenterSupply").Find("TextEtaRtt").GetComponent<TextMeshProUGUI>().text = sbEtaRtt.ToString();

            // supply source
            if (unit.HasSupplyPath)
            {
                // With a supply path, the Source label shows the last source's name truncated to
                // 12 characters by Util.Truncate, or "-" when no last source is recorded. Without
                // a path, the NoLink marker replaces the label.
                panel.Find("CenterSupply").Find("TextSource").Find("Source").gameObject.SetActive(true);
                panel.Find("CenterSupply").Find("TextSource").Find("NoLink").gameObject.SetActive(false);
                panel.Find("CenterSupply").Find("TextSource").Find("Source").GetComponent<TextMeshProUGUI>().text =
                    unit.SupplySourceLast != null ? Util.Truncate(unit.SupplySourceLast.SupplySourceName, 12) : "-";
            }
            else
            {
                panel.Find("CenterSupply").Find("TextSource").Find("Source").gameObject.SetActive(false);
                panel.Find("CenterSupply").Find("TextSource").Find("NoLink").gameObject.SetActive(true);
            }

            // last resupply
            DateTime resupplyDateTime = GameGlobal.ElapsedToDateTime(unit.LastResupply);
            // Days are counted from calendar dates only, ignoring the time of day. A resupply at
            // 23:50 yesterday seen at 00:10 today gives 1 and shows "1 d". A resupply earlier
            // today gives 0 and shows its time, e.g. "14:05".
            int days = (ScenarioData.GameTime.Date - resupplyDateTime.Date).Days;
            string lastResupply = days == 0 ? resupplyDateTime.ToString("HH:mm") : days.ToString() + " d";
            panel.Find("CenterSupply").Find("TextLast").GetComponent<TextMeshProUGUI>().text = string.Format("LAST: <size=18>{0}</size>", lastResupply);
        }

        // fuel amount
        if (SupplyManager.GetSupplyFuelMax(unit.Symbol) == 0)
        {
            // A unit symbol with zero fuel capacity shows dashes for both sides. This check runs
            // before the side check, so even the hidden side sees "-/-" rather than question
            // marks.
            panel.Find("Footer").Find("SupplyFuel").Find("Label").GetComponent<TextMeshProUGUI>().text = "-<size=14>/-";
        }
        else if (Util.IsAxisOrScenarioEditor(unit.IsAxis))
        {
            // axis can see actual fuel values
            var sbFuel = new StringBuilder();
            // FuelNo is tested before FuelLow, so an empty tank is red even if the low flag is
            // also set. Example: 12.3 fuel with FuelLow and a maximum of 40 gives a yellow "13"
            // followed by a small "/40".
            if (unit.FuelNo) sbFuel.Append("<color=red>");
            else if (unit.FuelLow) sbFuel.Append("<color=yellow>");
            sbFuel.Append(Mathf.CeilToInt(unit.SupplyFuel).ToString());
            if (unit.FuelNo || unit.FuelLow) sbFuel.Append("</color>");
            sbFuel.Append("<size=14>/");
            sbFuel.Append(SupplyManager.GetSupplyFuelMax(unit.Symbol).ToString());

            panel.Find("Footer").Find("SupplyFuel").Find("Label").GetComponent<TextMeshProUGUI>().text = sbFuel.ToString();
        }
        else
        {
            // allied cannot see actual fuel values
            if (!unit.FuelNo)
            {
                // The hidden side only learns whether fuel has run out: a red 0 when FuelNo is
                // set, otherwise "?/?".
                panel.Find("Footer").Find("SupplyFuel").Find("Label").GetComponent<TextMeshProUGUI>().text = "?<size=14>/?";
            }
            else
            {
                panel.Find("Footer").Find("SupplyFuel").Find("Label").GetComponent<TextMeshProUGUI>().text = "<color=red>0</color><size=14>/?";
            }
        }

        // ammo
        if (Util.IsAxisOrScenarioEditor(unit.IsAxis))
        {
            // Ammo uses the same colour and visibility rules as fuel, but it has no zero-capacity
            // case, so every unit shows a number or question marks.
            var sbAmmo = new StringBuilder();
            if (unit.AmmoNo) sbAmmo.Append("<color=red>");
            else if (unit.AmmoLow) sbAmmo.Append("<color=yellow>");
            sbAmmo.Append(Mathf.CeilToInt(unit.SupplyAmmo).ToString());
            if (unit.AmmoNo || unit.AmmoLow) sbAmmo.Append("</color>");
            sbAmmo.Append("<size=14>/");
            sbAmmo.Append(SupplyManager.GetSupplyAmmoMax(unit.Symbol).ToString());

            panel.Find("Footer").Find("SupplyAmmo").Find("Label").GetComponent<TextMeshProUGUI>().text = sbAmmo.ToString();
        }
        else
        {
            if (!unit.AmmoNo)
            {
                panel.Find("Footer").Find("SupplyAmmo").Find("Label").GetComponent<TextMeshProUGUI>().text = "?<size=14>/?";
            }
            else
            {
                panel.Find("Footer").Find("SupplyAmmo").Find("Label").GetComponent<TextMeshProUGUI>().text = "<color=red>0</color><size=14>/?";
            }
        }

        // experience
        panel.Find("Footer").Find("Experience").Find("Label").GetComponent<TextMeshProUGUI>().text = 
            string.Format("{0}<size=14> ({1})", Unit.GetExperienceLevel(unit.Experience), Unit.GetExperienceName(unit.Experience));
    }

    /// <summary>
    /// Fills the group summary: a header name, then one row per unit type present, in the fixed
    /// order tank, infantry, anti-tank, artillery. The four rows are then padded with hidden ones
    /// so no row keeps text from an earlier selection.
    /// </summary>
    private void UpdatePanelGroup(StackList stackList)
    {
        // name of group
        int groupCount = stackList.Where(x => x.Grp != null).GroupBy(x => x.Grp.FullName).Select(group => new { Group = group.Key, Count = group.Count() }).Count();
        // groupCount is the number of distinct group FullNames among stacks that have a group. The
        // group name is shown only when there is exactly one such name and the first stack has a
        // group. Example: three stacks where the first has no group and the other two share group
        // "X" give groupCount 1, but the header still reads "Group Info".
        _panelGroup.Find("TextGroup").GetComponent<TextMeshProUGUI>().text = groupCount == 1 ? stackList.Count > 0 && stackList[0].Grp != null ? stackList[0].Grp.FullName : "Group Info" : "Group Info";

        // Rows are named Row1 to Row4, so the index starts at 1 and UpdatePanelGroup_Cell advances
        // it.
        int rowIndex = 1;
        int tanks = 0;
        int infantry = 0;
        int antitank = 0;
        int artillery = 0;
        int strengthTanks = 0;
        int strengthInfantry = 0;
        int strengthAntitank = 0;
        int strengthArtillery = 0;

        // calculate trooper numbers in all stacks
        foreach (var stack in stackList)
        {
            // With HideAllUnits set, every stack is skipped, all totals stay zero and all four
            // rows end up hidden. HideRoutedUnits skips only stacks that are in rout.
            if (GameGlobal.GameManager.HideAllUnits) continue;
            if (GameGlobal.GameManager.HideRoutedUnits && stack.InRout) continue;

            foreach (var unit in stack.Units)
            {
                // Only the four listed unit types are counted. The integer Strength is summed, not
                // StrengthFloat, so the totals are whole numbers.
                if (unit.TypeOfUnit == UnitType.Tank)
                {
                    tanks++;
                    strengthTanks += unit.Strength;
                }
                else if (unit.TypeOfUnit == UnitType.Infantry)
                {
                    infantry++;
                    strengthInfantry += unit.Strength;
                }
                else if (unit.TypeOfUnit == UnitType.AntiTank)
                {
                    antitank++;
                    strengthAntitank += unit.Strength;
                }
                else if (unit.TypeOfUnit == UnitType.Artillery)
                {
                    artillery++;
                    strengthArtillery += unit.Strength;
                }
            }
        }

        // Only types with at least one unit take a row, so the rows close up. For example,
        // infantry and artillery alone fill Row1 and Row2, and the padding loop hides Row3 and
        // Row4.
        if (tanks > 0)
        {
            UpdatePanelGroup_Cell(ref rowIndex, UnitType.Tank, tanks.ToString(), strengthTanks.ToString());
        }

        if (infantry > 0)
        {
            UpdatePanelGroup_Cell(ref rowIndex, UnitType.Infantry, infantry.ToString(), strengthInfantry.ToString());
        }

        if (antitank > 0)
        {
            UpdatePanelGroup_Cell(ref rowIndex, UnitType.AntiTank, antitank.ToString(), strengthAntitank.ToString());
        }

        if (artillery > 0)
        {
            UpdatePanelGroup_Cell(ref rowIndex, UnitType.Artillery, artillery.ToString(), strengthArtillery.ToString());
        }

        // Every row after the last filled one is cleared and hidden. Each call increments
        // rowIndex, so the loop always ends after Row4.
        while (rowIndex <= 4) // must match number of rows on panel
        {
            UpdatePanelGroup_Cell(ref rowIndex, UnitType.None, "", "", false);
        }
    }

    /// <summary>
    /// Shows the icon for unitType only (None shows no icon), writes both texts, sets the row's
    /// visibility and advances rowIndex through the ref parameter. A row named "Row" + rowIndex
    /// must exist under the group panel.
    /// </summary>
    private void UpdatePanelGroup_Cell(ref int rowIndex, UnitType unitType, string units, string strength, bool showRow = true)
    {
        Transform row = _panelGroup.Find("Row" + rowIndex.ToString());
        row.Find("Type").Find("Tanks").gameObject.SetActive(unitType == UnitType.Tank);
        row.Find("Type").Find("Infantry").gameObject.SetActive(unitType == UnitType.Infantry);
        row.Find("Type").Find("AntiTank").gameObject.SetActive(unitType == UnitType.AntiTank);
        row.Find("Type").Find("Artillery").gameObject.SetActive(unitType == UnitType.Artillery);
        row.Find("Units").GetComponent<TextMeshProUGUI>().text = units;
        row.Find("Strength").GetComponent<TextMeshProUGUI>().text = strength;
        row.gameObject.SetActive(showRow);
        rowIndex++;
    }

    private void UpdatePanelAirfield(Airfield airfield)
    {
        // Assigned first: if the airfield changed, the setter's clear unchecks all buttons and
        // empties the slot names before the names of the new airfield are filled in below.
        SelectedAirfield = airfield;
        // Entry airfields get an opening underline tag that TextMeshPro applies to the rest of the
        // name; the Entry marker below is shown for them as well.
        _panelAirfield.Find("TextAirfield").GetComponent<TextMeshProUGUI>().text = airfield.IsEntry ? "<u>" + airfield.AirfieldName : airfield.AirfieldName;
        _panelAirfield.Find("Entry").gameObject.SetActive(airfield.IsEntry);

        // get air units of this airfield (available on the map)
        var airUnits = ScenarioData.AirUnits.Where(x => x.AirfieldId == airfield.AirfieldId && x.IsAxis == airfield.IsAxis).ToList<AirUnit>();
        // Matches are filtered by airfield id and side, and they keep ScenarioData.AirUnits order,
        // so button N shows the Nth match; matches beyond twelve get no button. For the visible
        // side, totals read ready/not-destroyed. Example: three bombers, one destroyed and one
        // ready, give "Bombers: 1/2".
        _panelAirfield.Find("TextTotals").GetComponent<TextMeshProUGUI>().text = Util.IsAxisOrScenarioEditor(airfield.IsAxis) ?
            string.Format("Bombers: {0}/{1}   Recon: {2}/{3}",
                airUnits.Where(x => x.TypeOfUnit == AirUnitType.Bomber && x.Ready).Count(),
                airUnits.Where(x => x.TypeOfUnit == AirUnitType.Bomber && x.State != AirMissionState.Destroyed).Count(),
                airUnits.Where(x => x.TypeOfUnit == AirUnitType.Recon && x.Ready).Count(),
                airUnits.Where(x => x.TypeOfUnit == AirUnitType.Recon && x.State != AirMissionState.Destroyed).Count())
            : "Bombers: ?/?   Recon: ?/?";

        // only axis can see air units, allies only see airfield
        for (int index = 1; index <= _maxAirUnits; index++)
        {
            // Buttons are numbered from 1 by name, while name slots and list positions start at 0,
            // hence the index - 1 offset.
            Transform airButton = _panelAirfield.Find("AirUnitButton" + index.ToString());
            int airUnitIndex = index - 1;
            // For the hidden side, every button falls to the else branch: it is hidden and its
            // name slot emptied, so no air unit of that side can be selected here.
            if (Util.IsAxisOrScenarioEditor(airfield.IsAxis) && airUnitIndex < airUnits.Count)
            {
                // get air unit
                AirUnit airUnit = airUnits[airUnitIndex];

                // Highlight, press and select share the glow sprite, and disabled uses the dimmed
                // one. If GetAirUnitSprite matches no model it returns null, and these sprite
                // slots are left empty.
                SpriteState st = new SpriteState();
                st.highlightedSprite = GetAirUnitSprite(airUnit, "Glow");
                st.pressedSprite = GetAirUnitSprite(airUnit, "Glow");
                st.selectedSprite = GetAirUnitSprite(airUnit, "Glow");
                st.disabledSprite = GetAirUnitSprite(airUnit, "Disabled");
                airButton.GetComponent<Toggle>().spriteState = st;
                airButton.Find("Background").GetComponent<Image>().sprite = GetAirUnitSprite(airUnit, "Standard");
                airButton.Find("Background").Find("Checkmark").GetComponent<Image>().sprite = GetAirUnitSprite(airUnit, "Select");

                // GetAirUnitName shortens a few model names to fit the button; other model names
                // are shown as they are.
                airButton.Find("TextName").GetComponent<TextMeshProUGUI>().text = GetAirUnitName(airUnit.Model);
                // Shows remaining missions against the daily allowance, e.g. "2/3" when
                // AirManager.DailyMissions is 3.
                airButton.Find("TextAvailableMissions").GetComponent<TextMeshProUGUI>().text = string.Format("{0}/{1}", airUnit.AvailableMissions, AirManager.DailyMissions);
                // An active unit that is reloading shows minutes left, rounded up: 61 seconds
                // gives 61 / 60 = 1.02, which rounds up to "R:2". Otherwise bombers show
                // "firepower-radius", e.g. "6-12", and other units show "RECON".
                airButton.Find("TextFactors").GetComponent<TextMeshProUGUI>().text = 
                    (airUnit.State == AirMissionState.Active && airUnit.Reloading) ? "R:" + (Mathf.CeilToInt(airUnit.ReadyInSeconds / 60f)).ToString() :
                    airUnit.TypeOfUnit == AirUnitType.Bomber ? string.Format("{0}-{1}", airUnit.Firepower, airUnit.CombatRadius) : "RECON";

                // Buttons can be toggled only during battle or in the editor; in every
                // other game state they stay non-interactive.
                if (GameGlobal.State == GameState.Battle || GameGlobal.State == GameState.ScenarioEditor) airButton.GetComponent<Toggle>().interactable = true; // allow always in editor mode
                else airButton.GetComponent<Toggle>().interactable = false; // disable in preturn
                // Each status overlay is decided on its own: Mission, Reloading and Used require
                // the Active state, while Damaged and Repairing split damaged units by whether
                // they have landed.
                airButton.Find("Mission").gameObject.SetActive(airUnit.State == AirMissionState.Active && airUnit.OnMission);
                airButton.Find("Reloading").gameObject.SetActive(airUnit.State == AirMissionState.Active && airUnit.Reloading);
                airButton.Find("Used").gameObject.SetActive(airUnit.State == AirMissionState.Active && airUnit.Used);
                airButton.Find("Damaged").gameObject.SetActive(airUnit.State == AirMissionState.Damaged && !airUnit.Landed);
                airButton.Find("Repairing").gameObject.SetActive(airUnit.State == AirMissionState.Damaged && airUnit.Landed);

                airButton.gameObject.SetActive(true);
                // The stored name is what links this button to its air unit for Tgl_Click and
                // UnselectButton. The toggle's checked state is not changed here, so refreshing
                // the same airfield keeps the checks.
                _airUnitNames[index - 1] = airUnit.AirUnitName;
            }
            else
            {
                // Unused buttons are blanked and hidden, and their name slot is emptied so the
                // slot no longer points at an air unit from a previous fill.
                airButton.Find("TextName").GetComponent<TextMeshProUGUI>().text = "";
                airButton.Find("TextFactors").GetComponent<TextMeshProUGUI>().text = "-";
                airButton.gameObject.SetActive(false);
                _airUnitNames[index - 1] = "";
            }
        }
    }

    /// <summary>
    /// Features are checked in a fixed order, and each match fills the next of at most three rows;
    /// UpdatePanelTerrain_Cell ignores any match past the third. Example: a hex with fort, town,
    /// road and slope shows fort, town and road, and the slope is dropped. Road and track are
    /// exclusive, and road wins.
    /// </summary>
    private void UpdatePanelTerrain(HexMap.HexCoordinates hex)
    {
        int rowIndex = 1;

        // The Box record is looked up only for box hexes; it is read again below only under the
        // same IsBox check.
        Box box = null;
        if (MapManager.IsBox(hex))
        {
            box = ScenarioData.Boxes.InHex(hex.Col, hex.Row);
        }

        if (MapManager.IsFort(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Fort, "<u>Fort</u> - Large fortified area", "<size=10>COM: </size><color=green>+4/+3/+2</color>", "");
        }

        if (MapManager.IsSmallFort(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.SmallFort, "<u>Small Fort</u> - Smaller fortress", "<size=10>COM: </size><color=green>+3/+2/+1</color>", "");
        }

        // A box is listed for the side or editor that Util.IsAxisOrScenarioEditor accepts for the
        // box's creator, or for anyone once it is marked VisibleToEnemy. Otherwise it stays off
        // the panel.
        if (MapManager.IsBox(hex) && (Util.IsAxisOrScenarioEditor(box.CreatedByAxis) || box.VisibleToEnemy))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Box, "<u>Box</u> - Unit's defensive box", "<size=10>COM: </size><color=green>+3/+2/+1</color>", "");
        }

        if (MapManager.IsTown(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Town, "<u>Town</u>", "<size=10>COM: </size><color=green>+1</color><size=10> (SOFT)</size>", "");
        }

        if (MapManager.IsVillage(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Village, "<u>Village</u>", "<size=10>COM: </size><color=green>+1</color><size=10> (SOFT)</size>", "");
        }

        if (MapManager.IsRoad(hex))
        {
            // Because of the else, a hex with both a road and a track lists only the road, which
            // has the larger movement multiplier.
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Road, "<u>Road</u> - Asphalt road", "<size=10>MOV: </size><color=green>x1.5</color> , <color=green>x3</color><size=10> (MOT)</size>", "");
        }
        else if (MapManager.IsTrack(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Track, "<u>Track</u> - Desert track", "<size=10>MOV: </size><color=green>x1.2</color> , <color=green>x1.5</color><size=10> (MOT)</size>", "");
        }

        if (MapManager.IsRailroad(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Railroad, "<u>Railroad</u>", "<size=10>MOV: </size><color=green>x1.2</color> , <color=green>x1.5</color><size=10> (MOT)</size>", "");
        }

        if (MapManager.IsEscarpment(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Escarpment, "<u>Escarpment</u> - Cliff or steep slope", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "<size=10>COM: </size><color=green>+2/+1</color><size=10> (DFN. ON ESCARPMENT)</size>");
        }

        if (MapManager.IsSlope(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Slope, "<u>Slope</u> - Hill or ridge slope", "<size=10>MOV: </size><color=orange>x0.5</color>", "<size=10>COM: </size><color=green>+2/+1</color><size=10> (DFN. ABOVE SLOPE)</size>");
        }

        if (MapManager.IsSea(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Sea, "<u>Sea</u>", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsSebkha(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Sebkha, "<u>Sebkha</u> - Mudflats and salty lakes", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsLake(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Lake, "<u>Lake</u>", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsCanal(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Canal, "<u>Canal</u>", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsRiver(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.River, "<u>River</u>", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsSand(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Sand, "<u>Sand</u> - Deep Saharan desert", "<size=10>MOV: </size><color=red>IMPASSABLE</color>", "");
        }

        if (MapManager.IsRough(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Rough, "<u>Rough</u> - Rocky and broken ground", "<size=10>MOV: </size><color=orange>x0.5</color>", "");
        }

        if (MapManager.IsWadi(hex))
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.Wadi, "<u>Wadi</u> - Dry riverbed", "<size=10>MOV: </size><color=#e0c302>x0.5</color> , <color=red>NONE</color><size=10> (RAIN)</size>", "<size=10>COM: </size><color=red>-2/-1</color><size=10> (DEFENDER ABOVE)</size>");
        }

        // Hides every row after the last filled one so icons and text from a previously hovered
        // hex do not remain. Each call increments rowIndex, so the loop ends after Row3.
        while (rowIndex <= 3) // must match number of rows on panel
        {
            UpdatePanelTerrain_Cell(ref rowIndex, TerrainType.None, "", "", "", false);
        }
    }

    /// <summary>
    /// Calls past the third row return without changing anything or incrementing rowIndex. That
    /// guard, not the callers, enforces the three-row limit.
    /// </summary>
    private void UpdatePanelTerrain_Cell(ref int rowIndex, TerrainType terrainType, string text1, string text2, string text3, bool showRow = true)
    {
        if (rowIndex > 3) // must match number of rows on panel
        {
            return;
        }

        // Only the icon whose type equals terrainType is active; TerrainType.None hides every icon
        // in the row.
        Transform row = _panelTerrain.Find("Row" + rowIndex.ToString());
        row.Find("Terrain").Find("Fort").gameObject.SetActive(terrainType == TerrainType.Fort);
        row.Find("Terrain").Find("SmallFort").gameObject.SetActive(terrainType == TerrainType.SmallFort);
        row.Find("Terrain").Find("Box").gameObject.SetActive(terrainType == TerrainType.Box);
        row.Find("Terrain").Find("Town").gameObject.SetActive(terrainType == TerrainType.Town);
        row.Find("Terrain").Find("Village").gameObject.SetActive(terrainType == TerrainType.Village);
        row.Find("Terrain").Find("Road").gameObject.SetActive(terrainType == TerrainType.Road);
        row.Find("Terrain").Find("Track").gameObject.SetActive(terrainType == TerrainType.Track);
        row.Find("Terrain").Find("Railroad").gameObject.SetActive(terrainType == TerrainType.Railroad);
        row.Find("Terrain").Find("Escarpment").gameObject.SetActive(terrainType == TerrainType.Escarpment);
        row.Find("Terrain").Find("Slope").gameObject.SetActive(terrainType == TerrainType.Slope);
        row.Find("Terrain").Find("Sea").gameObject.SetActive(terrainType == TerrainType.Sea);
        row.Find("Terrain").Find("Sebkha").gameObject.SetActive(terrainType == TerrainType.Sebkha);
        row.Find("Terrain").Find("Lake").gameObject.SetActive(terrainType == TerrainType.Lake);
        row.Find("Terrain").Find("Canal").gameObject.SetActive(terrainType == TerrainType.Canal);
        row.Find("Terrain").Find("River").gameObject.SetActive(terrainType == TerrainType.River);
        row.Find("Terrain").Find("Sand").gameObject.SetActive(terrainType == TerrainType.Sand);
        row.Find("Terrain").Find("Rough").gameObject.SetActive(terrainType == TerrainType.Rough);
        row.Find("Terrain").Find("Wadi").gameObject.SetActive(terrainType == TerrainType.Wadi);
        row.Find("Text1").GetComponent<TextMeshProUGUI>().text = text1;
        row.Find("Text2").GetComponent<TextMeshProUGUI>().text = text2;
        row.Find("Text3").GetComponent<TextMeshProUGUI>().text = text3;
        row.gameObject.SetActive(showRow);
        rowIndex++;
    }

    /// <summary>
    /// Three model constants map to shorter button labels; any other model name, including an
    /// unknown one, is returned unchanged.
    /// </summary>
    public static string GetAirUnitName(string modelName)
    {
        if (modelName == AirUnit.Model_Wellington) return "Wellnt";
        if (modelName == AirUnit.Model_He111h) return "He.111";
        if (modelName == AirUnit.Model_Baltimore) return "Baltmr";
        else return modelName;
    }

    /// <summary>
    /// Matches by substring of AirUnitName rather than by the Model field. The first matching
    /// branch wins, so the order of the checks matters when one name contains another model string.
    /// An unmatched name or a spriteType other than "Standard", "Disabled", "Glow" or "Select"
    /// returns null.
    /// </summary>
    private Sprite GetAirUnitSprite(AirUnit airUnit, string spriteType)
    {
        if (airUnit.AirUnitName.Contains(AirUnit.Model_B24))
        {
            if (spriteType == "Standard") return _airfieldButton_B24;
            if (spriteType == "Disabled") return _airfieldButton_B24_D;
            if (spriteType == "Glow") return _airfieldButton_B24_G;
            if (spriteType == "Select") return _airfieldButton_B24_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_B25))
        {
            if (spriteType == "Standard") return _airfieldButton_B25;
            if (spriteType == "Disabled") return _airfieldButton_B25_D;
            if (spriteType == "Glow") return _airfieldButton_B25_G;
            if (spriteType == "Select") return _airfieldButton_B25_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_B26))
        {
            if (spriteType == "Standard") return _airfieldButton_B26;
            if (spriteType == "Disabled") return _airfieldButton_B26_D;
            if (spriteType == "Glow") return _airfieldButton_B26_G;
            if (spriteType == "Select") return _airfieldButton_B26_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_BlenIV))
        {
            if (spriteType == "Standard") return _airfieldButton_BlenheimIV;
            if (spriteType == "Disabled") return _airfieldButton_BlenheimIV_D;
            if (spriteType == "Glow") return _airfieldButton_BlenheimIV_G;
            if (spriteType == "Select") return _airfieldButton_BlenheimIV_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Boston) || airUnit.AirUnitName.Contains(AirUnit.Model_Maryld))
        {
            if (spriteType == "Standard") return _airfieldButton_Boston;
            if (spriteType == "Disabled") return _airfieldButton_Boston_D;
            if (spriteType == "Glow") return _airfieldButton_Boston_G;
            if (spriteType == "Select") return _airfieldButton_Boston_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Br20))
        {
            if (spriteType == "Standard") return _airfieldButton_Br20;
            if (spriteType == "Disabled") return _airfieldButton_Br20_D;
            if (spriteType == "Glow") return _airfieldButton_Br20_G;
            if (spriteType == "Select") return _airfieldButton_Br20_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Ca309))
        {
            if (spriteType == "Standard") return _airfieldButton_Ca309;
            if (spriteType == "Disabled") return _airfieldButton_Ca309_D;
            if (spriteType == "Glow") return _airfieldButton_Ca309_G;
            if (spriteType == "Select") return _airfieldButton_Ca309_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_HurrIID))
        {
            if (spriteType == "Standard") return _airfieldButton_HurricaneIID;
            if (spriteType == "Disabled") return _airfieldButton_HurricaneIID_D;
            if (spriteType == "Glow") return _airfieldButton_HurricaneIID_G;
            if (spriteType == "Select") return _airfieldButton_HurricaneIID_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Ju87b) ||
            airUnit.AirUnitName.Contains(AirUnit.Model_Ju87d))
        {
            // Both Ju87 variants share one sprite set.
            if (spriteType == "Standard") return _airfieldButton_Ju87;
            if (spriteType == "Disabled") return _airfieldButton_Ju87_D;
            if (spriteType == "Glow") return _airfieldButton_Ju87_G;
            if (spriteType == "Select") return _airfieldButton_Ju87_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Ju88))
        {
            if (spriteType == "Standard") return _airfieldButton_Ju88;
            if (spriteType == "Disabled") return _airfieldButton_Ju88_D;
            if (spriteType == "Glow") return _airfieldButton_Ju88_G;
            if (spriteType == "Select") return _airfieldButton_Ju88_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Baltimore))
        {
            if (spriteType == "Standard") return _airfieldButton_MarylandBaltimore;
            if (spriteType == "Disabled") return _airfieldButton_MarylandBaltimore_D;
            if (spriteType == "Glow") return _airfieldButton_MarylandBaltimore_G;
            if (spriteType == "Select") return _airfieldButton_MarylandBaltimore_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_SM79))
        {
            if (spriteType == "Standard") return _airfieldButton_SM79;
            if (spriteType == "Disabled") return _airfieldButton_SM79_D;
            if (spriteType == "Glow") return _airfieldButton_SM79_G;
            if (spriteType == "Select") return _airfieldButton_SM79_S;
        }
        else if (airUnit.AirUnitName.Contains(AirUnit.Model_Wellington))
        {
            if (spriteType == "Standard") return _airfieldButton_Wellington;
            if (spriteType == "Disabled") return _airfieldButton_Wellington_D;
            if (spriteType == "Glow") return _airfieldButton_Wellington_G;
            if (spriteType == "Select") return _airfieldButton_Wellington_S;
        }
        return null;
    }

    /// <summary>
    /// Resolves the clicked toggle to its air unit through its button name and the stored name
    /// slot, then updates SelectedAirUnits. It then enforces one rule: the selection is either a
    /// single air unit that is not ready, or any number of ready ones.
    /// </summary>
    public void Tgl_Click(Toggle toggle)
    {
        // this is used to make toggle button NOT glow after been selected with mouse click
        EventSystem.current.SetSelectedGameObject(null);

        // airUnit stays null when the toggle's name matches no button or its slot resolves to no
        // air unit; in that case nothing changes.
        AirUnit airUnit = null;
        int buttonIndex = 0;
        for (int index = 1; index <= _maxAirUnits; index++)
        {
            if (toggle.name == "AirUnitButton" + index.ToString())
            {
                airUnit = ScenarioData.AirUnits.Find(_airUnitNames[index -  1]);
                buttonIndex = index;
                break;
            }
        }
        if (airUnit == null) return;

        // Contains checks keep the list free of duplicates, and a second uncheck does nothing.
        if (toggle.isOn && !SelectedAirUnits.Contains(airUnit)) SelectedAirUnits.Add(airUnit);
        else if (!toggle.isOn && SelectedAirUnits.Contains(airUnit)) SelectedAirUnits.Remove(airUnit);

        // selected air unit is not ready, unselect all others air untis on this airfield
        if (toggle.isOn && !airUnit.Ready)
        {
            // Example: ready A and B are checked, then not-ready C is checked. A and B are
            // unchecked and removed, and C is left as the only selection.
            for (int index = 1; index <= _maxAirUnits; index++)
            {
                if (index != buttonIndex) UnselectButton(index);
            }
        }

        // selected air unit is ready, unselect all others air units on this airfield that are not ready
        if (toggle.isOn && airUnit.Ready)
        {
            // Example: not-ready C is checked, then ready A is checked. C is unchecked and
            // removed, while other ready units stay selected. This loop runs over the list's
            // count, which is twelve after Initialize.
            for (int index = 1; index <= _airUnitNames.Count; index++)
            {
                AirUnit au = ScenarioData.AirUnits.Find(_airUnitNames[index - 1]);
                if (au != null && au != airUnit && !au.Ready) UnselectButton(index);
            }
        }
    }

    /// <summary>
    /// Called by the SelectedAirfield setter and whenever UpdatePanel leaves the airfield view.
    /// _panelAirfield must already be cached, so this only works after Initialize.
    /// </summary>
    public void ClearPanelAirfield()
    {
        // remove these airfield button selections
        for (int index = 1; index <= _maxAirUnits; index++)
        {
            // Unselecting comes before emptying the name, because UnselectButton needs the name to
            // find the air unit and remove it from SelectedAirUnits.
            UnselectButton(index);

            // empty button name
            _airUnitNames[index - 1] = "";
        }
            
        // clear all from list
        SelectedAirUnits.Clear();
    }

    /// <summary>
    /// Unchecks the button and removes its air unit, resolved from the name slot, from
    /// SelectedAirUnits. It does nothing to the list when the slot resolves to no unit.
    /// </summary>
    private void UnselectButton(int buttonIndex)
    {
        // if button is clicked (is on), turn it off and remove it from selected air units
        Transform item = _panelAirfield.Find("AirUnitButton" + buttonIndex.ToString());
        item.GetComponent<Toggle>().isOn = false;
        AirUnit airUnitInList = ScenarioData.AirUnits.Find(_airUnitNames[buttonIndex - 1]);
        if (airUnitInList != null) SelectedAirUnits.Remove(airUnitInList);
    }

    /// <summary>
    /// Total firepower of every selected air unit, recon included. Example: 4 and 6 give 10. An
    /// empty selection gives 0.
    /// </summary>
    public int GetFirepower()
    {
        if (SelectedAirUnits.Count > 0)
        {
            return SelectedAirUnits.Sum(x => x.Firepower);
        }
        return 0;
    }

    /// <summary>
    /// The smallest radius limits the selected group: radii 12 and 8 give 8. The count check is
    /// needed because Min throws on an empty sequence, so an empty selection returns 0 instead.
    /// </summary>
    public int GetCombatRadius()
    {
        if (SelectedAirUnits.Count > 0)
        {
            return SelectedAirUnits.Min(x => x.CombatRadius);
        }
        return 0;
    }

    /// <summary>
    /// True when at least one selected air unit is a bomber. A mixed selection makes this and
    /// HasSelectedRecon true together.
    /// </summary>
    public bool HasSelectedBomber()
    {
        if (SelectedAirUnits.Where(x => x.TypeOfUnit == AirUnitType.Bomber).Count() > 0)
        {
            return true;
        }
        return false;
    }

    public bool HasSelectedRecon()
    {
        if (SelectedAirUnits.Where(x => x.TypeOfUnit == AirUnitType.Recon).Count() > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Exactly one of the two control labels is visible, chosen by the objective's IsAxis flag.
    /// </summary>
    private void UpdatePanelObjective(Objective objective)
    {
        _panelObjective.Find("TextObjective").GetComponent<TextMeshProUGUI>().text = objective.ObjectiveName;
        _panelObjective.Find("TextControlAX").gameObject.SetActive(objective.IsAxis);
        _panelObjective.Find("TextControlAL").gameObject.SetActive(!objective.IsAxis);
    }

    private void UpdatePanelSupplySource(SupplySource supplySource)
    {
        // Entry sources get the same underline and Entry marker treatment as entry airfields, and
        // the control labels follow IsAxis as they do for objectives.
        _panelSupplySource.Find("TextSupplySource").GetComponent<TextMeshProUGUI>().text = supplySource.IsEntry ? "<u>" + supplySource.SupplySourceName : supplySource.SupplySourceName;
        _panelSupplySource.Find("Entry").gameObject.SetActive(supplySource.IsEntry);
        _panelSupplySource.Find("TextControlAX").gameObject.SetActive(supplySource.IsAxis);
        _panelSupplySource.Find("TextControlAL").gameObject.SetActive(!supplySource.IsAxis);
        // DistanceToDump is written as a plain number after "Distance: ", e.g. "Distance: 5".
        _panelSupplySource.Find("TextDistanceToDump").GetComponent<TextMeshProUGUI>().text = "Distance: " + supplySource.DistanceToDump.ToString();
    }
}
