/// <summary>
/// Serializable snapshot of an AirUnit: the constructor copies thirteen fields one to one, and
/// Create passes them back in the same order to the AirUnit constructor.
/// </summary>
[System.Serializable]
public class AirUnitSave
{
    public int AirUnitId;
    public string AirUnitName;
    public string Model;
    public int AirfieldId;
    public bool IsAxis;
    public UnitCountry Country;
    public AirUnitType TypeOfUnit;
    public int Firepower;
    public int CombatRadius;
    public AirMissionState State;
    public int AirMissionId;
    public int AvailableMissions;
    public float ReadyInSeconds;

    public AirUnitSave(AirUnit airUnit)
    {
        AirUnitId = airUnit.AirUnitId;
        AirUnitName = airUnit.AirUnitName;
        Model = airUnit.Model;
        AirfieldId = airUnit.AirfieldId;
        IsAxis = airUnit.IsAxis;
        Country = airUnit.Country;
        TypeOfUnit = airUnit.TypeOfUnit;
        Firepower = airUnit.Firepower;
        CombatRadius = airUnit.CombatRadius;
        State = airUnit.State;
        // The unit refers to its mission only through this id, the same number AirMissionSave
        // stores as AirMissionId.
        AirMissionId = airUnit.AirMissionId;
        AvailableMissions = airUnit.AvailableMissions;
        ReadyInSeconds = airUnit.ReadyInSeconds;
    }

    public AirUnit Create()
    {
        // The argument order must match the AirUnit constructor's parameters; many of them are
        // ints, so a swap would still compile but would put values in the wrong fields.
        AirUnit airUnit = new AirUnit(
                                AirUnitId, AirUnitName, Model, AirfieldId, IsAxis, Country, TypeOfUnit, Firepower, CombatRadius, State, AirMissionId, AvailableMissions, ReadyInSeconds);

        return airUnit;
    }

}
