/*
 * Runs the top time-control bar. UpdatePanel reads the game state, time mode, multiplayer status
 * and ScenarioData to choose which of Play, Pause and Running is shown, what time, date and speed
 * or turn-length text appears, and how far the turn progress bar is filled. Click handlers double
 * or halve the real-time speed, step the we-go turn length, pause or unpause, and start we-go
 * turns either directly through NextTurn or, in multiplayer, by sending a next-turn status and
 * letting NetworkMessage check the opponent. Speed and turn-length changes are limited to single
 * player or the host.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelView : MonoBehaviour
{
    // first routine called when script is instantiated 
    private void Start()
    {
        UpdateUIScale();
    }

    // Update UI Scale 
    public void UpdateUIScale()
    {
        // Same uniform scaling from GameGlobal.UIScale as the other panels use.
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Initialize()
    {
        // update info
        UpdatePanel();

        // update tooltips with hotkeys
        UpdateTooltipsHotkeys();
    }

    /// <summary>
    /// Play, Minus, Plus and the speed text get different tooltips in each time mode, so this must
    /// run again after the time mode changes for them to match; the remaining tooltips are the same
    /// in both modes.
    /// </summary>
    public void UpdateTooltipsHotkeys()
    {
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonPlay"), "Unpause", GameGlobal.Hotkey_Pause, "Unpause game", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonMinus"), "Slow Down", GameGlobal.Hotkey_SlowDown, "Decrease game speed", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonPlus"), "Speed Up", GameGlobal.Hotkey_SpeedUp, "Increase game speed", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextGameSpeed"), "Game Speed", null, "Shows game speed", null);
        }
        else
        {
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonPlay"), "End Turn", GameGlobal.Hotkey_NextTurn, "End game turn", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonMinus"), "Shorten Turn", GameGlobal.Hotkey_SlowDown, "Shorten turn length", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonPlus"), "Increase Turn", GameGlobal.Hotkey_SpeedUp, "Increase turn length", null);
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextGameSpeed"), "Turn Length", null, "Shows we-go turn length (in hours or minutes)", null);
        }
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonPause"), "Pause", GameGlobal.Hotkey_Pause, "Pause game", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonRunning"), "Turn Active", null, "Turn is active\nWait until the end of turn", null);
        // The menu hotkey is fixed to Escape, while the other hotkeys come from GameGlobal.
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonMenu"), "Game Menu", "Escape", "Show Game Menu", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonHelp"), "Help", GameGlobal.Hotkey_ShowHelp, "Show Help screen", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonRealTime"), "Real-Time Mode", GameGlobal.Hotkey_ToggleTimeMode,
                "Real-Time Mode is active\nPress to switch to Turn-Based mode\nCannot switch if game is unpaused", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonTurnBased"), "Turn-Based Mode", GameGlobal.Hotkey_ToggleTimeMode,
                "Turn-Based Mode is active\nPress to switch to Real-Time mode\nCannot switch if turn has started", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonSupply"), "Supply/Map View", GameGlobal.Hotkey_ShowSupplyView, "Toggle Supply/Map view", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("Buttons").Find("ButtonStats"), "Stats", GameGlobal.Hotkey_ShowStats, "Show Stats screen", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextWaiting"), "Wait", null, "Wait for the opponent to click Next Turn", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextGameTime"), "Game Time", null, "Shows game time (sunset time)", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextGameDate"), "Game Date", null, "Shows game date", null);
        GameGlobal.TooltipContainer.SetTooltip(transform.Find("ProgressBar"), "Turn Progress", null, "Shows the turn progress", null);
    }

    // check if the given screen point is inside the panel area
    public bool InsidePanel(Vector3 point)
    {
        // Returns false for an inactive panel before any rectangle test.
        if (!gameObject.activeInHierarchy) // inactive
            return false;
        else if (RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), point))
            return true;

        return false;
    }

    // actions to do after every change on map
    public void UpdatePanel()
    {
        // in multiplayer mode, show next turn again, since the 2 players are syncronized
        if (ScenarioData.IsMultiplayer() && GameGlobal.TimeMode == TimeModeType.WeGo && ScenarioData.WeGoTurnActive &&
            GameGlobal.Multiplayer_OwnStatus == MultiplayerStatus.NextTurnClicked)
        {
            // Restores both statuses saved before the next-turn click (BtnPlay_Click stores the
            // own one), so once the turn is running the status is no longer NextTurnClicked and
            // Play can show again when the turn ends.
            GameGlobal.Multiplayer_OwnStatus = GameGlobal.Multiplayer_OwnStatusOld;
            GameGlobal.Multiplayer_OpponentStatus = GameGlobal.Multiplayer_OpponentStatusOld;
        }

        // Three cases: a real-time battle toggles Play and Pause by whether speed is positive; a
        // we-go battle shows Running during a turn and Play only between turns; any other state,
        // such as the editor, hides all three.
        if (GameGlobal.State == GameState.Battle && GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            transform.Find("Buttons").Find("ButtonPlay").gameObject.SetActive(ScenarioData.GameSpeed <= 0);
            transform.Find("Buttons").Find("ButtonPause").gameObject.SetActive(ScenarioData.GameSpeed > 0);
            transform.Find("Buttons").Find("ButtonRunning").gameObject.SetActive(false);
        }
        else if (GameGlobal.State == GameState.Battle && GameGlobal.TimeMode == TimeModeType.WeGo)
        {
            // In multiplayer, Play also stays hidden after this side has clicked Next Turn, until
            // the statuses are restored.
            transform.Find("Buttons").Find("ButtonPlay").gameObject.SetActive(!ScenarioData.WeGoTurnActive &&
                (!ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_OwnStatus != MultiplayerStatus.NextTurnClicked));
            transform.Find("Buttons").Find("ButtonPause").gameObject.SetActive(false);
            transform.Find("Buttons").Find("ButtonRunning").gameObject.SetActive(ScenarioData.WeGoTurnActive);
        }
        else
        {
            transform.Find("Buttons").Find("ButtonPlay").gameObject.SetActive(false);
            transform.Find("Buttons").Find("ButtonPause").gameObject.SetActive(false);
            transform.Find("Buttons").Find("ButtonRunning").gameObject.SetActive(false);
        }
        // At most one mode button is visible, matching the current time mode, and neither is shown
        // in the scenario editor.
        transform.Find("Buttons").Find("ButtonRealTime").gameObject.SetActive((GameGlobal.TimeMode == TimeModeType.RealTime) && (GameGlobal.State != GameState.ScenarioEditor));
        transform.Find("Buttons").Find("ButtonTurnBased").gameObject.SetActive((GameGlobal.TimeMode == TimeModeType.WeGo) && (GameGlobal.State != GameState.ScenarioEditor));

        // Sunset time is appended after the game time inside a smaller TMP size tag, e.g. 14:30
        // <size=14>(19:05).
        string hourSunset = Util.GetSunset(ScenarioData.GameTime).ToString(@"hh\:mm");
        transform.Find("TextGameTime").GetComponent<TextMeshProUGUI>().text = ScenarioData.GameTime.ToString("HH:mm") + " <size=14>(" + hourSunset + ")";
        transform.Find("TextGameDate").GetComponent<TextMeshProUGUI>().text = ScenarioData.GameTime.ToString("d MMM yyyy");
        // Waiting text appears only in a multiplayer we-go battle between turns, once this side
        // has clicked Next Turn.
        transform.Find("TextWaiting").gameObject.SetActive(GameGlobal.State == GameState.Battle && GameGlobal.TimeMode == TimeModeType.WeGo &&
            !ScenarioData.WeGoTurnActive && ScenarioData.IsMultiplayer() && GameGlobal.Multiplayer_OwnStatus == MultiplayerStatus.NextTurnClicked);

        // game speed
        transform.Find("TextGameSpeed").gameObject.SetActive(GameGlobal.State == GameState.Battle);
        // Only RealTime and WeGo write the speed text; any other mode leaves it unchanged.
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            // A speed of 0 means paused, so the speed saved before pausing is shown instead, e.g.
            // x4 rather than x0.
            int gs = (int)ScenarioData.GameSpeed;
            if (gs == 0)
                gs = GameGlobal.GameSpeedBeforePause;
            transform.Find("TextGameSpeed").GetComponent<TextMeshProUGUI>().text = string.Format("x{0}", gs.ToString("0"));
        }
        else if (GameGlobal.TimeMode == TimeModeType.WeGo)
        {
            // Turn length defaults to 1 hr; any value other than TwoHours or HalfHour is
            // shown as one hour.
            string turnLength = "1 hr";
            if (ScenarioData.WeGoDuration == WeGoTurn.TwoHours)
                turnLength = "2 hr";
            else if (ScenarioData.WeGoDuration == WeGoTurn.HalfHour)
                turnLength = "30 min";
            transform.Find("TextGameSpeed").GetComponent<TextMeshProUGUI>().text = turnLength;
        }

        // Speed buttons appear only in battle, and in multiplayer only for the host; the click
        // handlers repeat the host check.
        transform.Find("Buttons").Find("ButtonMinus").gameObject.SetActive(GameGlobal.State == GameState.Battle && (!ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_IsHost));
        transform.Find("Buttons").Find("ButtonPlus").gameObject.SetActive(GameGlobal.State == GameState.Battle && (!ScenarioData.IsMultiplayer() || GameGlobal.Multiplayer_IsHost));

        // progress bar
        double minutesDuration = 60;
        // Turn length in minutes matches the text labels above: 120, 30, or 60 for any other
        // value.
        if (ScenarioData.WeGoDuration == WeGoTurn.TwoHours)
            minutesDuration = 120;
        else if (ScenarioData.WeGoDuration == WeGoTurn.HalfHour)
            minutesDuration = 30;
        // Fraction of the turn elapsed since WeGoStartTime, capped at 1; e.g. 45 minutes into a
        // 60-minute turn gives 0.75.
        float percentDone = (float)((ScenarioData.GameTime - ScenarioData.WeGoStartTime).TotalMinutes / minutesDuration);
        if (percentDone > 1)
            percentDone = 1;
        // The fraction is computed on every update, but the bar is visible only during an active
        // we-go battle turn.
        transform.Find("ProgressBar").gameObject.SetActive(GameGlobal.State == GameState.Battle && GameGlobal.TimeMode == TimeModeType.WeGo && ScenarioData.WeGoTurnActive);
        // Fill width scales the full 47-unit width by the fraction, e.g. 0.75 gives about 35;
        // height stays 17.
        transform.Find("ProgressBar").Find("Progress").GetComponent<RectTransform>().sizeDelta = new Vector2(47 * percentDone, 17);
    }

    // Click on the menu Game Menu
    public void BtnMenu_Click()
    {
        GameGlobal.GameManager.ShowGameMenu();
    }

    // Click on the menu Help
    public void BtnHelp_Click()
    {
        GameGlobal.GameManager.ShowHelp();
    }

    // Click on the button Unpause
    public void BtnPlay_Click()
    {
        // Real-Time
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            // only host can change state
            if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
                return;

            // remove keyboard focus from the control
            EventSystem.current.SetSelectedGameObject(null);

            if (ScenarioData.GameSpeed > 0) // pause game
            {
                // order can be performed; game will only pause after processing order
                GameGlobal.GameManager.PauseOrdered = true;
            }
            else // game is paused; don't need to order, can unpause instantly
                GameGlobal.GameManager.UnpauseGame();
        }
        // Turn-Based (We Go)
        else if (GameGlobal.TimeMode == TimeModeType.WeGo)
        {
            // can click NEXT TURN if another is not taking place
            if (ScenarioData.WeGoTurnActive)
                return;

            // remove keyboard focus from the control
            EventSystem.current.SetSelectedGameObject(null);

            // single player mode: unpause directly
            GameGlobal.GameManager.ChangeOrder(OrderMode.None);
            // Single player starts the turn at once through NextTurn; multiplayer only records the
            // click and leaves the start to NetworkMessage.
            if (!ScenarioData.IsMultiplayer())
            {
                NextTurn();
            }
            // Multiplayer mode: save status and send message to opponent
            else
            {
                // Saved so UpdatePanel can restore it once the synchronized turn is active.
                GameGlobal.Multiplayer_OwnStatusOld = GameGlobal.Multiplayer_OwnStatus;

                // send information to the oponent
                NetworkMessage.Send(GameGlobal.Multiplayer_OpponentID, NetworkMessageType.Status_NextTurnClicked);
                // Status is set after sending and before CheckNextTurn, so the check runs with
                // this side's click already recorded.
                GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.NextTurnClicked;

                // check if oponent already clicked on this Turn
                NetworkMessage.CheckNextTurn();
            }
        }
    }

    /// <summary>
    /// Starts a we-go turn: order mode is cleared, running speed is taken from WeGoSpeed, audio
    /// listening resumes, the turn is marked active and _startWeGoOrdered is loaded with
    /// WeGoCycles.
    /// </summary>
    public void NextTurn()
    {
        GameGlobal.GameManager.ChangeOrder(OrderMode.None);
        ScenarioData.GameSpeed = GameGlobal.WeGoSpeed;
        AudioListener.pause = false;
        ScenarioData.WeGoTurnActive = true;
        GameGlobal.GameManager._startWeGoOrdered = GameGlobal.WeGoCycles;
    }

    // Click on the button Minus
    public void BtnMinus_Click()
    {
        // only host can change speed
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
            return;

        // remove keyboard focus from the control
        EventSystem.current.SetSelectedGameObject(null);

        GameSpeedDecrease();
    }

    // decrease game speed
    private void GameSpeedDecrease()
    {
        // Real-Time
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            bool changed = false;

            // Halves the running speed while it is above GameSpeedMin; e.g. with a minimum of 1, 8
            // becomes 4, 2, then 1 and stops. When paused, the saved pre-pause speed is halved
            // instead, which UpdatePanel shows in place of x0.
            if (ScenarioData.GameSpeed > 0 && ScenarioData.GameSpeed > GameGlobal.GameSpeedMin)
            {
                ScenarioData.GameSpeed = ScenarioData.GameSpeed / 2;
                changed = true;
            }
            else if (ScenarioData.GameSpeed == 0 && GameGlobal.GameSpeedBeforePause > GameGlobal.GameSpeedMin)
            {
                GameGlobal.GameSpeedBeforePause = GameGlobal.GameSpeedBeforePause / 2;
                changed = true;
            }

            if (changed)
            {
                // Air missions are adjusted only when a halving actually happened, once per
                // mission.
                foreach (AirMission airMission in ScenarioData.AirMissions)
                    airMission.VelocityDecrease();
            }
        }
        // Turn-Based (We Go)
        else
        {
            // can not change now!
            if (ScenarioData.WeGoTurnActive)
                return;

            // Turn length steps by one enum value, bounded below by HalfHour; this relies on
            // the enum's ordering.
            if (ScenarioData.WeGoDuration > WeGoTurn.HalfHour)
                ScenarioData.WeGoDuration -= 1;
        }
    }

    // Click on the button Plus
    public void BtnPlus_Click()
    {
        // only host can change speed
        if (ScenarioData.IsMultiplayer() && !GameGlobal.Multiplayer_IsHost)
            return;

        // remove keyboard focus from the control
        EventSystem.current.SetSelectedGameObject(null);

        GameSpeedIncrease();
    }

    // increase game speed
    private void GameSpeedIncrease()
    {
        // Real-Time
        if (GameGlobal.TimeMode == TimeModeType.RealTime)
        {
            bool changed = false;
            // Mirrors the decrease: the running speed or, if paused, the saved speed doubles while
            // below GameSpeedMax, e.g. 2, 4, 8.
            if (ScenarioData.GameSpeed > 0 && ScenarioData.GameSpeed < GameGlobal.GameSpeedMax)
            {
                ScenarioData.GameSpeed = ScenarioData.GameSpeed * 2;
                changed = true;
            }
            else if (ScenarioData.GameSpeed == 0 && GameGlobal.GameSpeedBeforePause < GameGlobal.GameSpeedMax)
            {
                GameGlobal.GameSpeedBeforePause = GameGlobal.GameSpeedBeforePause * 2;
                changed = true;
            }

            if (changed)
            {
                // Each air mission's velocity is raised only when a doubling happened.
                foreach (AirMission airMission in ScenarioData.AirMissions)
                    airMission.VelocityIncrease();
            }
        }
        // Turn-Based (We Go)
        else
        {
            // can not change now!
            if (ScenarioData.WeGoTurnActive)
                return;

            // Turn length steps up one enum value at a time and stops at TwoHours, again relying
            // on enum order.
            if (ScenarioData.WeGoDuration < WeGoTurn.TwoHours)
                ScenarioData.WeGoDuration += 1;
        }
    }

    // Click on the button TimeMode
    public void BtnTimeMode_Click()
    {
        // change time mode
        GameManager.ToggleTimeMode();
    }

    // Click on the button Supply View
    public void BtnSupply_Click()
    {
        // change view
        GameGlobal.GameManager.ToggleSupplyView();
    }

    // Click on the menu Stats
    public void BtnStats_Click()
    {
        // Stats open on the PanelStats view given by InitialPanel.
        GameGlobal.GameManager.ShowStats(InitialPanel.PanelStats);
    }
}
