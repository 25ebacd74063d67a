/*
 * Models a group made of stacks of units, with an HQ, a side and a code, plus the AI state, order,
 * mission and map data that other code reads. Stacks join and leave through AddStack and
 * RemoveStack, which keep each stack's group reference and refresh the group state. A group built
 * without stacks is moved to the inactive list at once. The HQ and lock setters queue a
 * multiplayer update on a real change, while the AI order, required BC and mission setters raise
 * NeedsRedraw. Helpers scan stacks and units for counts, BC, country, morale and centroids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Group
{
    #region Attributes
    public int GroupId;
    public string Name;
    public string FullName;
    public string ParentDivision;
    public bool IsAxis;
    public bool IsMobile;
    public int Code;
    /// <summary>
    /// Backing field for HQUnit. The constructor assigns through the property, so building a group
    /// with a non-null HQ already queues a Data_Group message.
    /// </summary>
    private Unit hqUnit;
    public int CommandRange;
    /// <summary>
    /// Backing field for Locked. Any non-empty value makes IsLocked true, and the constructor's
    /// assignment through the setter queues a message when the value is non-null.
    /// </summary>
    private string locked;
    public StackList Stacks = new StackList();
    public AIGroup AIGroup;
    private string _aiCurrentState;
    private string _aiCurrentDescription;
    public List<string> AIStateIgnore = new List<string>();
    public string AIOldState;
    public string AIOldDescription;
    /// <summary>
    /// Counts state changes into states containing Retreat; SetAICurrentState decides when it grows
    /// and when it resets.
    /// </summary>
    public int AIConsolidationCounter;
    /// <summary>
    /// Holds the game time of the last real state change, written by SetAICurrentState.
    /// </summary>
    public float AIStateStarted;
    public float AITrafficJamCheck;
    public AITrafficJamAvoidingType AITrafficJamAvoiding;

    public int AIPriority;

    public float AIFormationCreateAfter;
    #endregion

    #region Members
    /// <summary>
    /// Assigns most fields directly, but HQUnit and Locked go through their setters. Each given
    /// stack is then adopted via AddStack, so its group reference points here.
    /// </summary>
    public Group(int groupId, string name, string fullName, string parentDivision, bool isAxis, bool isMobile, int code, Unit hqUnit, int commandRange, string aiCurrentState, string aiCurrentDescription, string aiOldState, string aiOldDescription, int aiConsolidationCounter, string locked, StackList stackList)
    {
        GroupId = groupId;
        Name = name;
        FullName = fullName;
        ParentDivision = parentDivision;
        IsAxis = isAxis;
        IsMobile = isMobile;
        Code = code;
        HQUnit = hqUnit;
        CommandRange = commandRange;
        _aiCurrentState = aiCurrentState;
        _aiCurrentDescription = aiCurrentDescription;
        AIOldState = aiOldState;
        AIOldDescription = aiOldDescription;
        AIConsolidationCounter = aiConsolidationCounter;
        Locked = locked;

        // A null stack list adds nothing, so the group ends up empty and takes the inactive path
        // below.
        if (stackList != null)
        {
            foreach (var stack in stackList)
                AddStack(stack);
        }

        // A group with no stacks is queued as a move to GroupsInactive, added to that list and
        // removed from ScenarioData.Groups.
        if (Stacks.Count == 0)
        {
            GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_GroupListMove, GroupId, "GroupsInactive");
            ScenarioData.GroupsInactive.Add(this);
            ScenarioData.Groups.Remove(this);
        }
    }

    /// <summary>
    /// The duplicate check only guards the list. The group reference and the state refresh happen
    /// even when the stack was already present.
    /// </summary>
    public void AddStack(Stack stack)
    {
        if (!Stacks.Contains(stack))
            Stacks.Add(stack);
        stack.Grp = this;
        GameManager.UpdateGroupState(this);
    }

    /// <summary>
    /// The stack's group reference is cleared and state refreshed even when the stack was not in
    /// Stacks.
    /// </summary>
    public void RemoveStack(Stack stack)
    {
        Stacks.Remove(stack);
        stack.Grp = null;
        GameManager.UpdateGroupState(this);
    }
    #endregion

    #region Getters/setters
    public Unit HQUnit
    {
        get { return hqUnit; }

        set
        {
            // Only a real change queues a Data_Group message; the field itself is written either
            // way.
            if (hqUnit != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Group, GroupId);
            hqUnit = value;
        }
    }

    public string Locked
    {
        get { return locked; }

        set
        {
            if (locked != value)
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Group, GroupId);
            locked = value;
        }
    }

    public string AICurrentState
    {
        get { return _aiCurrentState; }
    }

    public string AICurrentDescription
    {
        get { return _aiCurrentDescription; }
    }

    /// <summary>
    /// A repeat of the current state returns before anything changes. Otherwise the method updates
    /// the consolidation counter, may save the outgoing state as the old one, and stores the new
    /// state and game time. Example: Attack to Retreat sets the counter to 1 and saves Attack.
    /// Retreat to RetreatFar makes it 2. RetreatFar to Hold keeps 2, because the outgoing state is
    /// a Retreat. Hold to Attack resets it to 0 and leaves Attack as the old state.
    /// </summary>
    public void SetAICurrentState(string state, string description = "")
    {
        if (_aiCurrentState == state)
            return;

        if (state != null && state.Contains("Retreat"))
            AIConsolidationCounter++;
        else if (_aiCurrentState == null || !_aiCurrentState.Contains("Retreat"))
            AIConsolidationCounter = 0;

        // The outgoing state is saved only if it differs from the old one and contains neither
        // Retreat nor OldState. A Hold state is saved only when no old state exists yet.
        if (_aiCurrentState != null && AIOldState != _aiCurrentState && !_aiCurrentState.Contains("Retreat") && !_aiCurrentState.Contains("OldState"))
        {
            if (!_aiCurrentState.Contains("Hold") || AIOldState == null)
            {
                AIOldState = _aiCurrentState;
                AIOldDescription = _aiCurrentDescription;
            }
        }

        _aiCurrentState = state;
        _aiCurrentDescription = description;

        // Because repeats returned early, this timestamp marks when the current state actually
        // began.
        AIStateStarted = GameGlobal.GameTimeElapsed;
    }

    AIGroupOrderType _aiGroupOrder;

    public AIGroupOrderType AIGroupOrder
    {
        get { return _aiGroupOrder; }

        set
        {
            // AIGroupOrder, RequiredBC and Mission all follow this pattern, raising NeedsRedraw
            // only when the value changes.
            if (_aiGroupOrder == value)
                return;
            _aiGroupOrder = value;
            NeedsRedraw = true;
        }
    }

    /// <summary>
    /// Treats both null and empty as unlocked.
    /// </summary>
    public bool IsLocked
    {
        get { return Locked != null && Locked != ""; }
    }

    int _requiredBC;
    public int RequiredBC
    {
        get { return _requiredBC; }

        set
        {
            if (_requiredBC == value)
                return;
            _requiredBC = value;
            NeedsRedraw = true;
        }
    }

    AIMission _mission;
    public AIMission Mission
    {
        get { return _mission; }

        set
        {
            if (_mission == value)
                return;
            _mission = value;
            NeedsRedraw = true;
        }
    }
    #endregion

    #region Colors
    static Color Color_Crna = new Color32(0, 0, 0, 255);
    static Color Color_Crvena = new Color32(200, 0, 0, 255);
    static Color Color_Plava = new Color32(0, 0, 200, 255);
    static Color Color_Zelena = new Color32(0, 100, 0, 255);
    static Color Color_Narancasta = new Color32(200, 100, 0, 255);
    static Color Color_Smedja = new Color32(100, 0, 0, 255);
    static Color Color_Tamnosiva = new Color32(50, 50, 50, 255);
    static Color Color_Ljubicasta = new Color32(100, 0, 100, 255);
    static Color Color_Tamnoplava = new Color32(0, 0, 100, 255);
    static Color Color_Siva = new Color32(100, 100, 100, 255);
    static Color Color_Plava2 = new Color32(0, 100, 200, 255);
    static Color Color_Ljubicasta2 = new Color32(100, 0, 200, 255);
    static Color Color_Zuta = new Color32(240, 240, 0, 255);
    static Color Color_Svijetlosiva = new Color32(150, 150, 150, 255);
    static Color Color_Svijetloplava = new Color32(50, 200, 255, 255);
    static Color Color_Svijetlozelena = new Color32(0, 200, 0, 255);
    static Color Color_Ruzicasta = new Color32(200, 100, 100, 255);
    static Color Color_Bijela = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Maps codes 1 to 16 to fill colors and anything else to white. Codes 2 and 10 share blue and
    /// codes 7 and 11 share purple.
    /// </summary>
    public static Color GetParentColor(int groupCode)
    {
        if (groupCode == 1) return Color_Crvena;
        if (groupCode == 2) return Color_Plava;
        if (groupCode == 3) return Color_Zelena;
        if (groupCode == 4) return Color_Narancasta;
        if (groupCode == 5) return Color_Smedja;
        if (groupCode == 6) return Color_Tamnosiva;
        if (groupCode == 7) return Color_Ljubicasta;
        if (groupCode == 8) return Color_Tamnoplava;
        if (groupCode == 9) return Color_Siva;
        if (groupCode == 10) return Color_Plava;
        if (groupCode == 11) return Color_Ljubicasta;
        if (groupCode == 12) return Color_Zuta;
        if (groupCode == 13) return Color_Svijetlosiva;
        if (groupCode == 14) return Color_Svijetloplava;
        if (groupCode == 15) return Color_Svijetlozelena;
        if (groupCode == 16) return Color_Ruzicasta;

        return Color_Bijela;
    }

    /// <summary>
    /// Returns black text for codes 12 to 17 and white otherwise. Codes 12 to 16 have the lighter
    /// fills above, while 17 gets the white default fill.
    /// </summary>
    public static string GetParentFontColor(int groupCode)
    {
        if (groupCode == 12 || groupCode == 13 || groupCode == 14 || groupCode == 15 || groupCode == 16 || groupCode == 17)
            return "black";

        return "white";
    }
    #endregion

    #region Helper
    public int GetUnitCount()
    {
        int unitCount = 0;
        foreach (var stack in Stacks)
            unitCount += stack.UnitCount;

        return unitCount;
    }

    /// <summary>
    /// A British stack returns Britain at once. Otherwise German and Italian stacks together give
    /// GermanyItaly, and either alone gives that country. Other countries or no stacks give None.
    /// Example: stacks Germany, Italy, Britain return GermanyItaly before the British stack is
    /// reached.
    /// </summary>
    public UnitCountry GetCountry()
    {
        bool anyGermany = false;
        bool anyItaly = false;

        foreach (var stack in Stacks)
        {
            if (stack.Country == UnitCountry.Britain)
                return UnitCountry.Britain;

            if (stack.Country == UnitCountry.Germany)
                anyGermany = true;
            else if (stack.Country == UnitCountry.Italy)
                anyItaly = true;

            if (anyGermany && anyItaly)
                return UnitCountry.GermanyItaly;
        }

        if (anyGermany)
            return UnitCountry.Germany;
        if (anyItaly)
            return UnitCountry.Italy;

        return UnitCountry.None;
    }

    /// <summary>
    /// Starts from 0, so an empty group, or one whose units all have non-positive morale, returns
    /// 0.
    /// </summary>
    public float GetMaxMorale()
    {
        float maxMorale = 0;
        foreach (var stack in Stacks)
        {
            foreach (var unit in stack.Units)
            {
                if (unit.Morale > maxMorale)
                    maxMorale = unit.Morale;
            }
        }

        return maxMorale;
    }

    /// <summary>
    /// Returns the largest gap between MoraleMax and Morale over all units. For example, units at
    /// 40 of 100 and 90 of 100 give 60. An empty group gives 0.
    /// </summary>
    public float GetMaxMoraleNeed()
    {
        float maxMorale = 0;
        foreach (var stack in Stacks)
        {
            foreach (var unit in stack.Units)
            {
                float need = unit.MoraleMax - unit.Morale;

                if (need > maxMorale)
                    maxMorale = need;
            }
        }

        return maxMorale;
    }

    //Operations
    public static void TransferStack(Stack stack, Group fromGroup, Group toGroup)
    {
        // A stack holding the HQ never moves, and the source group keeps at least one stack. Both
        // cases return silently without touching either group.
        if (stack.HasHQ())
            return;

        if (fromGroup.Stacks.Count <= 1)
            return;

        fromGroup.RemoveStack(stack);
        toGroup.AddStack(stack);
    }

    public int GetBC()
    {
        int bc = 0;
        foreach (var stack in Stacks)
            bc += stack.BC;

        return bc;
    }

    public bool HasArmour()
    {
        foreach (var stack in Stacks)
        {
            if (stack.HasTank())
                return true;
        }

        return false;
    }

    /// <summary>
    /// Starts true so a new group is drawn once. The setters above and UpdateGroupArea raise it
    /// again.
    /// </summary>
    public bool NeedsRedraw = true;

    public List<AIEngagement> AIEngagements = new List<AIEngagement>();

    public List<AIArea> CurrentAreas = new List<AIArea>();

    public List<AIArea> CurrentAreasActive = new List<AIArea>();

    /// <summary>
    /// Every non-null area joins CurrentAreas, but only areas of stacks not in rout join
    /// CurrentAreasActive, each without duplicates. Nothing is removed here, and NeedsRedraw is
    /// raised even for a null area.
    /// </summary>
    public void UpdateGroupArea(AIArea area, Stack stack)
    {
        if (area != null && !CurrentAreas.Contains(area))
            CurrentAreas.Add(area);

        if (!stack.InRout && area != null && !CurrentAreasActive.Contains(area))
            CurrentAreasActive.Add(area);

        NeedsRedraw = true;
    }

    /// <summary>
    /// The zero vector and NullHex stand for no position until UpdateCentroid runs.
    /// </summary>
    public Vector3 CentroidPosition = Vector3.zero;
    public HexMap.HexCoordinates CentroidHex = GameGlobal.NullHex;
    public Vector3 CentroidPositionActive = Vector3.zero;
    public HexMap.HexCoordinates CentroidHexActive = GameGlobal.NullHex;

    /// <summary>
    /// Averages x and y of every unit's transform across all stacks, and separately over units not
    /// in rout; z is set to 0. Example: units at (0,0) and (4,2), with the second in rout, give a
    /// centroid of (2,1) and an active centroid of (0,0). Each average is converted to a hex with
    /// Util.Hex.
    /// </summary>
    public void UpdateCentroid()
    {
        int count = 0;
        float x = 0.0f;
        float y = 0.0f;
        int countActive = 0;
        float xActive = 0.0f;
        float yActive = 0.0f;

        for (int s = 0; s < Stacks.Count; s++)
        {
            Stack stack = Stacks[s];
            for (int u = 0; u < stack.Units.Count; u++)
            {
                Unit unit = stack.Units[u];
                x += unit.transform.position.x;
                y += unit.transform.position.y;
                count++;

                if (!unit.InRout)
                {
                    xActive += unit.transform.position.x;
                    yActive += unit.transform.position.y;
                    countActive++;
                }
            }
        }

        // With no units, the centroid resets to zero and NullHex instead of dividing by zero.
        if (count > 0)
        {
            x = x / count;
            y = y / count;
            CentroidPosition = new Vector3(x, y, 0);
            CentroidHex = Util.Hex(CentroidPosition);
        }
        else
        {
            CentroidPosition = Vector3.zero;
            CentroidHex = GameGlobal.NullHex;
        }

        // If every unit is in rout, the active centroid falls back to zero and NullHex while the
        // overall centroid stays set.
        if (countActive > 0)
        {
            xActive = xActive / countActive;
            yActive = yActive / countActive;
            CentroidPositionActive = new Vector3(xActive, yActive, 0);
            CentroidHexActive = Util.Hex(CentroidPositionActive);
        }
        else
        {
            CentroidPositionActive = Vector3.zero;
            CentroidHexActive = GameGlobal.NullHex;
        }
    }
    #endregion
    public bool DrawInitialized = false;
}
