/*
 * Drives one shared tooltip panel for whichever registered UI target is under the mouse.
 * SetTooltip and RemoveTooltip keep a list of Tooltip records keyed by target Transform. Each
 * Update picks the hovered record, writes its text through Show and, after a half-second delay,
 * activates the container. The container then follows the mouse and flips corners to stay on
 * screen. Initialize, called from Awake, caches the container, rects and text that every later
 * method relies on.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContainerTooltip : MonoBehaviour
{
    /// <summary>
    /// Holds one entry per target Transform, and Update prunes entries whose target has been
    /// destroyed.
    /// </summary>
    private List<Tooltip> _tooltipList = new List<Tooltip>();
    /// <summary>
    /// Counts down in seconds until a pending tooltip becomes visible, and zero means nothing is
    /// pending.
    /// </summary>
    private float _timeToShow = 0;
    /// <summary>
    /// Holds last frame's hovered record, so the text and delay restart only when the hovered
    /// target changes.
    /// </summary>
    private Tooltip _hoveredTooltip = null;

    private Transform _containerTransform;
    private GameObject _containerGO;
    private RectTransform _panelRect;
    private RectTransform _containerRect;

    private TextMeshProUGUI _tooltipText;

    private void Awake()
    {
        Initialize();
    }

    private void Start()
    {
        UpdateUIScale();
    }

    public void UpdateUIScale()
    {
        // IsBottomOK and IsRightOK multiply the container offsets by this scale, so the edge
        // checks match the drawn size.
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        this._containerTransform = transform.Find("Container");
        this._containerGO = transform.Find("Container").gameObject;
        this._panelRect = transform.GetComponent<RectTransform>();
        this._containerRect = this._panelRect.Find("Container").GetComponent<RectTransform>();

        this._tooltipText = this._containerTransform.Find("Text").GetComponent<TextMeshProUGUI>();

        // The container starts inactive until a target is hovered.
        Hide();
    }

    private void Update()
    {
        if (this._timeToShow > 0)
        {
            // After a delayed Show of 0.5 seconds at 60 frames per second, roughly 30 frames pass
            // before ShowImmediate runs.
            this._timeToShow -= Time.deltaTime;

            if (this._timeToShow <= 0)
            {
                ShowImmediate();
            }
        }

        if (TooltipActive())
        {
            UpdatePosition();
        }

        Tooltip newHoveredTooltip = null;
        // Scanning backwards lets destroyed entries be removed without skipping any, and when
        // targets overlap the most recently added one wins.
        for (int i = this._tooltipList.Count - 1; i >= 0; i--)
        {
            Tooltip t = this._tooltipList[i];

            // Unity's == treats a destroyed Transform as null.
            if (t.Target == null)
            {
                this._tooltipList.Remove(t);
                continue;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(t.Target.GetComponent<RectTransform>(), Input.mousePosition) &&
                t.Target.gameObject.activeInHierarchy)
            {
                // While a dialog is open, only targets whose ParentDialog is the topmost dialog
                // qualify, and targets with no parent dialog are suppressed.
                if (!GameGlobal.IsDialogVisible() ||
                    (t.ParentDialog != null && GameGlobal.IsTopmostDialog(t.ParentDialog)))
                {
                    newHoveredTooltip = t;
                    break;
                }
            }
        }

        if (newHoveredTooltip == null)
        {
            Hide();
        }
        else if (newHoveredTooltip != this._hoveredTooltip)
        {
            // When the pointer moves between two targets while the container is active, the text
            // changes at once and the restarted countdown later finds it already shown.
            Show(newHoveredTooltip.Title, newHoveredTooltip.Shortcut, newHoveredTooltip.Description, true);
        }

        this._hoveredTooltip = newHoveredTooltip;
    }

    private void UpdatePosition()
    {
        this._panelRect.position = Input.mousePosition;

        // Bottom left
        this._containerRect.pivot = new Vector2(0f, 1f);
        this._containerRect.anchoredPosition = new Vector2(10f, -10f);
        if (IsBottomOK() && !IsRightOK())
        {
            // Bottom right
            this._containerRect.pivot = new Vector2(1f, 1f);
            this._containerRect.anchoredPosition = new Vector2(0f, -10f);
        }
        if (!IsBottomOK() && IsRightOK())
        {
            // Top left
            this._containerRect.pivot = new Vector2(0f, 0f);
            this._containerRect.anchoredPosition = new Vector2(10f, 0f);
        }
        if (!IsBottomOK() && !IsRightOK())
        {
            // Top right
            this._containerRect.pivot = new Vector2(1f, 0f); 
            this._containerRect.anchoredPosition = new Vector2(0f, 0f);
        }
    }

    private bool IsBottomOK()
    {
        // Adds the container's lower edge, scaled, to the panel height. For example, panel y 100
        // plus offsetMin.y -150 at scale 1 gives -50, so the bottom does not fit.
        return this._panelRect.anchoredPosition.y + (this._containerRect.offsetMin.y * transform.localScale.y) >= 0;
    }

    private bool IsRightOK()
    {
        // For example, panel x 1800 plus offsetMax.x 200 at scale 1 gives 2000, which exceeds a
        // 1920-wide screen, so the container flips left.
        return this._panelRect.anchoredPosition.x + (this._containerRect.offsetMax.x * transform.localScale.x) <= Screen.width;
    }

    public void SetTooltip(Transform tooltipTarget, string title, string shortcut, string description, GameObject parentDialog = null)
    {
        // Calling again for a registered target updates its text but keeps its original
        // ParentDialog.
        Tooltip tooltip = this._tooltipList.Where(x => x.Target == tooltipTarget).FirstOrDefault();
        if (tooltip != null)
        {
            tooltip.Title = title;
            tooltip.Shortcut = shortcut;
            tooltip.Description = description;

            // The hovered tooltip's text is refreshed without the delay, so the change appears
            // immediately.
            if (this._hoveredTooltip == tooltip)
            {
                Show(tooltip.Title, tooltip.Shortcut, tooltip.Description, false);
            }
        }
        else
        {
            tooltip = new Tooltip(tooltipTarget, title, shortcut, description, parentDialog);
            this._tooltipList.Add(tooltip);
        }
    }

    public void RemoveTooltip(Transform tooltipTarget)
    {
        Tooltip tooltip = this._tooltipList.Where(x => x.Target == tooltipTarget).FirstOrDefault();
        if (tooltip != null)
        {
            this._tooltipList.Remove(tooltip);
        }
    }

    private void Show(string title, string shortcut, string description, bool delayedActivation)
    {
        // With title "Save" and shortcut "S", the first line reads "SAVE [S]" in colour and the
        // description follows on the next line.
        string shortcutText = shortcut != null ? " [" + shortcut + "]" : string.Empty;
        if (title != null)
        {
            this._tooltipText.text = string.Format("<color=#CC9273>{0}{1}</color>\n{2}", title.ToUpper(), shortcutText, description);
        }
        else
        {
            // Without a title, the shortcut is dropped as well.
            this._tooltipText.text = description;
        }

        if (delayedActivation)
        {
            this._timeToShow = 0.5f;
        }
        else
        {
            ShowImmediate();
        }
    }

    private void ShowImmediate()
    {
        // Clearing the countdown stops Update from calling this method again.
        this._timeToShow = 0;

        if (!TooltipActive())
        {
            this._containerGO.SetActive(true);
        }
    }

    private void Hide()
    {
        this._timeToShow = 0;

        if (TooltipActive())
        {
            this._containerGO.SetActive(false);
        }
    }

    private bool TooltipActive()
    {
        // This is also false when any parent is inactive.
        return this._containerGO.activeInHierarchy;
    }
}

/// <summary>
/// A plain record for one registered target, matched by its Target reference.
/// </summary>
public class Tooltip
{
    public Transform Target;
    public string Title;
    public string Shortcut;
    public string Description;
    public GameObject ParentDialog;

    public Tooltip(Transform target, string title, string shortcut, string description, GameObject parentDialog)
    {
        this.Target = target;
        this.Title = title;
        this.Shortcut = shortcut;
        this.Description = description;
        this.ParentDialog = parentDialog;
    }
}
