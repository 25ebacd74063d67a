/*
 * Keeps a row of airfield buttons in sync with ScenarioData.Airfields. It also lays them out in
 * the gap between the minimap and the command panel, and answers screen-point hit tests.
 * UpdatePanel removes buttons whose airfield is gone or belongs to the other side, adds buttons
 * for new airfields, and re-anchors the panel when the screen layout has changed.
 * RepositionButtons lays out every active child in centred rows that continue after the groups
 * panel's LastRow. Each button's name encodes its airfield id, so lookups, clicks and highlighting
 * all go back through GetAirfieldId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class PanelAirfields : MonoBehaviour
{
    public GameObject _prefabAirfieldButton;

    public Sprite _spriteButtonBrit;
    public Sprite _spriteButtonBritSelect;
    public Sprite _spriteButtonGer;
    public Sprite _spriteButtonGerSelect;

    /// <summary>
    /// Row index of the last row of airfield buttons. RepositionButtons recomputes it on each
    /// layout pass.
    /// </summary>
    public int LastRow = 0;
    
    private void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }
    
    public void Initialize()
    {
        // Destroy is deferred, so the children stay in the transform while this loop removes them.
        foreach (Transform button in transform)
        {
            DeleteButton(button);
        }

        UpdatePanel();
    }

    private void DeleteButton(Transform buttonTransform)
    {
        // The button is deactivated before Destroy because Destroy only takes effect later in the
        // frame. RepositionButtons and UpdatePanel skip inactive children, so a button being
        // destroyed is already left out of the layout.
        buttonTransform.gameObject.SetActive(false);
        Destroy(buttonTransform.gameObject);
        RepositionButtons();
    }
    
    /// <summary>
    /// Returns true when the point lies on any button rectangle. Gaps between buttons count as
    /// outside the panel.
    /// </summary>
    public bool InsidePanel(Vector3 point)
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        foreach (Transform button in transform)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(button.GetComponent<RectTransform>(), point))
            {
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns the hit button's name, such as "Airfield12", which GetAirfield can resolve. Returns
    /// null when no button is hit or the panel is hidden.
    /// </summary>
    public string InsideButton(Vector3 point)
    {
        if (!gameObject.activeInHierarchy)
        {
            return null;
        }

        foreach (Transform button in transform)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(button.GetComponent<RectTransform>(), point))
            {
                return button.name;
            }
        }
        
        return null;
    }
    
    public void UpdatePanel()
    {
        // Collects the ids that already have a live button, so the loop below only adds the
        // missing ones.
        List<int> existingAirfieldIds = new List<int>();
        foreach (Transform button in transform)
        {
            if (!button.gameObject.activeSelf)
            {
                continue;
            }

            Airfield airfield = GetAirfield(button.name);

            // Outside the scenario editor, buttons for the other side's airfields are removed.
            if (airfield == null || 
                (airfield.IsAxis != ScenarioData.IsPlayerAxis && GameGlobal.State != GameState.ScenarioEditor))
            {
                DeleteButton(button);
            }
            else
            {
                existingAirfieldIds.Add(airfield.AirfieldId);
            }
        }
        
        foreach (Airfield airfield in ScenarioData.Airfields)
        {
            // Matching is by AirfieldId, so two airfields sharing a name get a button each.
            if (!existingAirfieldIds.Contains(airfield.AirfieldId) &&
                Util.IsAxisOrScenarioEditor(airfield.IsAxis))
            {
                AddButton(airfield);
            }
        }
        
        float left = GetEdgeLeft();
        // With UIScale 1 the panel sits at y = 65. The re-anchor below only runs when this value,
        // the left edge or the width actually changes.
        float y = (7 + 58 * GameGlobal.UIScale);
        float width = GetPanelWidth();
        
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        if (rectTransform.anchoredPosition.x != left || rectTransform.anchoredPosition.y != y || rectTransform.sizeDelta.x != width)
        {
            rectTransform.anchoredPosition = new Vector2(left, y);
            rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
            RepositionButtons();
        }
    }

    private float GetEdgeLeft()
    {
        // The panel's left edge is the minimap's right edge, scaled by UIScale.
        RectTransform rectMinimap = GameGlobal.GameManager._panelMinimap.transform.GetComponent<RectTransform>();
        return rectMinimap.offsetMax.x * GameGlobal.UIScale;
    }

    private float GetPanelWidth()
    {
        RectTransform rectMinimap = GameGlobal.GameManager._panelMinimap.transform.GetComponent<RectTransform>();
        RectTransform rectCommand = GameGlobal.GameManager._panelCommand.transform.GetComponent<RectTransform>();
        float left = rectMinimap.offsetMax.x * GameGlobal.UIScale;
        // Finds the command panel's left edge in screen units. With Screen.width 1920, a command
        // width of 400, scale 1 and offsetMax.x 0, the result is 1520. A minimap edge of 300 then
        // gives a width of 1220.
        float phasePanelRight = (Screen.width - rectCommand.sizeDelta.x * GameGlobal.UIScale + rectCommand.offsetMax.x);
        // The width is divided by UIScale because the panel's own localScale is UIScale, so
        // sizeDelta is in unscaled units.
        float width = (phasePanelRight - left) / GameGlobal.UIScale;
        return width;
    }
    
    private void AddButton(Airfield airfield)
    {
        GameObject newButton = Instantiate(_prefabAirfieldButton, transform);
        // The id in the name is the only link back to the airfield. GetAirfieldId parses it again
        // later.
        newButton.name = "Airfield" + airfield.AirfieldId;
        newButton.GetComponent<Image>().sprite = GetSprite(airfield, false);
        AirfieldButton airfieldButton = newButton.GetComponent<AirfieldButton>();
        airfieldButton._airfield = airfield;
        airfieldButton.InitializeUI();

        // The lambda reads newButton.name when the click happens and selects the matching
        // airfield.
        newButton.GetComponent<Button>().onClick.AddListener(() => Btn_Click(newButton.name));

        RepositionButtons();
    }

    public void Btn_Click(string groupButtonName)
    {
        GameGlobal.GameManager.SetSelected(GetAirfield(groupButtonName));
    }

    private Sprite GetSprite(Airfield airfield, bool isSelected)
    {
        if (airfield.IsAxis)
        {
            if (!isSelected)
            {
                return _spriteButtonGer;
            }
            else
            {
                return _spriteButtonGerSelect;
            }
        }
        else
        {
            if (!isSelected)
            {
                return _spriteButtonBrit;
            }
            else
            {
                return _spriteButtonBritSelect;
            }
        }
    }
    
    public void RepositionButtons()
    {
        // Entry airfields sort first, then ids ascending, and Reverse flips that list. Buttons are
        // placed right to left, so on screen, from left to right, entry airfields come first by
        // ascending id, followed by the others by ascending id.
        List<Transform> buttonsOrdered = transform.Cast<Transform>().ToList()
            .Where(trans => trans.gameObject.activeInHierarchy).OrderByDescending(trans => GetAirfieldEntry(trans.name))
            .ThenBy(trans => GetAirfieldId(trans.name)).Reverse().ToList();

        int spacing = 58;
        // Button slots are 58 units wide, with 10 units of margin. A width of 1220 gives
        // floor(1210 / 58) = 20 buttons per row.
        int maxPerRow = Mathf.FloorToInt((GetPanelWidth() - 10) / spacing);
        float x = 0;
        int remaining = buttonsOrdered.Count;
        int i = 0;
        // Starts at -1 plus the groups panel's LastRow, so the first row increment puts the first
        // airfield row at the groups panel's LastRow.
        LastRow = -1;
        LastRow += GameGlobal.GameManager._panelGroups.LastRow;
        
        foreach (Transform button in buttonsOrdered)
        {
            if (i % maxPerRow == 0)
            {
                LastRow++;
                int rowSize = remaining > maxPerRow ? maxPerRow : remaining;
                // Centres each row with integer math. A row of 4 gives 58 * 3 / 2 = 87, so the
                // buttons sit at x = 87, 29, -29 and -87. A row of 3 sits at 58, 0 and -58.
                x = spacing * (rowSize - 1) / 2;
            }
            
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, LastRow * spacing);
            x -= spacing;
            remaining--;
            i++;
        }
    }
    
    public static Airfield GetAirfield(string buttonName)
    {
        return ScenarioData.Airfields.Find(GetAirfieldId(buttonName));
    }
    
    public static int GetAirfieldId(string buttonName)
    {
        // Strips the "Airfield" prefix and parses the rest, so "Airfield12" becomes 12. A name
        // with anything else left over makes int.Parse throw.
        return int.Parse(buttonName.Replace("Airfield", ""));
    }

    public static string GetAirfieldName(string buttonName)
    {
        return GetAirfield(buttonName).AirfieldName;
    }
    
    /// <summary>
    /// Returns false when no airfield matches the name, so such buttons sort with the non-entry
    /// group.
    /// </summary>
    public bool GetAirfieldEntry(string buttonName)
    {
        Airfield airfield = GetAirfield(buttonName);
        if (airfield == null)
        {
            return false;
        }
        return airfield.IsEntry;
    }

    public void UpdateButtonSelect(Airfield hoverAirfield, Airfield selectedAirfield)
    {
        foreach (Transform button in transform)
        {
            Airfield buttonAirfield = GetAirfield(button.name);
            if (buttonAirfield == null)
            {
                continue;
            }

            // While an airfield is selected only its button is highlighted. Hover highlighting
            // applies only when nothing is selected.
            bool isSelected = false;
            if (selectedAirfield != null)
            {
                isSelected = selectedAirfield == buttonAirfield;
            }
            else if (hoverAirfield != null)
            {
                isSelected = hoverAirfield == buttonAirfield;
            }

            button.GetComponent<Image>().sprite = GetSprite(buttonAirfield, isSelected);
        }
    }
}
