/*
 * Serializable snapshot of one AI formation slot. It is keyed by the name of the first unit in the
 * slot's stack, and Create rebuilds the slot from that unit.
 */
using System;
using UnityEngine;

[Serializable]
public class AIFormationPositionSave
{
    public string UnitName;
    public UnitType TypeOfUnit;
    public HexSave Hex;
    public int Distance;

    public AIFormationPositionSave(AIFormationPosition formationPosition)
    {
        // Only the first unit's name is stored, so Stk must hold at least one unit when the slot
        // is saved.
        UnitName = formationPosition.Stk.Units[0].UnitName;
        TypeOfUnit = formationPosition.TypeOfUnit;
        Hex = new HexSave(formationPosition.Hex);
        Distance = formationPosition.Distance;
    }

    public AIFormationPosition Create()
    {
        Unit unit = ScenarioData.Units.Find(UnitName);
        // Returns null when the unit no longer exists or has no stack; AIFormationSave.Create
        // skips such slots.
        if (unit == null || unit.ParentStack == null)
        {
            return null;
        }

        return new AIFormationPosition(unit.ParentStack, TypeOfUnit, Hex.Hex(), Util.Position(Hex.Hex()), Distance);
    }
}
