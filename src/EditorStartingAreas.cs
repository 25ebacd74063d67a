/*
 * Dialog for editing the ordered hex list, Poly, of the starting area belonging to the side that
 * holds the offensive. The add, delete, up and down buttons change that list in ScenarioData
 * directly, then call RefreshDialog, which rebuilds one row per hex from _itemTemplate. OK shows
 * the starting area through FOWManager and closes the dialog.
 */
using HexMap;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorStartingAreas : EditorBase
{
    /// <summary>
    /// Row prefab cloned once per hex; it must contain ItemText, ButtonDelete, ButtonUp and
    /// ButtonDown children.
    /// </summary>
    public GameObject _itemTemplate;
    void Update()
    {
        CheckTabNavigation();
    }
    public void Initialize()
    {
        List<Selectable> tabOrder = new List<Selectable>();
        AddTabInput(tabOrder, GetPanel().Find("HexCol"));
        AddTabInput(tabOrder, GetPanel().Find("HexRow"));
        InitializeTabOrder(tabOrder);
    }
    override public void ShowDialog(object data = null, bool createDuplicate = false, int col = 0, int row = 0)
    {
        try
        {
            RefreshDialog();

            gameObject.SetActive(true);

            SelectFirstControl();
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }
    private void RefreshDialog()
    {
        try
        {
            Transform content = GetPanel().Find("ScrollHexes").GetComponent<ScrollRect>().content.transform;
            // Old rows are destroyed before the new ones are built; Unity's Destroy takes effect
            // at the end of the frame, so both sets briefly share the content.
            foreach (Transform child in content)
            {
                Destroy(child.gameObject);
            }

            StartingArea startingArea = GetStartingArea();

            int i = 0;
            foreach (HexCoordinates h in startingArea.Poly)
            {
                GameObject item = Instantiate(_itemTemplate, content);
                // Each row is named with its list index, and the button handlers parse that name
                // back into an index; because every change rebuilds all rows, the names stay equal
                // to positions in Poly.
                item.name = i.ToString();
                item.transform.Find("ItemText").GetComponent<TextMeshProUGUI>().text = string.Format("{0} , {1}", h.Col, h.Row);

                // The lambdas read item.name at click time, and item is declared inside the loop,
                // so each button refers to its own row.
                item.transform.Find("ButtonDelete").GetComponent<Button>().onClick.AddListener(() => ButtonDelete_Click(item.name));
                item.transform.Find("ButtonUp").GetComponent<Button>().onClick.AddListener(() => ButtonUp_Click(item.name));
                item.transform.Find("ButtonDown").GetComponent<Button>().onClick.AddListener(() => ButtonDown_Click(item.name));
                i++;
            }

            // The add inputs are cleared after every rebuild.
            DialogInputSetText(GetPanel().Find("HexCol"), "");
            DialogInputSetText(GetPanel().Find("HexRow"), "");
        }
        catch (Exception e)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "Error: " + e.Message);
        }
    }

    private void SelectFirstControl()
    {
        EventSystem.current.SetSelectedGameObject(GetPanel().Find("HexCol").Find("Input").gameObject, new BaseEventData(EventSystem.current));
    }
    private Transform GetPanel()
    {
        return gameObject.transform.Find("Panel");
    }
    public void ButtonDelete_Click(string buttonName)
    {
        StartingArea startingArea = GetStartingArea();
        int i = int.Parse(buttonName);
        startingArea.Poly.RemoveAt(i);
        RefreshDialog();
    }
    public void ButtonUp_Click(string buttonName)
    {
        StartingArea startingArea = GetStartingArea();
        int i = int.Parse(buttonName);
        // The first row has nothing above it, so Up on index 0 does nothing.
        if (i <= 0)
        {
            return;
        }
        startingArea.Poly.Swap(i - 1, i);
        RefreshDialog();
    }
    public void ButtonDown_Click(string buttonName)
    {
        StartingArea startingArea = GetStartingArea();
        int i = int.Parse(buttonName);
        // With three hexes, Down on index 2 returns because 2 >= 3 - 1.
        if (i >= startingArea.Poly.Count - 1)
        {
            return;
        }
        startingArea.Poly.Swap(i, i + 1);
        RefreshDialog();
    }
    public void ButtonAdd_Click()
    {
        StartingArea startingArea = GetStartingArea();
        // The typed hex is appended at the end of the list.
        HexCoordinates h = DialogInputGetHex(GetPanel().Find("HexCol"), GetPanel().Find("HexRow"));
        startingArea.Poly.Add(h);
        RefreshDialog();
    }
    private StartingArea GetStartingArea()
    {
        // Only the area whose IsAxis matches AxisOffensive is edited; if none exists, an empty one
        // is created and added to ScenarioData.StartingAreas.
        StartingArea startingArea = ScenarioData.StartingAreas.Where(x => x.IsAxis == ScenarioData.AxisOffensive).FirstOrDefault();
        if (startingArea == null)
        {
            startingArea = new StartingArea(ScenarioData.AxisOffensive, new List<HexCoordinates>());
            ScenarioData.StartingAreas.Add(startingArea);
        }
        return startingArea;
    }
    public void ButtonOK_Click()
    {
        FOWManager.ShowStartingArea(true);
        CloseDialog();
    }
}
