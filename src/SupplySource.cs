/*
 * SupplySourceList looks up supply sources by id, name or hex, and each lookup returns the first
 * match or null. SupplySource is the scene component for one source: Create instantiates it from a
 * template, fills in its data, places it on its hex, registers it in ScenarioData.SupplySources
 * and caches its child UI objects. IsAxis and VisibleToEnemy queue a multiplayer data message
 * whenever their value changes, while the other public fields change silently. Each frame, Update
 * shows or hides the cached child objects based on the current side, visibility and map flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupplySourceList : List<SupplySource>
{
    public SupplySource FindById(int id)
    {
        foreach (SupplySource ss in this)
        {
            if (ss.SupplySourceId == id)
                return ss;
        }

        return null;
    }
    public SupplySource Find(string supplySourceName)
    {
        foreach (SupplySource ss in this)
        {
            if (ss.SupplySourceName == supplySourceName)
                return ss;
        }

        return null;
    }

    public SupplySource InHex(HexMap.HexCoordinates hex)
    {
        // Delegates to the column-and-row overload so both lookups share one comparison.
        return InHex(hex.Col, hex.Row);
    }

    public SupplySource InHex(int col, int row)
    {
        foreach(SupplySource ss in this)
        {
            if (ss.Hex.Equals(col, row))
                return ss;
        }
        return null;
    }
}

public class SupplySource : MonoBehaviour
{
    public int SupplySourceId;
    public string SupplySourceName;
    private bool isAxis;
    /// <summary>
    /// IsEntry is a plain field, so changing it queues no multiplayer message, unlike IsAxis.
    /// </summary>
    public bool IsEntry = false;
    private bool visibleToEnemy;
    public int Map; //1:New Map 2:Old Map
    public int DistanceToDump;
    public float FuelSupply;
    public HexMap.HexCoordinates Hex;
    public bool IsSelected = false;
    private GameObject _UI_SupplySource;
    private GameObject _UI_ControlAX;
    private GameObject _UI_ControlAL;
    private GameObject _UI_Entry;
    private GameObject _UI_Select;
    private GameObject _UI_FrameNEW;

    public bool IsAxis
    {
        get { return isAxis; }
        set
        {
            // Only a real change queues the Data_SupplySource message; assigning the same value
            // again sends nothing.
            if (isAxis != value)
            {
                // Copy to clients
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_SupplySource, SupplySourceId);
            }
            isAxis = value;
        }
    }

    public bool VisibleToEnemy
    {
        get { return visibleToEnemy; }
        set
        {
            if (visibleToEnemy != value)
            {
                // Copy to clients
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_SupplySource, SupplySourceId);
            }
            visibleToEnemy = value;
        }
    }

    private void InitializeUI()
    {
        _UI_SupplySource = transform.Find("SupplySource").gameObject;
        _UI_ControlAX = transform.Find("Control").Find("ControlAX").gameObject;
        _UI_ControlAL = transform.Find("Control").Find("ControlAL").gameObject;
        _UI_Entry = transform.Find("Entry").gameObject;
        _UI_Select = transform.Find("Select").gameObject;
        _UI_FrameNEW = transform.Find("FrameNEW").gameObject;
    }

	private void Update()
	{
		// Visible when Util.IsAxisOrScenarioEditor holds for this side or the source is marked
		// visible to the enemy; every marker below is hidden when it is not.
		bool isVisible = (Util.IsAxisOrScenarioEditor(IsAxis) || VisibleToEnemy);
		_UI_SupplySource.SetActive(isVisible);

        // When visible, exactly one of the two control markers is on, chosen by IsAxis.
        _UI_ControlAX.SetActive(isVisible && IsAxis);
        _UI_ControlAL.SetActive(isVisible && !IsAxis);

        _UI_Entry.SetActive(isVisible && IsEntry);
        _UI_FrameNEW.SetActive(isVisible && GameGlobal.ShowNewMap);
    }

    public static SupplySource Create(int supplySourceId, string supplySourceName, bool isAxis, bool isEntry, bool visibleToEnemy, int map, int distanceToDump, float fuelSupply, int col, int row, bool addToList=true)
    {
        GameObject go = Instantiate(GameGlobal.SupplySourceTemplate, GameGlobal.DynamicFolder);
        SupplySource supplySource = go.GetComponent<SupplySource>();
        supplySource.SupplySourceId = supplySourceId;
        supplySource.SupplySourceName = supplySourceName;
        supplySource.IsAxis = isAxis; //<--This will send messages to the client...
        supplySource.IsEntry = isEntry;
        // As with IsAxis, a message is queued here only when visibleToEnemy is true, since the
        // field starts false.
        supplySource.VisibleToEnemy = visibleToEnemy;
        supplySource.Map = map;
        supplySource.DistanceToDump = distanceToDump;
        supplySource.FuelSupply = fuelSupply;

        HexMap.HexCoordinates hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        supplySource.Hex = hex;

        go.transform.position = Util.Position(supplySource.Hex);

        if (addToList)
            ScenarioData.SupplySources.Add(supplySource);

        // Caches the child objects that Update and ShowSelect use; Create is the only shown path
        // that fills them.
        supplySource.InitializeUI();

        return supplySource;
    }

    public static void DestroySupplySource(SupplySource supplySource)
    {
        // Unity's Destroy takes effect at the end of the frame, while removal from
        // ScenarioData.SupplySources happens immediately.
        Destroy(supplySource.gameObject);
        ScenarioData.SupplySources.Remove(supplySource);
    }

    /// <summary>
    /// Nothing checks that hexPosition matches hexCoordinates; Create derives the position with
    /// Util.Position instead.
    /// </summary>
    public void SetPosition(HexMap.HexCoordinates hexCoordinates, Vector3 hexPosition)
    {
        Hex = hexCoordinates;
        transform.position = hexPosition;
    }

    public bool InHex(HexMap.HexCoordinates hexCoordinates)
    {
        return InHex(hexCoordinates.Col, hexCoordinates.Row);
    }

    public bool InHex(int col, int row)
    {
        // Compares through the hex's Equals overload that takes a column and row.
        if (Hex.Equals(col, row))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ShowSelect(bool show)
    {
        // Keeps the Select child and IsSelected in step; Update does not touch the Select child.
        _UI_Select.SetActive(show);
        IsSelected = show;
    }
}
