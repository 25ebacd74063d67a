/*
 * Shows the scenario's dialog texts one page at a time, with Previous and Next buttons that page
 * through `ScenarioData.GameDialogs` by `_dialogIndex`. `Show` resets to the first page only when
 * the panel was hidden, so calling it while already open just refreshes the current page.
 * `UpdateDialog` writes the text and shows each arrow button only when there is a page in that
 * direction. `ShowHideContent` switches between the full view and a collapsed view where only the
 * "TxtShow" label remains.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PanelGameDialog : MonoBehaviour
{
    /// <summary>
    /// Zero-based position in `ScenarioData.GameDialogs`; the click handlers keep it between 0 and
    /// Count - 1.
    /// </summary>
    private int _dialogIndex;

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
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("ImageBack").Find("Buttons").Find("ButtonPrev"), "Previous", null, "Go to previous page", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("ImageBack").Find("Buttons").Find("ButtonNext"), "Next", null, "Go to next page", null);
    }

    public void Show()
    {
        // Reopening a hidden panel restarts at page 0 with content expanded, while a visible panel
        // keeps its page and collapsed state.
        if (!gameObject.activeSelf)
        {
            _dialogIndex = 0;
            ShowHideContent(true);
            gameObject.SetActive(true);
        }
        UpdateDialog();
    }

    string GetCurrentDialog()
    {
        return ScenarioData.GameDialogs[_dialogIndex].Text;
    }

    void UpdateDialog()
    {
        transform.Find("ImageBack").Find("TextMessage").GetComponent<TextMeshProUGUI>().SetText(GetCurrentDialog());
        // With 3 dialogs, Prev is hidden at index 0, and Next is hidden at index 2.
        transform.Find("ImageBack").Find("Buttons").Find("ButtonPrev").gameObject.SetActive(_dialogIndex > 0);
        transform.Find("ImageBack").Find("Buttons").Find("ButtonNext").gameObject.SetActive(_dialogIndex < ScenarioData.GameDialogs.Count - 1);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ButtonNext_Click()
    {
        // Guards against stepping past the last page even if the click arrives while Next is
        // visible.
        if (_dialogIndex == ScenarioData.GameDialogs.Count - 1)
            return;
        _dialogIndex++;
        UpdateDialog();
    }

    public void ButtonPrev_Click()
    {
        if (_dialogIndex == 0)
            return;
        _dialogIndex--;
        UpdateDialog();
    }

    public void ShowHideContent(bool show)
    {
        transform.Find("ImageBack").Find("TextMessage").gameObject.SetActive(show);
        transform.Find("ImageBack").Find("Buttons").gameObject.SetActive(show);
        transform.Find("ImageBack").Find("Footer").gameObject.SetActive(show);
        // "TxtHide" and "TxtShow" are always set to opposite states, so exactly one toggle label
        // is visible.
        transform.Find("TxtHide").gameObject.SetActive(show);
        transform.Find("TxtShow").gameObject.SetActive(!show);
    }

}
