/*
 * Keeps one button per group in a strip between the minimap's right edge and the command panel,
 * laid out in centered rows. `UpdatePanel` drops buttons whose group is gone or belongs to the
 * other side, and adds buttons for the player's side groups that have strength. It then fits the
 * panel and relays the buttons. In the scenario editor, groups of both sides are kept and added.
 * Buttons are named "Group" plus the group name, which `GetGroup` maps back to the group. When the
 * row count changes, the airfields panel is told to reposition its buttons too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class PanelGroups : MonoBehaviour
{
    public GameObject _prefabGroupButton;
    public Sprite _spriteButtonBrit;
    public Sprite _spriteButtonBritSelect;
    public Sprite _spriteButtonGer;
    public Sprite _spriteButtonGerSelect;
    public Sprite _spriteButtonGerIta;
    public Sprite _spriteButtonGerItaSelect;
    public Sprite _spriteButtonIta;
    public Sprite _spriteButtonItaSelect;

    /// <summary>
    /// Zero-based index of the top row from the latest layout, or -1 when there are no buttons.
    /// </summary>
    public int LastRow;

    // Start is called before the first frame update
    void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        // Delete old buttons
        foreach (Transform transformButton in transform)
            DeleteButton(transformButton);
        UpdatePanel();
    }

    void DeleteButton(Transform buttonTransform)
    {
        // `Destroy` only takes effect at frame end, so deactivating first keeps the button out of
        // the layout and out of `UpdatePanel`'s active check right away.
        buttonTransform.gameObject.SetActive(false);
        Object.Destroy(buttonTransform.gameObject);
        RepositionButtons();
    }

    public bool InsidePanel(Vector3 point)
    {
        if (!gameObject.activeInHierarchy)
            return false;

        // Buttons
        foreach (Transform transformButton in transform)
            if (RectTransformUtility.RectangleContainsScreenPoint(transformButton.GetComponent<RectTransform>(), point))
                return true;
        return false;
    }

    public string InsideButton(Vector3 point)
    {
        if (!gameObject.activeInHierarchy)
            return null;

        foreach (Transform transformButton in transform)
            if (RectTransformUtility.RectangleContainsScreenPoint(transformButton.GetComponent<RectTransform>(), point))
                return transformButton.name;
        return null;
    }

    public void UpdatePanel()
    {
        // Remove unused buttons
        List<string> names = new List<string>();
        foreach (Transform transformButton in transform)
        {
            if (!transformButton.gameObject.activeSelf)
                continue;
            Group group = GetGroup(transformButton.name);
            // `&&` binds tighter than `||`, so the test reads: group missing, or wrong side while
            // not in the editor. Strength is checked only when adding, so an existing button is
            // not removed for zero strength.
            if (group == null || group.IsAxis != ScenarioData.IsPlayerAxis && GameGlobal.State != GameState.ScenarioEditor)
                DeleteButton(transformButton);
            else
                names.Add(group.Name);
        }

        // Add new buttons
        foreach (Group group in ScenarioData.Groups)
            if (!names.Contains(group.Name))
                if (group.IsAxis == ScenarioData.IsPlayerAxis && AIOpsManager.TotalStrength(group.Stacks) > 0 || GameGlobal.State == GameState.ScenarioEditor)
                    AddButton(group);

        // Adjust panel size and location
        float edgeLeft = GetEdgeLeft();
        float panelWidth = GetPanelWidth();
        RectTransform rectTransformCommand = GetComponent<RectTransform>();
        // Buttons are repositioned only when the panel actually moves or changes width.
        if (rectTransformCommand.anchoredPosition.x != edgeLeft || rectTransformCommand.sizeDelta.x != panelWidth)
        {
            rectTransformCommand.anchoredPosition = new Vector2(edgeLeft, rectTransformCommand.anchoredPosition.y);
            rectTransformCommand.sizeDelta = new Vector2(panelWidth, rectTransformCommand.sizeDelta.y);
            RepositionButtons();
        }
    }

    float GetEdgeLeft()
    {
        RectTransform rectTransformMinimap = GameGlobal.GameManager._panelMinimap.transform.GetComponent<RectTransform>();
        return rectTransformMinimap.offsetMax.x * GameGlobal.UIScale;
    }

    float GetPanelWidth()
    {
        RectTransform rectTransformMinimap = GameGlobal.GameManager._panelMinimap.transform.GetComponent<RectTransform>();
        RectTransform rectTransformCommand = GameGlobal.GameManager._panelCommand.transform.GetComponent<RectTransform>();
        float offsetLeft = rectTransformMinimap.offsetMax.x * GameGlobal.UIScale;
        // The result is divided by `UIScale` because the panel itself is scaled by `UIScale`, so
        // its size is in unscaled units.
        float width = (Screen.width - rectTransformCommand.sizeDelta.x * GameGlobal.UIScale + rectTransformCommand.offsetMax.x - offsetLeft) / GameGlobal.UIScale;
        return width;
    }

    void AddButton(Group group)
    {
        GameObject newButton = Instantiate(_prefabGroupButton, transform);
        newButton.name = "Group" + group.Name;

        GroupButton groupButton = newButton.GetComponent<GroupButton>();
        groupButton._group = group;
        groupButton.InitializeUI();

        // The lambda reads `newButton.name` at click time, so the handler resolves the group by
        // its current name.
        newButton.GetComponent<Button>().onClick.AddListener(() => { Btn_Click(newButton.name); });
        newButton.GetComponent<PointerClickHandler>().rightClick.AddListener(() => { Btn_RightClick(newButton.name); });

        RepositionButtons();
    }

    public void Btn_Click(string groupButtonName)
    {
        GameGlobal.GameManager.SetSelected(GetGroup(groupButtonName));
    }

    public void Btn_RightClick(string groupButtonName)
    {
        if (GameGlobal.State == GameState.ScenarioEditor)
            GameGlobal.GameManager.ShowScenarioPanel(GameGlobal.GroupEditorDialog, GetGroup(groupButtonName), false, 0, 0);
    }

    void RepositionButtons()
    {
        // Only active children count. Buttons are sorted by code, then by name, and the order is
        // reversed, so codeless buttons (`int.MaxValue`) come first.
        List<Transform> sortedTransform = 
            (from trans in transform.Cast<Transform>().ToList() where trans.gameObject.activeInHierarchy select trans)
            .OrderBy(trans => GetGroupCode(trans)).ThenBy(trans => GetGroupName(trans.name)).Reverse().ToList();

        int delta = 58;
        // With a panel width of 300, maxColumn is floor(290 / 58) = 5.
        int maxColumn = Mathf.FloorToInt((GetPanelWidth() - 10) / delta);
        int column = 0;
        int remaining = sortedTransform.Count;
        int number = 0;
        int lastLastRow = LastRow;
        LastRow = -1;
        foreach (Transform transform1 in sortedTransform)
        {
            if (number % maxColumn == 0)
            {
                LastRow++;
                int columns = remaining > maxColumn ? maxColumn : remaining;
                // Each row is centered on x = 0. With 7 buttons and 5 per row, row 0 gets x = 116,
                // 58, 0, -58, -116, and row 1 (2 left) gets x = 29, -29.
                column = delta * (columns - 1) / 2;
            }
            RectTransform buttonRectTransform = transform1.GetComponent<RectTransform>();
            // Rows stack by y = row × 58, so each new row sits 58 units above the last.
            buttonRectTransform.anchoredPosition = new Vector2(column, LastRow * delta);
            column -= delta;
            remaining--;
            number++;
        }

        // The airfields panel depends on how many rows this panel uses, so it is relaid only when
        // that count changes.
        if (lastLastRow != LastRow)
            GameGlobal.GameManager._panelAirfields.RepositionButtons();
    }

    public static Group GetGroup(string buttonName)
    {
        string groupName = GetGroupName(buttonName);
        return ScenarioData.Groups.FindName(groupName);
    }

    public static string GetGroupName(string buttonName)
    {
        // For example, "Group12" gives "12". A name without the ordinal "Group" prefix is returned
        // unchanged.
        return buttonName.StartsWith("Group", System.StringComparison.Ordinal) ? buttonName.Substring("Group".Length) : buttonName;
    }

    public int GetGroupCode(Transform buttonTransform)
    {
        string textCode = buttonTransform.Find("TextCode").GetComponent<TextMeshProUGUI>().text;
        // An empty code sorts as `int.MaxValue`. Non-numeric text makes `int.Parse` throw.
        return string.IsNullOrEmpty(textCode) ? int.MaxValue: int.Parse(textCode);
    }

    public void UpdateButtonSelect(StackList hoverStacks, StackList selectedStacks)
    {
        foreach (Transform transform1 in transform)
        {
            Group group = GetGroup(transform1.name);
            if (group != null)
            {
                bool highlight = false;
                // Selected stacks take priority over hovered ones. A button is highlighted if any
                // stack in the chosen list belongs to its group.
                if (selectedStacks.Count > 0)
                    highlight = selectedStacks.Where(x => x.Grp == group).Count() > 0;
                else if (hoverStacks.Count > 0)
                    highlight = hoverStacks.Where(x => x.Grp == group).Count() > 0;
                transform1.GetComponent<GroupButton>().UpdateButtonBack(highlight);
            }
        }
    }

    public void RefreshPanel()
    {
        // Rebuilds every child's UI, inactive ones included.
        foreach (Transform transformButton in transform)
            transformButton.GetComponent<GroupButton>().InitializeUI();
    }
}
