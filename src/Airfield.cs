using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of airfields with lookups by id, by name and by hex.
/// </summary>
public class AirfieldList : List<Airfield>
{
    /// <summary>
    /// Same as FindById; air units and missions refer to their airfield by id.
    /// </summary>
    public Airfield Find(int airfieldId)
    {
        return FindById(airfieldId);
    }

    /// <summary>
    /// Returns the first airfield with this name, or null; names are not required to be unique.
    /// </summary>
    public Airfield Find(string airfieldName)
    {
        foreach (Airfield airfield in this)
        {
            if (airfield.AirfieldName == airfieldName)
                return airfield;
        }

        return null;
    }

    public Airfield FindById(int id)
    {
        foreach (Airfield airfield in this)
        {
            if (airfield.AirfieldId == id)
                return airfield;
        }

        return null;
    }

    public Airfield InHex(HexMap.HexCoordinates hex)
    {
        return InHex(hex.Col, hex.Row);
    }

    public Airfield InHex(int col, int row)
    {
        foreach (Airfield airfield in this)
        {
            // Returns the first airfield in the hex, or null when none is there.
            if (airfield.Hex.Equals(col, row))
                return airfield;
        }

        return null;
    }
}

public class Airfield : MonoBehaviour
{
    public int AirfieldId;
    public string AirfieldName;
    private bool isAxis;
    public bool IsEntry;
    public HexMap.HexCoordinates Hex;

    public bool IsAxis
    {
        get { return isAxis; }
        set
        {
            // Queues a network update only on a real change, as SupplySource does.
            if (isAxis != value)
            {
                // Copy to clients
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Airfield, AirfieldId);
            }
            isAxis = value;
        }
    }

    /// <summary>
    /// Builds an airfield from GameGlobal.AirfieldTemplate. It does not add itself to
    /// ScenarioData.Airfields; the callers do.
    /// </summary>
    public static Airfield Create(int airfieldId, string airfieldName, bool isAxis, bool isEntry, int col, int row)
    {
        GameObject go = Instantiate(GameGlobal.AirfieldTemplate, GameGlobal.DynamicFolder);
        Airfield airfield = go.GetComponent<Airfield>();
        airfield.AirfieldId = airfieldId;
        airfield.AirfieldName = airfieldName;
        // AirfieldId is set first so the queued update carries the right id.
        airfield.IsAxis = isAxis;
        airfield.IsEntry = isEntry;

        airfield.Hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        go.transform.position = Util.Position(airfield.Hex);

        return airfield;
    }

    public static void DestroyAirfield(Airfield airfield)
    {
        // Destroy takes effect at the end of the frame, so the object still exists when it leaves
        // the list.
        Destroy(airfield.gameObject);
        ScenarioData.Airfields.Remove(airfield);
    }

    /// <summary>
    /// Callers pass the position to match the hex.
    /// </summary>
    public void SetPosition(HexMap.HexCoordinates hexCoordinates, Vector3 hexPosition)
    {
        Hex = hexCoordinates;
        transform.position = hexPosition;
    }

    /// <summary>
    /// The number of air units based here, compared with AirManager.AirfieldCapacity.
    /// </summary>
    public int GetUnitCount()
    {
        // Counted as PanelInfo counts an airfield's totals: the side's units based here that are
        // not destroyed, whether on a mission or not.
        int count = 0;
        foreach (AirUnit airUnit in ScenarioData.AirUnits)
        {
            if (airUnit.AirfieldId == AirfieldId && airUnit.IsAxis == IsAxis && airUnit.State != AirMissionState.Destroyed)
            {
                count++;
            }
        }

        return count;
    }
}
