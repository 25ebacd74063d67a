/*
 * Represents minefields on a hex map and keeps their on-screen marker, multiplayer sync calls and
 * map grids in step with their state. MinefieldList scans a plain list by id or by hex. Each
 * Minefield stores its id, map, hex, side, state percentage and clearing flag. Its StatePercent
 * and IsRemoving setters call GameGlobal.AddMultiplayerCycle when the visible value changes, and
 * Update redraws the sprite and text every frame from those values. Create and DestroyMinefield
 * add and remove an instance in ScenarioData.Minefields and MapManager.GridMinefield, and
 * DestroyMinefield can write the stored per-hex grid bytes back into the GameGlobal arrays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// A List of minefields with linear lookups; lookups return null when nothing matches, and callers
/// must check for that.
/// </summary>
public class MinefieldList : List<Minefield>
{
    /// <summary>
    /// Scans in list order and returns the first minefield whose MinefieldId equals id, so if two
    /// share an id the earlier one wins; an empty list gives null.
    /// </summary>
    public Minefield FindById(int id)
    {
        foreach (Minefield minefield in this)
        {
            if (minefield.MinefieldId == id)
            {
                return minefield;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Forwards the coordinate's Col and Row to the int overload, so both overloads match in the
    /// same way.
    /// </summary>
    public Minefield InHex(HexMap.HexCoordinates hex)
    {
        return InHex(hex.Col, hex.Row);
    }

    /// <summary>
    /// Returns the first minefield whose Hex.Equals(col, row) is true, or null; the cost grows with
    /// the number of minefields.
    /// </summary>
    public Minefield InHex(int col, int row)
    {
        foreach (Minefield minefield in this)
        {
            if (minefield.Hex.Equals(col, row))
            {
                return minefield;
            }
        }
        
        return null;
    }
}

/// <summary>
/// One minefield marker on the map. Create builds it and DestroyMinefield removes it; Update draws
/// it each frame from IsAxis, StatePercent, IsRemoving and GameGlobal.ShowNewMap.
/// </summary>
public class Minefield : MonoBehaviour
{
    /// <summary>
    /// Key used by MinefieldList.FindById, and the id passed with each sync call made by the
    /// setters and by Create.
    /// </summary>
    public int MinefieldId;
    public int Map;
    /// <summary>
    /// Set by Create and SetPosition. Read by InHex, DestroyMinefield and ReturnOldWeights to find
    /// this minefield's grid cell.
    /// </summary>
    public HexMap.HexCoordinates Hex;
    /// <summary>
    /// Chooses between the AX and AL sprite sets in Update.
    /// </summary>
    public bool IsAxis;
    /// <summary>
    /// Private backing field, so changes from other code go through the setter and its sync check.
    /// </summary>
    private float statePercent;
    public float StatePercent
    {
        get
        {
            return statePercent;
        }

        set
        {
            // Compares rounded-up values, so only a change in the whole-percent step triggers a
            // sync call. For example, 41.2 to 41.9 rounds to 42 both times and sends nothing,
            // while 41.9 to 42.1 goes from 42 to 43 and sends one call.
            if (Mathf.CeilToInt(statePercent) != Mathf.CeilToInt(value))
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Minefield, MinefieldId, null, 0);
            }

            // Stored after the comparison, so the check sees the old value against the new one.
            statePercent = value;
        }
    }
    private bool isRemoving;
    public bool IsRemoving
    {
        get
        {
            return isRemoving;
        }

        set
        {
            // Makes a sync call only when the flag actually flips; setting the same value again
            // sends nothing.
            if (isRemoving != value)
            {
                GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_Minefield, MinefieldId, null, 0);
            }

            isRemoving = value;
        }
    }
    /// <summary>
    /// Two parallel sets of twenty sprites, one under Canvas/Sprite and one under Canvas/SpriteNEW.
    /// Each set has one sprite per side and per tens band of StatePercent. For any non-NaN
    /// StatePercent, Update turns on one sprite inside the folder that ShowNewMap selects.
    /// </summary>
    private GameObject _UI_SpriteFolder;
    private GameObject _UI_SpriteMinefieldAX_10;
    private GameObject _UI_SpriteMinefieldAX_9;
    private GameObject _UI_SpriteMinefieldAX_8;
    private GameObject _UI_SpriteMinefieldAX_7;
    private GameObject _UI_SpriteMinefieldAX_6;
    private GameObject _UI_SpriteMinefieldAX_5;
    private GameObject _UI_SpriteMinefieldAX_4;
    private GameObject _UI_SpriteMinefieldAX_3;
    private GameObject _UI_SpriteMinefieldAX_2;
    private GameObject _UI_SpriteMinefieldAX_1;
    private GameObject _UI_SpriteMinefieldAL_10;
    private GameObject _UI_SpriteMinefieldAL_9;
    private GameObject _UI_SpriteMinefieldAL_8;
    private GameObject _UI_SpriteMinefieldAL_7;
    private GameObject _UI_SpriteMinefieldAL_6;
    private GameObject _UI_SpriteMinefieldAL_5;
    private GameObject _UI_SpriteMinefieldAL_4;
    private GameObject _UI_SpriteMinefieldAL_3;
    private GameObject _UI_SpriteMinefieldAL_2;
    private GameObject _UI_SpriteMinefieldAL_1;
    private GameObject _UI_SpriteNEWFolder;
    private GameObject _UI_SpriteNEWMinefieldAX_10;
    private GameObject _UI_SpriteNEWMinefieldAX_9;
    private GameObject _UI_SpriteNEWMinefieldAX_8;
    private GameObject _UI_SpriteNEWMinefieldAX_7;
    private GameObject _UI_SpriteNEWMinefieldAX_6;
    private GameObject _UI_SpriteNEWMinefieldAX_5;
    private GameObject _UI_SpriteNEWMinefieldAX_4;
    private GameObject _UI_SpriteNEWMinefieldAX_3;
    private GameObject _UI_SpriteNEWMinefieldAX_2;
    private GameObject _UI_SpriteNEWMinefieldAX_1;
    private GameObject _UI_SpriteNEWMinefieldAL_10;
    private GameObject _UI_SpriteNEWMinefieldAL_9;
    private GameObject _UI_SpriteNEWMinefieldAL_8;
    private GameObject _UI_SpriteNEWMinefieldAL_7;
    private GameObject _UI_SpriteNEWMinefieldAL_6;
    private GameObject _UI_SpriteNEWMinefieldAL_5;
    private GameObject _UI_SpriteNEWMinefieldAL_4;
    private GameObject _UI_SpriteNEWMinefieldAL_3;
    private GameObject _UI_SpriteNEWMinefieldAL_2;
    private GameObject _UI_SpriteNEWMinefieldAL_1;
    /// <summary>
    /// Text labels that Update fills only while the minefield is being cleared.
    /// </summary>
    private TextMeshProUGUI _UI_Action;
    private TextMeshProUGUI _UI_StatePercent;
    
    
    /// <summary>
    /// Per-hex byte values, one for each GameGlobal array of the same name. ReturnOldWeights writes
    /// each one into that array at this hex's cell, replacing what the grid holds there.
    /// </summary>
    public byte GridStandAX1;
    public byte GridStandAX2;
    public byte GridStandAX3;
    public byte GridStandAX4;
    public byte GridStandAX5;
    public byte GridStandAX6;
    public byte GridStandAL1;
    public byte GridStandAL2;
    public byte GridStandAL3;
    public byte GridStandAL4;
    public byte GridStandAL5;
    public byte GridStandAL6;
    public byte GridMotAX1;
    public byte GridMotAX2;
    public byte GridMotAX3;
    public byte GridMotAX4;
    public byte GridMotAX5;
    public byte GridMotAX6;
    public byte GridMotAL1;
    public byte GridMotAL2;
    public byte GridMotAL3;
    public byte GridMotAL4;
    public byte GridMotAL5;
    public byte GridMotAL6;
    public byte GridRoadAX1;
    public byte GridRoadAX2;
    public byte GridRoadAX3;
    public byte GridRoadAX4;
    public byte GridRoadAX5;
    public byte GridRoadAX6;
    public byte GridRoadAL1;
    public byte GridRoadAL2;
    public byte GridRoadAL3;
    public byte GridRoadAL4;
    public byte GridRoadAL5;
    public byte GridRoadAL6;
    public byte GridClearAX1;
    public byte GridClearAX2;
    public byte GridClearAX3;
    public byte GridClearAX4;
    public byte GridClearAX5;
    public byte GridClearAX6;
    public byte GridClearAL1;
    public byte GridClearAL2;
    public byte GridClearAL3;
    public byte GridClearAL4;
    public byte GridClearAL5;
    public byte GridClearAL6;
    public byte GridSupplyAX1;
    public byte GridSupplyAX2;
    public byte GridSupplyAX3;
    public byte GridSupplyAX4;
    public byte GridSupplyAX5;
    public byte GridSupplyAX6;
    public byte GridSupplyAL1;
    public byte GridSupplyAL2;
    public byte GridSupplyAL3;
    public byte GridSupplyAL4;
    public byte GridSupplyAL5;
    public byte GridSupplyAL6;
    /// <summary>
    /// These six are not written back by ReturnOldWeights.
    /// </summary>
    public byte CombatGrid1;
    public byte CombatGrid2;
    public byte CombatGrid3;
    public byte CombatGrid4;
    public byte CombatGrid5;
    public byte CombatGrid6;

    /// <summary>
    /// Caches child objects by fixed path. Transform.Find returns null for a missing child, so a
    /// prefab without any of these names throws here. Update uses every cached reference, so this
    /// must run before the first frame; Create calls it at the end.
    /// </summary>
    void InitializeUI()
    {
        _UI_SpriteFolder = transform.Find("Canvas").Find("Sprite").gameObject;
        _UI_SpriteMinefieldAX_10 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_10").gameObject;
        _UI_SpriteMinefieldAX_9 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_9").gameObject;
        _UI_SpriteMinefieldAX_8 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_8").gameObject;
        _UI_SpriteMinefieldAX_7 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_7").gameObject;
        _UI_SpriteMinefieldAX_6 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_6").gameObject;
        _UI_SpriteMinefieldAX_5 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_5").gameObject;
        _UI_SpriteMinefieldAX_4 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_4").gameObject;
        _UI_SpriteMinefieldAX_3 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_3").gameObject;
        _UI_SpriteMinefieldAX_2 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_2").gameObject;
        _UI_SpriteMinefieldAX_1 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAX_1").gameObject;
        _UI_SpriteMinefieldAL_10 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_10").gameObject;
        _UI_SpriteMinefieldAL_9 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_9").gameObject;
        _UI_SpriteMinefieldAL_8 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_8").gameObject;
        _UI_SpriteMinefieldAL_7 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_7").gameObject;
        _UI_SpriteMinefieldAL_6 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_6").gameObject;
        _UI_SpriteMinefieldAL_5 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_5").gameObject;
        _UI_SpriteMinefieldAL_4 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_4").gameObject;
        _UI_SpriteMinefieldAL_3 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_3").gameObject;
        _UI_SpriteMinefieldAL_2 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_2").gameObject;
        _UI_SpriteMinefieldAL_1 = transform.Find("Canvas").Find("Sprite").Find("SpriteMinefieldAL_1").gameObject;
        _UI_SpriteNEWFolder = transform.Find("Canvas").Find("SpriteNEW").gameObject;
        _UI_SpriteNEWMinefieldAX_10 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_10").gameObject;
        _UI_SpriteNEWMinefieldAX_9 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_9").gameObject;
        _UI_SpriteNEWMinefieldAX_8 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_8").gameObject;
        _UI_SpriteNEWMinefieldAX_7 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_7").gameObject;
        _UI_SpriteNEWMinefieldAX_6 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_6").gameObject;
        _UI_SpriteNEWMinefieldAX_5 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_5").gameObject;
        _UI_SpriteNEWMinefieldAX_4 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_4").gameObject;
        _UI_SpriteNEWMinefieldAX_3 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_3").gameObject;
        _UI_SpriteNEWMinefieldAX_2 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_2").gameObject;
        _UI_SpriteNEWMinefieldAX_1 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAX_1").gameObject;
        _UI_SpriteNEWMinefieldAL_10 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_10").gameObject;
        _UI_SpriteNEWMinefieldAL_9 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_9").gameObject;
        _UI_SpriteNEWMinefieldAL_8 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_8").gameObject;
        _UI_SpriteNEWMinefieldAL_7 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_7").gameObject;
        _UI_SpriteNEWMinefieldAL_6 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_6").gameObject;
        _UI_SpriteNEWMinefieldAL_5 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_5").gameObject;
        _UI_SpriteNEWMinefieldAL_4 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_4").gameObject;
        _UI_SpriteNEWMinefieldAL_3 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_3").gameObject;
        _UI_SpriteNEWMinefieldAL_2 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_2").gameObject;
        _UI_SpriteNEWMinefieldAL_1 = transform.Find("Canvas").Find("SpriteNEW").Find("SpriteMinefieldAL_1").gameObject;
        _UI_Action = transform.Find("Canvas").Find("TextAction").GetComponent<TextMeshProUGUI>();
        _UI_StatePercent = transform.Find("Canvas").Find("TextStatePercent").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// Rebuilds the marker each frame from current state rather than on change, so changes made
    /// directly to IsAxis or to GameGlobal.ShowNewMap still show on the next frame.
    /// </summary>
    private void Update()
    {
        // Only one of the two folders is active at a time. The per-sprite checks repeat the
        // ShowNewMap test, so the inactive set's sprites are also switched off.
        _UI_SpriteFolder.SetActive(GameGlobal.ShowNewMap == false);
        // Bands are open below and closed above. For example, 90 falls in band 9 and 90.5 in band
        // 10, and 55 turns on sprite 6 because 50 < 55 <= 60.
        _UI_SpriteMinefieldAX_10.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 90);
        _UI_SpriteMinefieldAX_9.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 80 && StatePercent <= 90);
        _UI_SpriteMinefieldAX_8.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 70 && StatePercent <= 80);
        _UI_SpriteMinefieldAX_7.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 60 && StatePercent <= 70);
        _UI_SpriteMinefieldAX_6.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 50 && StatePercent <= 60);
        _UI_SpriteMinefieldAX_5.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 40 && StatePercent <= 50);
        _UI_SpriteMinefieldAX_4.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 30 && StatePercent <= 40);
        _UI_SpriteMinefieldAX_3.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 20 && StatePercent <= 30);
        _UI_SpriteMinefieldAX_2.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent > 10 && StatePercent <= 20);
        // The lowest band has no lower bound, so 0 and any negative value also show sprite 1.
        _UI_SpriteMinefieldAX_1.SetActive(GameGlobal.ShowNewMap == false && IsAxis == true && StatePercent <= 10);
        _UI_SpriteMinefieldAL_10.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 90);
        _UI_SpriteMinefieldAL_9.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 80 && StatePercent <= 90);
        _UI_SpriteMinefieldAL_8.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 70 && StatePercent <= 80);
        _UI_SpriteMinefieldAL_7.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 60 && StatePercent <= 70);
        _UI_SpriteMinefieldAL_6.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 50 && StatePercent <= 60);
        _UI_SpriteMinefieldAL_5.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 40 && StatePercent <= 50);
        _UI_SpriteMinefieldAL_4.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 30 && StatePercent <= 40);
        _UI_SpriteMinefieldAL_3.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 20 && StatePercent <= 30);
        _UI_SpriteMinefieldAL_2.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent > 10 && StatePercent <= 20);
        _UI_SpriteMinefieldAL_1.SetActive(GameGlobal.ShowNewMap == false && IsAxis == false && StatePercent <= 10);
        // Same bands as the classic set, shown when ShowNewMap is true.
        _UI_SpriteNEWFolder.SetActive(GameGlobal.ShowNewMap == true);
        _UI_SpriteNEWMinefieldAX_10.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 90);
        _UI_SpriteNEWMinefieldAX_9.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 80 && StatePercent <= 90);
        _UI_SpriteNEWMinefieldAX_8.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 70 && StatePercent <= 80);
        _UI_SpriteNEWMinefieldAX_7.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 60 && StatePercent <= 70);
        _UI_SpriteNEWMinefieldAX_6.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 50 && StatePercent <= 60);
        _UI_SpriteNEWMinefieldAX_5.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 40 && StatePercent <= 50);
        _UI_SpriteNEWMinefieldAX_4.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 30 && StatePercent <= 40);
        _UI_SpriteNEWMinefieldAX_3.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 20 && StatePercent <= 30);
        _UI_SpriteNEWMinefieldAX_2.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent > 10 && StatePercent <= 20);
        _UI_SpriteNEWMinefieldAX_1.SetActive(GameGlobal.ShowNewMap == true && IsAxis == true && StatePercent <= 10);
        _UI_SpriteNEWMinefieldAL_10.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 90);
        _UI_SpriteNEWMinefieldAL_9.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 80 && StatePercent <= 90);
        _UI_SpriteNEWMinefieldAL_8.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 70 && StatePercent <= 80);
        _UI_SpriteNEWMinefieldAL_7.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 60 && StatePercent <= 70);
        _UI_SpriteNEWMinefieldAL_6.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 50 && StatePercent <= 60);
        _UI_SpriteNEWMinefieldAL_5.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 40 && StatePercent <= 50);
        _UI_SpriteNEWMinefieldAL_4.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 30 && StatePercent <= 40);
        _UI_SpriteNEWMinefieldAL_3.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 20 && StatePercent <= 30);
        _UI_SpriteNEWMinefieldAL_2.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent > 10 && StatePercent <= 20);
        _UI_SpriteNEWMinefieldAL_1.SetActive(GameGlobal.ShowNewMap == true && IsAxis == false && StatePercent <= 10);
        
        // The label reads CLEARING only while IsRemoving is set and is empty otherwise.
        if (IsRemoving)
        {
            _UI_Action.text = "CLEARING";
        }
        else
        {
            _UI_Action.text = "";
        }
        
        if (IsRemoving)
        {
            // Shows 100 minus the rounded-up state. For example, StatePercent 37.2 rounds up to 38
            // and displays "62%"; 0 displays "100%".
            _UI_StatePercent.text = (100 - Mathf.CeilToInt(StatePercent)) + "%";
        }
        else
        {
            _UI_StatePercent.text = "";
        }
    }

    /// <summary>
    /// Moves the marker to a new hex and world position. It does not touch MapManager.GridMinefield
    /// or ScenarioData.Minefields, so the grid flag set by Create stays on the old column and row.
    /// </summary>
    public void SetPosition(HexMap.HexCoordinates hexCoordinates, Vector3 hexPosition)
    {
        Hex = hexCoordinates;
        transform.position = hexPosition;
    }

    /// <summary>
    /// Builds a minefield from the shared template and registers it. A caller passing addToList
    /// false must add it to ScenarioData.Minefields itself if list lookups should find it.
    /// </summary>
    public static Minefield Create(int minefieldId, int map, int col, int row, bool isAxis, float statePercent, bool isRemoving, bool addToList = true)
    {
        // Reports the creation under the new id before the object exists.
        GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_MinefieldCreate, minefieldId, null, 0);

        // The clone is parented under GameGlobal.DynamicFolder.
        GameObject mineGameObject = Instantiate(GameGlobal.MinefieldTemplate, GameGlobal.DynamicFolder);
        Minefield minefield = mineGameObject.GetComponent<Minefield>();
        
        // The id is assigned before StatePercent and IsRemoving, so any sync call their setters
        // make carries this id.
        minefield.MinefieldId = minefieldId;
        minefield.Map = map;
        minefield.IsAxis = isAxis;
        // On a fresh instance the private backing fields start at 0 and false, so the setters make
        // a sync call here only for a state whose rounded-up value is not 0 or for isRemoving
        // true. For example, 0.3 rounds up to 1 and triggers a call, while 0 does not.
        minefield.StatePercent = statePercent;
        minefield.IsRemoving = isRemoving;
        // col and row are taken as offset coordinates, and the world position is derived from the
        // resulting Hex.
        minefield.Hex = HexMap.HexCoordinates.FromOffsetCoordinates(col, row);
        mineGameObject.transform.position = Util.Position(minefield.Hex);

        // Skipping this leaves the minefield invisible to list lookups that go through
        // ScenarioData.Minefields.
        if (addToList)
        {
            ScenarioData.Minefields.Add(minefield);   
        }
        
        // The occupancy grid may not exist yet. In that case the flag is not set here, and nothing
        // later in this method sets it.
        if (MapManager.GridMinefield != null)
        {
            MapManager.SetArray(MapManager.GridMinefield, col, row, true);
        }
        
        // Runs last, after the fields are set and before Unity calls Update on the new object, so
        // the first frame already has its sprite references.
        minefield.InitializeUI();
        
        return minefield;
    }

    /// <summary>
    /// Removes the minefield from the scene, the scenario list and the occupancy grid. It can also
    /// restore the stored grid bytes for its hex.
    /// </summary>
    public static void DestroyMinefield(Minefield minefield, bool returnOldWeights)
    {
        // Unity destroys the object at the end of the frame, and the managed fields stay readable,
        // so Hex and the stored bytes can still be used below.
        Destroy(minefield.gameObject);
        
        // List.Remove uses reference equality for this type and does nothing if the instance was
        // never added, for example when it was created with addToList false.
        ScenarioData.Minefields.Remove(minefield);
        
        // Clears the occupancy flag at the cell given by Hex.Col and Hex.Row.
        MapManager.SetArray(MapManager.GridMinefield, minefield.Hex.Col, minefield.Hex.Row, false);

        // When returnOldWeights is false, the GameGlobal grids keep whatever values they hold for
        // this hex.
        if (returnOldWeights)
        {
            minefield.ReturnOldWeights();
        }
    }

    /// <summary>
    /// Writes the sixty stored Stand, Mot, Road, Clear and Supply bytes into the same-named
    /// GameGlobal arrays at this hex's cell. The CombatGrid bytes are left out.
    /// </summary>
    public void ReturnOldWeights()
    {
        // Every array write below uses this single index taken from Hex, so they all land on the
        // same cell.
        int location = GameGlobal.GridLocation(Hex.Col, Hex.Row);

        GameGlobal.GridStandAX1[location] = GridStandAX1;
        GameGlobal.GridStandAX2[location] = GridStandAX2;
        GameGlobal.GridStandAX3[location] = GridStandAX3;
        GameGlobal.GridStandAX4[location] = GridStandAX4;
        GameGlobal.GridStandAX5[location] = GridStandAX5;
        GameGlobal.GridStandAX6[location] = GridStandAX6;
        GameGlobal.GridStandAL1[location] = GridStandAL1;
        GameGlobal.GridStandAL2[location] = GridStandAL2;
        GameGlobal.GridStandAL3[location] = GridStandAL3;
        GameGlobal.GridStandAL4[location] = GridStandAL4;
        GameGlobal.GridStandAL5[location] = GridStandAL5;
        GameGlobal.GridStandAL6[location] = GridStandAL6;
        GameGlobal.GridMotAX1[location] = GridMotAX1;
        GameGlobal.GridMotAX2[location] = GridMotAX2;
        GameGlobal.GridMotAX3[location] = GridMotAX3;
        GameGlobal.GridMotAX4[location] = GridMotAX4;
        GameGlobal.GridMotAX5[location] = GridMotAX5;
        GameGlobal.GridMotAX6[location] = GridMotAX6;
        GameGlobal.GridMotAL1[location] = GridMotAL1;
        GameGlobal.GridMotAL2[location] = GridMotAL2;
        GameGlobal.GridMotAL3[location] = GridMotAL3;
        GameGlobal.GridMotAL4[location] = GridMotAL4;
        GameGlobal.GridMotAL5[location] = GridMotAL5;
        GameGlobal.GridMotAL6[location] = GridMotAL6;
        GameGlobal.GridRoadAX1[location] = GridRoadAX1;
        GameGlobal.GridRoadAX2[location] = GridRoadAX2;
        GameGlobal.GridRoadAX3[location] = GridRoadAX3;
        GameGlobal.GridRoadAX4[location] = GridRoadAX4;
        GameGlobal.GridRoadAX5[location] = GridRoadAX5;
        GameGlobal.GridRoadAX6[location] = GridRoadAX6;
        GameGlobal.GridRoadAL1[location] = GridRoadAL1;
        GameGlobal.GridRoadAL2[location] = GridRoadAL2;
        GameGlobal.GridRoadAL3[location] = GridRoadAL3;
        GameGlobal.GridRoadAL4[location] = GridRoadAL4;
        GameGlobal.GridRoadAL5[location] = GridRoadAL5;
        GameGlobal.GridRoadAL6[location] = GridRoadAL6;
        GameGlobal.GridClearAX1[location] = GridClearAX1;
        GameGlobal.GridClearAX2[location] = GridClearAX2;
        GameGlobal.GridClearAX3[location] = GridClearAX3;
        GameGlobal.GridClearAX4[location] = GridClearAX4;
        GameGlobal.GridClearAX5[location] = GridClearAX5;
        GameGlobal.GridClearAX6[location] = GridClearAX6;
        GameGlobal.GridClearAL1[location] = GridClearAL1;
        GameGlobal.GridClearAL2[location] = GridClearAL2;
        GameGlobal.GridClearAL3[location] = GridClearAL3;
        GameGlobal.GridClearAL4[location] = GridClearAL4;
        GameGlobal.GridClearAL5[location] = GridClearAL5;
        GameGlobal.GridClearAL6[location] = GridClearAL6;
        GameGlobal.GridSupplyAX1[location] = GridSupplyAX1;
        GameGlobal.GridSupplyAX2[location] = GridSupplyAX2;
        GameGlobal.GridSupplyAX3[location] = GridSupplyAX3;
        GameGlobal.GridSupplyAX4[location] = GridSupplyAX4;
        GameGlobal.GridSupplyAX5[location] = GridSupplyAX5;
        GameGlobal.GridSupplyAX6[location] = GridSupplyAX6;
        GameGlobal.GridSupplyAL1[location] = GridSupplyAL1;
        GameGlobal.GridSupplyAL2[location] = GridSupplyAL2;
        GameGlobal.GridSupplyAL3[location] = GridSupplyAL3;
        GameGlobal.GridSupplyAL4[location] = GridSupplyAL4;
        GameGlobal.GridSupplyAL5[location] = GridSupplyAL5;
        GameGlobal.GridSupplyAL6[location] = GridSupplyAL6;
    }
}
