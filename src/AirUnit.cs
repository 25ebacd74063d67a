/*
 * Models an air unit whose status comes from its mission id, mission state, remaining sorties,
 * reload timer and today's scenario weather. The setters for airfield, state, mission id, sorties
 * and reload timer call GameGlobal.AddMultiplayerCycle with Data_AirUnit and the unit id only when
 * the value changes, so repeated equal assignments add nothing. Static helpers map a model string
 * to side, country and unit type. AirUnitList gives linear lookups by name or id.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirUnit {

  public static string Model_B24 = "B-24";

  public static string Model_B25 = "B-25";

  public static string Model_B26 = "B-26";

  public static string Model_Baltimore = "Baltimore";

  public static string Model_BlenIV = "Blen IV";

  public static string Model_Boston = "Boston";

  public static string Model_HurrIID = "Hurr IID";

  public static string Model_Maryld = "Maryld";

  public static string Model_Wellington = "Wellington";

  public static string Model_Br20 = "Br.20";

  public static string Model_Ca309 = "Ca.309";

  public static string Model_He111h = "He.111h";

  public static string Model_Ju87b = "Ju.87b";

  public static string Model_Ju87d = "Ju.87d";

  public static string Model_Ju88 = "Ju.88";

  public static string Model_SM79 = "SM.79";

  public int AirUnitId;

  public string AirUnitName;

  public string Model;

  private int airfieldId;

  public bool IsAxis;

  public UnitCountry Country;

  public AirUnitType TypeOfUnit;

  public int Firepower;

  public int CombatRadius;

  private AirMissionState state;

  /// <summary>
  /// -1 means no mission; the status properties below test against it.
  /// </summary>
  private int airMissionId;
  public AirMission Mission;

  private int availableMissions;

  private float readyInSeconds;

  public int AirfieldId {
    get { return airfieldId; }
    set {
      if (airfieldId != value)
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirUnit, AirUnitId);
      airfieldId = value;
    }
  }

  public AirMissionState State {
    get { return state; }
    set {
      if (state != value)
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirUnit, AirUnitId);
      state = value;
    }
  }

  public int AirMissionId {
    get { return airMissionId; }
    set {
      if (airMissionId != value)
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirUnit, AirUnitId);
      airMissionId = value;
      // Mission is looked up again on every set, even when the id is unchanged, so it always
      // matches ScenarioData.AirMissions.FindById for the current id.
      this.Mission = ScenarioData.AirMissions.FindById(value);
    }
  }

  public int AvailableMissions {
    get { return availableMissions; }
    set {
      if (availableMissions != value)
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirUnit, AirUnitId);
      availableMissions = value;
    }
  }

  public float ReadyInSeconds {
    get { return readyInSeconds; }
    set {
      // Changes count only in whole minutes rounded up: going from 125 to 121 seconds keeps the
      // ceiling at 3 and sends nothing, while 120 gives 2 and triggers the cycle.
      if (Mathf.CeilToInt(readyInSeconds / 60.0f) != Mathf.CeilToInt(value / 60.0f))
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirUnit, AirUnitId);
      readyInSeconds = value;
    }
  }

  public bool OnMission {
    get {
      return this.AirMissionId != -1 && this.State == AirMissionState.Active;
    }
  }

  public bool Landed {
    get {
      return this.AirMissionId == -1 && this.State == AirMissionState.Active;
    }
  }

  public bool Reloading {
    get {
      return this.AirMissionId == -1 && this.AvailableMissions > 0 && this.ReadyInSeconds > 0 && this.State == AirMissionState.Active;
    }
  }

  public bool Ready {
    get {
      // Needs the timer at exactly 0, while Reloading needs it above 0, so a negative timer
      // satisfies neither; a sandstorm also blocks Ready.
      return this.AirMissionId == -1 && this.AvailableMissions > 0 && this.ReadyInSeconds == 0 && this.State == AirMissionState.Active && ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm;
    }
  }

  public bool Used {
    get {
      // Used also excludes sandstorm days, so on those days a unit with no sorties left reports
      // neither Ready nor Used.
      return this.AirMissionId == -1 && this.AvailableMissions == 0 && this.State == AirMissionState.Active && ScenarioData.ScenarioWeatherToday != WeatherType.Sandstorm;
    }
  }

  public int CloseRange {
    get {
      // Non-bombers get a fixed 60; bombers use their own CombatRadius.
      return this.TypeOfUnit != AirUnitType.Bomber ? 60 : CombatRadius;
    }
  }

  public string AirfieldName {
    get {
      Airfield a = ScenarioData.Airfields.Find(this.AirfieldId);
      // An unknown airfield id gives an empty name rather than null.
      return a != null ? a.AirfieldName : "";
    }
  }

  public HexMap.HexCoordinates Hex {
    get {
      // GameGlobal.NullHex is returned whenever no mission was resolved.
      return this.Mission != null ? this.Mission.PositionTarget.Hex() : GameGlobal.NullHex;
    }
  }

  public AirUnit(int airUnitId, string airUnitName, string model, int airfieldId, bool isAxis, UnitCountry country, AirUnitType typeOfUnit, int firepower, int combatRadius,
    AirMissionState state, int airMissionId, int availableMissions, float readyInSeconds) {

    // AirUnitId is set first because the property setters below pass it to AddMultiplayerCycle,
    // and each one fires here when its argument differs from the field's default.
    this.AirUnitId = airUnitId;

    this.AirUnitName = airUnitName;

    this.Model = model;

    this.AirfieldId = airfieldId;

    this.IsAxis = isAxis;

    this.Country = country;

    this.TypeOfUnit = typeOfUnit;

    this.Firepower = firepower;
    this.CombatRadius = combatRadius;

    this.State = state;

    this.AirMissionId = airMissionId;

    this.AvailableMissions = availableMissions;

    this.ReadyInSeconds = readyInSeconds;
  }

  /// <summary>
  /// Bomber and Recon both give 72; any other type gives 0.
  /// </summary>
  public static int StrengthInNumbers(AirUnitType airUnitType) {
    int result = 0;
    if (airUnitType == AirUnitType.Bomber)
      result = 72;
    else if (airUnitType == AirUnitType.Recon)
      result = 72;
    return result;
  }

  public static bool IsAxisModel(string airModel) {
    if(airModel == Model_Br20 || airModel == Model_Ca309 || airModel == Model_He111h || airModel == Model_Ju87b
      || airModel == Model_Ju87d || airModel == Model_Ju88 || airModel == Model_SM79) {
      return true;
    }
    return false;
  }
  
  public static UnitCountry GetModelCountry(string airModel) {
    if(airModel == Model_Br20 || airModel == Model_Ca309 || airModel == Model_SM79) {
      return UnitCountry.Italy;
    } else if(airModel == Model_He111h || airModel == Model_Ju87b || airModel == Model_Ju87d || airModel == Model_Ju88) {
      return UnitCountry.Germany;
    }
    // Any string not in the Italian or German lists, unknown names included, falls through to
    // Britain.
    return UnitCountry.Britain;
  }

  public static AirUnitType GetModelType(string airModel) {
    // Only Maryld and Ca.309 are recon; every other string, unknown ones included, is treated as a
    // bomber.
    if(airModel == Model_Maryld || airModel == Model_Ca309) {
      return AirUnitType.Recon;
    }
    return AirUnitType.Bomber;
  }
}

public class AirUnitList : List<AirUnit>  {
  /// <summary>
  /// Returns the first unit whose name matches, or null if none does.
  /// </summary>
  public AirUnit Find(string airUnitName) {
    foreach (AirUnit airUnit in this)
      if (airUnit.AirUnitName == airUnitName)
        return airUnit;

    return null;
  }
  
  public AirUnit FindById(int id) {
    foreach (AirUnit airUnit in this)
      if (airUnit.AirUnitId == id) 
        return airUnit;

    return null;
  }

  public new void Add(AirUnit airUnit) {
    base.Add(airUnit);
  }

  public new bool Remove(AirUnit airUnit) {
    return base.Remove(airUnit);
  }

}
