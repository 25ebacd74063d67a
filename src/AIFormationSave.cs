/*
 * Converts an AIFormation to a serializable form and back. Hexes are stored as HexSave, and each
 * formation slot is stored as an AIFormationPositionSave. Create rebuilds the formation and
 * recomputes its world destination point from the saved hex. Slots whose unit cannot be found
 * again are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AIFormationSave
{
    public int FormationId;
    public bool IsAxis;
    public AIFormationType TypeOfFormation;
    public HexSave DestinationHex;
    public int FormationHexDistance;
    public HexSave OriginalDestinationHex;
    public List<AIFormationPositionSave> FormationPositions = new List<AIFormationPositionSave>();

    public AIFormationSave(AIFormation formation)
    {
        FormationId = formation.FormationId;
        IsAxis = formation.IsAxis;
        TypeOfFormation = formation.TypeOfFormation;
        DestinationHex = new HexSave(formation.DestinationHex);
        FormationHexDistance = formation.FormationHexDistance;
        OriginalDestinationHex = new HexSave(formation.OriginalDestinationHex);
        // Clears the list made by the field initializer, so the saved slots are exactly the
        // formation's current slots in their current order.
        FormationPositions.Clear();
        foreach (AIFormationPosition formationPosition in formation.FormationPositions)
        {
            FormationPositions.Add(new AIFormationPositionSave(formationPosition));
        }
    }

    public AIFormation Create()
    {
        AIFormation formation = new AIFormation();
        formation.FormationId = FormationId;
        formation.IsAxis = IsAxis;
        formation.TypeOfFormation = TypeOfFormation;
        // DestinationPoint is not saved; it is derived from DestinationHex through Util.Position
        // on every load.
        formation.DestinationPoint = Util.Position(DestinationHex.Hex());
        formation.DestinationHex = DestinationHex.Hex();
        formation.FormationHexDistance = FormationHexDistance;
        formation.OriginalDestinationHex = OriginalDestinationHex.Hex();
        foreach (AIFormationPositionSave formationPositionSave in FormationPositions)
        {
            AIFormationPosition newFormationPosition = formationPositionSave.Create();
            // A null result means the slot's unit is gone, so a loaded formation can hold fewer
            // slots than were saved.
            if (newFormationPosition != null)
            {
                formation.FormationPositions.Add(newFormationPosition);
            }
        }
        return formation;
    }
}
