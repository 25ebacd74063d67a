/*
 * Represents a map objective on a hex grid: its id, name, controlling side, consolidation flag and
 * time of last control change, plus the child objects that draw it. Create instantiates the
 * template under the dynamic folder, fills the fields, places the object from an offset column and
 * row, and wires up its visuals through InitializeUI. InitializeUI must run before Update, because
 * Update reads the cached children every frame. Changing IsAxis queues a multiplayer data message
 * for the objective and stamps the change time. ObjectiveList adds linear lookups by id, name and
 * hex, each returning the first match or null.
 */
using HexMap;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Objective : MonoBehaviour
{
    #region Property

    public int ObjectiveId;
    public string ObjectiveName;
    private bool isAxis = false;
    /// <summary>
    /// Only a real change of side queues the network message and updates LastControlChange;
    /// assigning the same value just stores it. Example: going from false to true queues
    /// Data_Objective with ObjectiveId and sets the time to ScenarioData.GameTime.
    /// </summary>
    public bool IsAxis
    {
        get { return isAxis; }
        set
        {
            if (isAxis != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Objective, ObjectiveId);
                LastControlChange = ScenarioData.GameTime;
            }

            isAxis = value;
        }
    }

    public bool IsConsolidated;
    public DateTime? LastControlChange;

    public int Map;
    public HexCoordinates Hex;

    #endregion

    /// <summary>
    /// Caches the child objects that Update and ShowSelect toggle, so calling either of those
    /// before this method fails on null fields.
    /// </summary>
    public void InitializeUI()
    {
        _UI_Sprite = transform.Find("Sprite").gameObject;
        _UI_ObjectiveName = transform.Find("Canvas").Find("ObjectiveName").gameObject;
        _UI_ControlAX = transform.Find("Control").Find("ControlAX").gameObject;
        _UI_ControlAL = transform.Find("Control").Find("ControlAL").gameObject;
        _UI_Select = transform.Find("Select").gameObject;
        _UI_FrameNEW = transform.Find("FrameNEW").gameObject;

        transform.Find("Canvas").Find("ObjectiveName").GetComponent<TextMeshProUGUI>().text = ObjectiveName;

        // Hides the base map label that shares this objective's name, trying the exact name first
        // and then the upper-case form. Labels are left alone in the scenario editor and for empty
        // or null names.
        if (ObjectiveName != null && ObjectiveName != "" && GameGlobal.State != GameState.ScenarioEditor)
        {
            var label = GameGlobal.MapLabelCanvas.Find(ObjectiveName);
            if (label == null)
            {
                label = GameGlobal.MapLabelCanvas.Find(ObjectiveName.ToUpper());
            }
            if (label != null)
            {
                label.gameObject.SetActive(false);
            }
        }

        // The minimap icons are found here and then follow IsAxis in Update.
        _UI_MinimapAX = transform.Find("MinimapIconObjectiveAX").gameObject;
        _UI_MinimapAL = transform.Find("MinimapIconObjectiveAL").gameObject;
        _UI_MinimapAX.SetActive(IsAxis);
        _UI_MinimapAL.SetActive(!IsAxis);
    }

    /// <summary>
    /// Runs every frame. ShowNewMap switches between the sprite-and-name view and FrameNEW, while
    /// the control and minimap icons show exactly one side based on IsAxis.
    /// </summary>
    private void Update()
    {
        _UI_Sprite.SetActive(!GameGlobal.ShowNewMap);
        _UI_ObjectiveName.SetActive(!GameGlobal.ShowNewMap);
        _UI_ControlAX.SetActive(IsAxis);
        _UI_ControlAL.SetActive(!IsAxis);
        _UI_MinimapAX.SetActive(IsAxis);
        _UI_MinimapAL.SetActive(!IsAxis);
        _UI_FrameNEW.SetActive(GameGlobal.ShowNewMap);
    }

    #region Create & Destroy

    public static Objective Create(
        int objectiveId,
        string objectiveName,
        bool isAxis,
        bool isConsolidated,
        string lastControlChange,
        int map,
        int col,
        int row
        )
    {
        //build object
        GameObject obj = Instantiate(GameGlobal.ObjectiveTemplate, GameGlobal.DynamicFolder);
        Objective objective = obj.GetComponent<Objective>();
        objective.ObjectiveId = objectiveId;
        objective.ObjectiveName = objectiveName;
        // ObjectiveId is already set at this point, so a change from the default false queues a
        // message for the right objective. The time stamp the setter writes is then replaced by
        // the parsed value below.
        objective.IsAxis = isAxis;
        objective.IsConsolidated = isConsolidated;
        // A null string leaves the time unset; otherwise DateTime.Parse is used, which throws on
        // text it cannot read.
        objective.LastControlChange = lastControlChange == null ? null : (DateTime?)DateTime.Parse(lastControlChange);

        objective.Map = map;
        HexCoordinates hex = HexCoordinates.FromOffsetCoordinates(col, row);
        objective.Hex = hex;
        // The world position is derived from the hex, so the stored Hex and the transform start
        // out in step.
        obj.transform.position = Util.Position(objective.Hex);
        objective.InitializeUI();
        return objective;
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, while the removal from ScenarioData.Objectives
    /// happens immediately.
    /// </summary>
    public static void DestroyObjective(Objective objective)
    {
        Destroy(objective.gameObject);
        ScenarioData.Objectives.Remove(objective);
    }

    #endregion

    #region Movement

    /// <summary>
    /// The caller supplies the matching world position; unlike in Create, it is not computed from
    /// the coordinates here.
    /// </summary>
    public void SetPosition(HexCoordinates hexCoordinates, Vector3 hexPosition)
    {
        Hex = hexCoordinates;
        this.transform.position = hexPosition;
    }

    #endregion

    public bool InHex(HexCoordinates hexCoordinates)
    {
        return InHex(hexCoordinates.Col, hexCoordinates.Row);
    }

    public bool InHex(int col, int row)
    {
        if (Hex.Equals(col, row))
        {
            return true;
        }

        return false;
    }

    #region Selection

    public bool IsSelected;

    /// <summary>
    /// Keeps IsSelected in step with the visible selection highlight.
    /// </summary>
    public void ShowSelect(bool show)
    {
        _UI_Select.SetActive(show);
        IsSelected = show;
    }

    #endregion Selection

    #region UI
    private GameObject _UI_Sprite, _UI_ObjectiveName, _UI_ControlAX, _UI_ControlAL, _UI_Select, _UI_FrameNEW;
    private GameObject _UI_MinimapAX, _UI_MinimapAL;
    #endregion
}

public class ObjectiveList : List<Objective>
{
    public Objective FindById(int id)
    {
        foreach (var objective in this)
        {
            if (objective.ObjectiveId == id)
            {
                return objective;
            }
        }

        return null;
    }

    /// <summary>
    /// Names are compared exactly, so case matters, and a null name matches the first objective
    /// that has no name.
    /// </summary>
    public Objective Find(string objectiveName)
    {
        foreach (var objective in this)
        {
            if (objective.ObjectiveName == objectiveName)
            {
                return objective;
            }
        }

        return null;
    }

    public Objective InHex(HexCoordinates hex)
    {
        return InHex(hex.Col, hex.Row);
    }

    /// <summary>
    /// If several objectives share a hex, only the first one in list order is returned.
    /// </summary>
    public Objective InHex(int col, int row)
    {
        foreach (var objective in this)
        {
            if (objective.Hex.Equals(col,row))
            {
                return objective;
            }
        }

        return null;
    }
}
