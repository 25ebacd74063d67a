/*
 * In-game menu that routes the player's choices to saving, options, restart, surrender or leaving
 * the game. Show stores the scenario save passed in and hides the buttons that don't apply to the
 * current mode. Actions that need confirmation subscribe MessageDialog_OnPanelClosed to the shared
 * message dialog and tag the question with an argument string. The handler unsubscribes itself and
 * acts on that string. Hide reports through OnPanelClosed whether the game should unpause.
 */
using UnityEngine;

public class DialogGameMenu : MonoBehaviour
{
    public delegate void DialogGameMenuClosedEvent(bool unpause);
    public event DialogGameMenuClosedEvent OnPanelClosed;

    /// <summary>
    /// Save passed to Show. ButtonSave hands it to the save dialog and, outside campaigns, takes
    /// the offered name from it.
    /// </summary>
    private ScenarioSave _originalSave;

    #region Events

    private void Awake()
    {
        GameGlobal.Sound.InitializeUISounds(transform);
    }

    private void Update()
    {
        if (!GameGlobal.IsTopmostDialog(gameObject))
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ButtonReturn_Click();
        }

        GameManager.CheckResolutionKeys();
    }

    #endregion Events

    #region Public voids

    public void Show(ScenarioSave originalSave)
    {
        _originalSave = originalSave;

        // Save and Surrender are hidden in the tutorial and the scenario editor; Restart is also
        // hidden in multiplayer.
        transform.Find("ButtonSave").gameObject.SetActive(GameGlobal.GameMode != GameModeType.Tutorial && GameGlobal.GameMode != GameModeType.ScenarioEditor);
        transform.Find("ButtonRestart").gameObject.SetActive(GameGlobal.GameMode != GameModeType.Tutorial && GameGlobal.GameMode != GameModeType.ScenarioEditor && !ScenarioData.IsMultiplayer());
        transform.Find("ButtonSurrender").gameObject.SetActive(GameGlobal.GameMode != GameModeType.Tutorial && GameGlobal.GameMode != GameModeType.ScenarioEditor);

        gameObject.SetActive(true);
    }

    public void Hide(bool unpause)
    {
        gameObject.SetActive(false);
        
        if (OnPanelClosed != null)
        {
            OnPanelClosed(unpause);
        }
    }

    #endregion Public voids

    #region Buttons

    public void ButtonOptions_Click()
    {
        GameGlobal.OptionsDialog.Show();
    }

    public void ButtonSave_Click()
    {
        DialogSaveType dialogSaveType = GameGlobal.IsGameModeCampaign ? DialogSaveType.SaveCampaign : DialogSaveType.SaveGame;
        // In a campaign the campaign save name is offered; otherwise the scenario name from the
        // stored save is offered.
        GameGlobal.SaveLoadDialog.Show(dialogSaveType, GameGlobal.IsGameModeCampaign ? CampaignData.SaveName : _originalSave.ScenarioName, _originalSave);
    }

    public void ButtonRestart_Click()
    {
        // Each confirmation subscribes once here, and the handler removes itself on the next
        // close, whatever button closed the message.
        GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
        GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to restart scenario?", "Restart");
    }

    public void ButtonSurrender_Click()
    {
        GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
        GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to surrender the battle?", "Surrender");
    }

    public void ButtonExit_Click()
    {
        GameGlobal.MessageDialog.OnPanelClosed += MessageDialog_OnPanelClosed;
        if (GameGlobal.IsGameModeCampaign)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to leave the current game? Campaign progress will be saved automatically.", "ExitCampaign");
        }
        else if (GameGlobal.GameMode == GameModeType.Tutorial)
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to leave the tutorial?", "ExitTutorial");
        }
        else
        {
            GameGlobal.MessageDialog.Show(DialogMessageType.OKCancel, "Do you want to leave the current game? All unsaved progress will be lost.", "ExitScenario");
        }
    }

    public void ButtonReturn_Click()
    {
        // Escape also lands here, which closes the menu and asks the listener to unpause.
        Hide(true);
    }

    /// <summary>
    /// The message dialog's Argument tells which question was answered. For any button other than
    /// OK, nothing happens beyond saving the AI log, and the menu stays open.
    /// </summary>
    private void MessageDialog_OnPanelClosed(DialogMessageButton button)
    {
        GameGlobal.MessageDialog.OnPanelClosed -= MessageDialog_OnPanelClosed;

        AIData.SaveLog();

        if (GameGlobal.MessageDialog.Argument == "ExitCampaign" && button == DialogMessageButton.OK)
        {
            // The campaign scenario is saved before exiting, which matches the prompt saying
            // progress is saved automatically.
            DialogSave.SaveScenario(ScreenCampaign.GetScenarioPath(ScenarioData.ScenarioName));
            Hide(false);
            GameManager.ExitInGame(false, ScenarioData.IsMultiplayer());
        }
        else if (GameGlobal.MessageDialog.Argument == "ExitScenario" && button == DialogMessageButton.OK)
        {
            Hide(false);
            GameManager.ExitInGame(false, ScenarioData.IsMultiplayer());
        }
        else if (GameGlobal.MessageDialog.Argument == "ExitTutorial" && button == DialogMessageButton.OK)
        {
            Hide(false);
            GameManager.ExitInGame(false, false);
        }
        else if (GameGlobal.MessageDialog.Argument == "Restart" && button == DialogMessageButton.OK)
        {
            // Restart runs before Hide here, whereas the exit branches hide first.
            GameManager.RestartScenario();
            Hide(false);
        }
        else if (GameGlobal.MessageDialog.Argument == "Surrender" && button == DialogMessageButton.OK)
        {
            // Offline players and the multiplayer host surrender locally through MenuSurrender. A
            // client instead notifies the opponent over the network and ends the battle itself,
            // passing the opposite of its own side to EndBattle.
            if (!ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_IsHost)
            {
                GameManager.MenuSurrender(ScenarioData.IsPlayerAxis, ScenarioData.IsMultiplayer());
                Hide(false);
            }
            else
            {
                NetworkMessage.Send_StatusSurrender(GameGlobal.Multiplayer_OpponentID);
                GameManager.EndBattle(!ScenarioData.IsPlayerAxis, true, VictoryDisplayParam.EndBattle);
                Hide(false);                
            }
        }
    }

    #endregion Buttons
}
