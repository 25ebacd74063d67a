/*
 * Campaign menu dialog that opens the campaign screen in continue, new or load mode and tells
 * OnPanelClosed listeners whether a choice was made.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCampaign : MonoBehaviour
{
    /// <summary>
    /// Raised after the dialog hides: true when the campaign screen was opened, false when closed
    /// with Close or Escape.
    /// </summary>
    public delegate void DialogCampaignClosedEvent(bool isOk);
    public event DialogCampaignClosedEvent OnPanelClosed;

    private void Awake()
    {
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        // Escape is handled only while this dialog is topmost.
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        // Keyboard controls
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonClose_Click();
        }

        GameManager.CheckResolutionKeys();
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Enable/disable continue
        transform.Find("ButtonContinueCampaign").GetComponent<Button>().interactable = (ScreenCampaign.IsCampaignActive());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }    

    // Button events
    public void ButtonContinueCampaign_Click()
    {
        // Each choice shows the campaign screen before hiding this dialog and notifying listeners.
        GameGlobal.CampaignScreen.Show(GameModeType.ContinueCampaign, true);
        Hide();

        if (OnPanelClosed != null)
        {
            OnPanelClosed(true);
        }
    }

    public void ButtonNewCampaign_Click()
    {        
        GameGlobal.CampaignScreen.Show(GameModeType.NewCampaign, true);
        Hide();

        if (OnPanelClosed != null)
        {
            OnPanelClosed(true);
        }
    }

    public void ButtonLoadCampaign_Click()
    {
        GameGlobal.CampaignScreen.Show(GameModeType.LoadCampaign, true);
        Hide();

        if (OnPanelClosed != null)
        {
            OnPanelClosed(true);
        }
    }

    public void ButtonClose_Click()
    {
        Hide();

        if (OnPanelClosed != null)
        {
            OnPanelClosed(false);
        }
    }    
}
