/*
 * Saves a Group as its scalar fields, the name of its HQ unit and the names of every unit in
 * ScenarioData whose GroupName equals the group's Name, sorted into a fixed order. Create looks
 * those names up in ScenarioData again, sets each unit's GroupName, collects each unit's stack
 * once, and builds the Group with a code supplied by the caller. Units and stacks are stored only
 * as names, so ScenarioData must already hold the units when Create runs.
 */
using System.Collections.Generic;
using System.Linq;
using HexMap;

[System.Serializable]
public class GroupSave
{
    public int GroupId;
    public string Name;
    public string FullName;
    public string ParentDivision;
    public bool IsAxis;
    public bool IsMobile;
    public string HQUnitName;
    public int CommandRange;
    public string AICurrentState;
    public string AICurrentDescription;
    public string AIOldState;
    public string AIOldDescription;
    public int AIConsolidationCounter;
    public string Locked;

    public List<string> UnitNames = new List<string>();

    public GroupSave(Group group)
    {
        GroupId = group.GroupId;
        Name = group.Name;
        FullName = group.FullName;
        ParentDivision = group.ParentDivision;
        IsAxis = group.IsAxis;
        IsMobile = group.IsMobile;
        CommandRange = group.CommandRange;

        AICurrentState = group.AICurrentState;
        AICurrentDescription = group.AICurrentDescription;
        AIOldState = group.AIOldState;
        AIOldDescription = group.AIOldDescription;
        AIConsolidationCounter = group.AIConsolidationCounter;
        Locked = group.Locked;

        // HQUnitName stays null when the group has no HQ unit.
        if (group.HQUnit != null)
        {
            HQUnitName = group.HQUnit.UnitName;
        }

        // Membership is found by scanning every unit for a matching GroupName, not read from the
        // group, so a unit whose GroupName differs is not saved with it.
        List<Unit> units = new List<Unit>();
        foreach (var unit in ScenarioData.Units)
        {
            if (unit.GroupName == group.Name)
            {
                units.Add(unit);
            }
        }

        UnitNames.Clear();
        // Sorts by type rank, then by the text after the slash, then by name. For example, a tank
        // "A/5" has rank 5 and comes after artillery "B/7" with rank 1, while artillery "C/3" and
        // "D/1" compare "3" and "1", so D/1 comes first.
        UnitNames.AddRange(units
                        .OrderBy(x => OrderByType(x))
                        .ThenBy(x => OrderByRegiment(x))
                        .ThenBy(x => x.UnitName)
                        .ThenBy(x => x.UnitName)
                        .Select(x => x.UnitName).ToList());
    }

    /// <summary>
    /// Sort rank: artillery 1, recon infantry 2, non-heavy anti-tank 3, heavy anti-tank 4, tank 5,
    /// and any other unit 6.
    /// </summary>
    private int OrderByType(Unit unit)
    {
        if (unit.TypeOfUnit == UnitType.Artillery)
        {
            return 1;
        }
        else if (unit.TypeOfUnit == UnitType.Infantry && unit.Symbol == UnitSymbol.Recon)
        {
            return 2;
        }
        else if (unit.TypeOfUnit == UnitType.AntiTank && !unit.IsHeavy)
        {
            return 3;
        }
        else if (unit.TypeOfUnit == UnitType.AntiTank && unit.IsHeavy)
        {
            return 4;
        }
        else if (unit.TypeOfUnit == UnitType.Tank)
        {
            return 5;
        }
        else
        {
            return 6;
        }
    }

    /// <summary>
    /// Returns the text after the first slash, for example "104" from "II/104". It returns an empty
    /// string when there is no slash or the name starts with one, and the empty string sorts first
    /// within a type rank.
    /// </summary>
    private string OrderByRegiment(Unit unit)
    {
        int index = unit.UnitName.IndexOf("/");
        if (index > 0)
        {
            return unit.UnitName.Substring(index + 1);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// The code goes straight to the Group constructor; the record does not store it.
    /// </summary>
    public Group Create(int code)
    {
        Unit hqUnit = ScenarioData.Units.Find(HQUnitName);

        StackList stackList = new StackList();
        foreach (var unitName in UnitNames)
        {
            // Puts each listed unit back into this group by name. The result of Find is
            // dereferenced without a null check.
            ScenarioData.Units.Find(unitName).GroupName = Name;

            Stack stack = ScenarioData.GetUnitStack(unitName);
            // Several units can share a stack, so each stack is added only once, and units without
            // a stack are skipped.
            if (stack != null && !stackList.Contains(stack))
            {
                stackList.Add(stack);
            }
        }

        Group group = new Group(
            GroupId, Name, FullName, ParentDivision, IsAxis, IsMobile,
            code, hqUnit, CommandRange, AICurrentState, AICurrentDescription,
            AIOldState, AIOldDescription, AIConsolidationCounter, Locked,
            stackList);

        return group;
    }
}
