/*
 * Saves an Objective, including its hex and the optional time its control last changed. Create
 * rebuilds it through Objective.Create with the hex split into column and row.
 */
using HexMap;

[System.Serializable]
public class ObjectiveSave
{
    public int ObjectiveId;
    public string ObjectiveName;
    public bool IsAxis;
    public bool IsConsolidated;
    public string LastControlChange;
    public int Map;
    public HexSave Hex;

    public ObjectiveSave(Objective objective)
    {
        ObjectiveId = objective.ObjectiveId;
        ObjectiveName = objective.ObjectiveName;
        IsAxis = objective.IsAxis;
        IsConsolidated = objective.IsConsolidated;
        // A missing time is saved as null; otherwise it is kept to the second, unlike the
        // date-only strings in the campaign records. Create passes the string on without parsing
        // it.
        LastControlChange = objective.LastControlChange.HasValue ? objective.LastControlChange.Value.ToString("yyyy-MM-dd HH:mm:ss") : null;
        Map = objective.Map;
        Hex = new HexSave(objective.Hex);
    }

    public Objective Create()
    {
        return Objective.Create(ObjectiveId, ObjectiveName, IsAxis,
            IsConsolidated, LastControlChange, Map, Hex.Col, Hex.Row);
    }
}
