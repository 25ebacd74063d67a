/*
 * Shows the end-of-campaign result panel and notifies listeners when it closes. Show turns on
 * exactly one of five result images, chosen from the outcome and the player's side. Hide
 * deactivates the panel and then raises OnPanelClosed. While the panel is the topmost dialog,
 * Escape closes it the same way the close button does.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCampaignVictory : MonoBehaviour
{
    public delegate void DialogCampaignVictoryClosedEvent();
    public event DialogCampaignVictoryClosedEvent OnPanelClosed;

    #region Events
    private void Start()
    {
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        // Input is ignored while another dialog is on top, so Escape only closes the topmost
        // dialog.
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonClose_Click();
        }

        GameManager.CheckResolutionKeys();
    }

    #endregion Events

    #region Public voids

    /// <summary>
    /// A null axisVictory means a draw, and true means the Axis side won. Example: axisVictory true
    /// with isPlayerAxis false turns on only ImageDefeatAL, because the player is on the losing
    /// side.
    /// </summary>
    public void Show(bool? axisVictory, bool isPlayerAxis)
    {
        transform.Find("ImageVictoryAX").gameObject.SetActive(axisVictory.HasValue && axisVictory.Value && isPlayerAxis);
        transform.Find("ImageVictoryAL").gameObject.SetActive(axisVictory.HasValue && !axisVictory.Value && !isPlayerAxis);
        transform.Find("ImageDefeatAX").gameObject.SetActive(axisVictory.HasValue && !axisVictory.Value && isPlayerAxis);
        transform.Find("ImageDefeatAL").gameObject.SetActive(axisVictory.HasValue && axisVictory.Value && !isPlayerAxis);
        transform.Find("ImageDraw").gameObject.SetActive(!axisVictory.HasValue);

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        
        if (OnPanelClosed != null)
        {
            OnPanelClosed();
        }
    }

    #endregion Public voids

    #region Buttons

    public void ButtonClose_Click()
    {
        Hide();
    }

    #endregion Buttons
}
