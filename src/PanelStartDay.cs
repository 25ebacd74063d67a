/*
 * Drives the start-of-day panel: Show fills the offensive side, day counter, date and weather from
 * ScenarioData, refreshes the Start button and then activates the panel. The Start button can be
 * clicked only when no initial minefield removals remain for the player's side. Its click lets any
 * AI managers act first, then either switches straight into battle in single player or, in
 * multiplayer, hides the panel and exchanges a start-day status with the opponent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelStartDay : MonoBehaviour
{
    // first routine called when script is instantiated 
    private void Start()
    {
        UpdateUIScale();
    }

    // Update UI Scale 
    public void UpdateUIScale()
    {
        // Uniform scale on all three axes from the shared UIScale, so the panel grows or shrinks
        // with the rest of the UI.
        transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
    }

    public void Show()
    {
        // update panel
        string offensive = "AXIS OFFENSIVE";
        // Any scenario that is not an axis offensive is labelled as allied.
        if (!ScenarioData.AxisOffensive)
            offensive = "ALLIED OFFENSIVE";

        transform.Find("TextOffensive").GetComponent<TextMeshProUGUI>().text = offensive;
        // Shows the current day over the total, e.g. DAY 3/10.
        transform.Find("TextDay").GetComponent<TextMeshProUGUI>().text = "DAY " + ScenarioData.DayOfBattle + "/" + ScenarioData.TotalDays;
        transform.Find("TextDate").GetComponent<TextMeshProUGUI>().text = ScenarioData.GameTime.ToString("d/M/yyyy");

        Transform weather = transform.Find("Weather");
        FillWeatherDetails(weather, ScenarioData.GameTime, ScenarioData.ScenarioWeatherToday);

        // Button state depends on the remaining minefield actions, so it is refreshed each time
        // the panel opens rather than only once.
        UpdateButtonStart();

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // check if the given screen point is inside the panel area
    public bool InsidePanel(Vector3 point)
    {
        // An inactive panel never captures a point, even if the point lies within its rectangle.
        if (!gameObject.activeInHierarchy) // inactive
            return false;
        else if (RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), point))
            return true;

        return false;
    }

    private void FillWeatherDetails(Transform weather, System.DateTime date, WeatherType weatherToday)
    {
        // Exactly one of the three weather images is turned on for Clear, Sandstorm or Rainstorm;
        // any other weather value leaves the images and text as they were.
        if (weatherToday == WeatherType.Clear)
        {
            weather.Find("ImageWeatherToday_Clear").gameObject.SetActive(true);
            weather.Find("ImageWeatherToday_Sandstorm").gameObject.SetActive(false);
            weather.Find("ImageWeatherToday_Rainstorm").gameObject.SetActive(false);
            weather.Find("TextWeatherToday").gameObject.GetComponent<TextMeshProUGUI>().text = "CLEAR";
        }
        else if (weatherToday == WeatherType.Sandstorm)
        {
            weather.Find("ImageWeatherToday_Clear").gameObject.SetActive(false);
            weather.Find("ImageWeatherToday_Sandstorm").gameObject.SetActive(true);
            weather.Find("ImageWeatherToday_Rainstorm").gameObject.SetActive(false);
            weather.Find("TextWeatherToday").gameObject.GetComponent<TextMeshProUGUI>().text = "WIND";
        }
        else if (weatherToday == WeatherType.Rainstorm)
        {
            weather.Find("ImageWeatherToday_Clear").gameObject.SetActive(false);
            weather.Find("ImageWeatherToday_Sandstorm").gameObject.SetActive(false);
            weather.Find("ImageWeatherToday_Rainstorm").gameObject.SetActive(true);
            weather.Find("TextWeatherToday").gameObject.GetComponent<TextMeshProUGUI>().text = "RAIN";
        }

        // Chances come from WeatherManager for the given date and are shown followed by a percent
        // sign.
        weather.Find("TextWeatherChance_Sandstorm").gameObject.GetComponent<TextMeshProUGUI>().text = WeatherManager.GetChance(WeatherChanceType.Sandstorm, date).ToString() + "%";
        weather.Find("TextWeatherChance_Rainstorm").gameObject.GetComponent<TextMeshProUGUI>().text = WeatherManager.GetChance(WeatherChanceType.Rainstorm, date).ToString() + "%";
    }

    // Update button Start
    public void UpdateButtonStart()
    {
        // True while the player's side still has initial minefield removals left; in that case the
        // button is disabled and the tooltip explains why.
        bool allPerformed = ScenarioData.InitialMinefieldRemovals(ScenarioData.IsPlayerAxis) > 0;
        if (allPerformed)
        {
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("ButtonStart"), "START DAY", null,
                "Starts the day.\nAll Clear Minefield actions must be spent\nbefore START is available", null);
        }
        else
        {
            GameGlobal.TooltipContainer.SetTooltip(transform.Find("ButtonStart"), "START DAY", null, "Starts the day", null);
        }

        transform.Find("ButtonStart").GetComponent<Button>().interactable = !allPerformed;
    }

    // Click event of the button Start
    public void ButtonStart_Click()
    {
        // Send AI actions if activated
        if (GameGlobal.AIOpsManagerAX != null)
            GameGlobal.AIOpsManagerAX.ExecuteStartDayActions();
        // Both AI managers are checked separately, so either side, both or neither may run
        // start-day actions before the day begins.
        if (GameGlobal.AIOpsManagerAL != null)
            GameGlobal.AIOpsManagerAL.ExecuteStartDayActions();

        // Single player mode: update game state 
        if (!ScenarioData.IsMultiplayer())
        {
            // start game 
            GameGlobal.GameManager.Initialize(false, GameState.Battle);
        }
        // Multiplayer mode: send message of status change
        else
        {
            // hide panel
            Hide();

            // send to oponent
            NetworkMessage.Send(GameGlobal.Multiplayer_OpponentID, NetworkMessageType.Status_StartDayClicked);
            // Own status is stored before CheckStartDay runs, so the check is made with this
            // side's click already recorded.
            GameGlobal.Multiplayer_OwnStatus = MultiplayerStatus.StartDayClicked;

            // check if oponent already clicked on this day
            NetworkMessage.CheckStartDay();
        }
    }
}
