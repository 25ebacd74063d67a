using System;
using TMPro;
using UnityEngine;

public struct CampaignFileInfo
{
    public string Name;
    public DateTime Start;
    public CampaignFileInfo(string name, DateTime start)
    {
        Name = name;
        Start = start;
    }
}

public class ScreenMain : MonoBehaviour
{
    void Start()
    {
        // The year comes from the local clock when the menu starts, so the label follows the
        // current year.
        transform.Find("TextCopyright").GetComponent<TextMeshProUGUI>().text = "©" + DateTime.Now.Year + " Harbor Lantern Studio";
        transform.Find("TextVersion").GetComponent<TextMeshProUGUI>().text = "v." + Application.version;


        UpdateResolution();

        // init buttons
        GameGlobal.Sound.InitializeUISounds(transform);
        if (!GameGlobal.ActiveDRM)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, "WARNING: check global variable !", null);
        }

    }

    void Update()
    {
        GameManager.CheckResolutionKeys();
        // Runs after CheckResolutionKeys, so labels are re-placed in the same frame a hotkey
        // changes resolution.
        UpdateResolution();
    }

    void UpdateResolution()
    {
        transform.Find("TextVersion").GetComponent<RectTransform>().position = new Vector3(transform.Find("TextVersion").GetComponent<RectTransform>().position.x, 15);
        transform.Find("TextCopyright").GetComponent<RectTransform>().position = new Vector3(transform.Find("TextCopyright").GetComponent<RectTransform>().position.x, 45);
    }


    public void Show()
    {
        gameObject.SetActive(true);

        // The welcome message is guarded by a flag that is cleared and saved below, so it appears
        // only until that saved option is loaded again.
        if (GameGlobal.ShowWelcomeMessage_Main)
        {
            string message = "Welcome to Attack at Dawn: North Africa!\n\n";
            message += "If this is your first time playing the game, we advise you to start with <u>TUTORIAL</u>.\n\n";
            message += "If you have a 4K display, we advise you to set UI Scale x2 (in <u>OPTIONS</u>).\n\n";
            message += "Have fun!";
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, message, null);
            GameGlobal.ShowWelcomeMessage_Main = false;

            DialogOptions.SaveGameOptions();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    #region button events

    public void BtnHistoricalCampaign_Click()
    {
        // The handler must be attached before Show so it is registered when the dialog closes.
        GameGlobal.CampaignDialog.OnPanelClosed += CampaignDialog_OnPanelClosed;
        GameGlobal.CampaignDialog.Show();
    }

    void CampaignDialog_OnPanelClosed(bool isOk)
    {
        // Detaching first keeps a later click from leaving a second copy of this handler attached
        // to the shared dialog.
        GameGlobal.CampaignDialog.OnPanelClosed -= CampaignDialog_OnPanelClosed;

        // On cancel the menu stays visible; on OK the dialog has taken over, so the menu hides.
        if (isOk)
        {
            Hide();
        }
    }

    public void BtnScenario_Click()
    {
        GameGlobal.ScenarioDialog.OnPanelClosed += ScenarioDialog_OnPanelClosed;
        GameGlobal.ScenarioDialog.Show(false);
    }

    void ScenarioDialog_OnPanelClosed(bool isOk)
    {
        GameGlobal.ScenarioDialog.OnPanelClosed -= ScenarioDialog_OnPanelClosed;

        if (isOk)
        {
            Hide();
        }
    }

    public void BtnMultiplayer_Click()
    {
        if (GameGlobal.ShowWelcomeMessage_Multiplayer)
        {
            string message = "Please take note: Multiplayer feature is an experimental, BETA feature. ";
            message += "It is provided as-is, since we cannot guarantee its availability or quality of operation, nor can we provide support.\n";
            message += "Having said all that, we hope this feature will work flawlessly and we wish you many happy games!";
            GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, message, null);
            GameGlobal.ShowWelcomeMessage_Multiplayer = false;

            DialogOptions.SaveGameOptions();
        }

        // The screen switch does not wait for the notice to be dismissed; the dialog is shown and
        // the menu hides in the same call.
        GameGlobal.MultiplayerScreen.Show();
        Hide();
    }

    public void BtnManual_Click()
    {
        Application.OpenURL(GameGlobal.GameManualPath);
    }

    public void BtnOptions_Click()
    {
        GameGlobal.OptionsDialog.Show();
    }

    public void BtnCredits_Click()
    {
        GameGlobal.CreditsDialog.Show();
    }

    public void BtnTutorial_Click()
    {
        GameGlobal.ScenarioScreen.Show(GameModeType.Tutorial, false, false);
        Hide();
    }

    public void BtnScenarioEditor_Click()
    {
        GameGlobal.CreateScenarioDialog.Show();
    }

    public void BtnQuit_Click()
    {
        // Quitting waits for confirmation through the shared message dialog's close event.
        GameGlobal.MessageDialog.OnPanelClosed += BtnQuit_OnPanelClosed;
        GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to quit the game?", null);
    }

    void BtnQuit_OnPanelClosed(DialogMessageButton button)
    {
        GameGlobal.MessageDialog.OnPanelClosed -= BtnQuit_OnPanelClosed;

        // Options are saved before Application.Quit; any other button just closes the dialog and
        // leaves the menu open.
        if (button == DialogMessageButton.OK)
        {
            DialogOptions.SaveGameOptions();
            Application.Quit();
        }
    }

    #endregion
}
