/*
 * Drives a minimap panel that also shows the battle day, weather, fuel and supply boost, and hosts
 * the map view toggle buttons. UpdatePanel does the per-call work: it handles a click on the map,
 * refreshes the status widgets, activates the one minimap image that matches the scenario map and
 * date, then slides that image so it follows the main camera and sizes a rectangle to the camera's
 * view. MapScale is the shared zoom state: the zoom buttons change it, and UpdatePanel and
 * MouseDown both read it. The button handlers update GameGlobal settings, post a GameInfo
 * notification and rebuild the toggle tooltips so their titles show the new state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using HexMap;

public class PanelMinimap : MonoBehaviour
{
	/// <summary>
	/// Set to the main camera's position on every UpdatePanel, with an orthographic size of 16
	/// divided by MapScale, so it zooms in step with the minimap image.
	/// </summary>
	public Camera MinimapCamera;
	/// <summary>
	/// Multipliers from the main camera's orthographic extents to the size of the ViewRect on the
	/// minimap, applied together with MapScale.
	/// </summary>
	private float HorizontalConversion = 16f;
	private float VerticalConversion   = 16f;
	
	/// <summary>
	/// Zoom factor for the minimap image, kept between the minimum computed in BtnZoomOut_Click and
	/// 1; it takes effect on the next UpdatePanel.
	/// </summary>
	private float MapScale = 1f;

	void Start()
	{
		UpdateUIScale();
	}

	public void UpdateUIScale()
	{
		transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
	}

	string GetMapName()
	{
		// Returns the child name under "Map" that UpdatePanel activates, so these conditions must
		// match the SetActive conditions there; any map number other than 1 or 2 falls back to
		// "Minimap3".
		if (ScenarioData.ScenarioMap == 1) return "Minimap1";
		else if (ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime < GameGlobal.TobrukBypassDate) return "Minimap2";
		else if (ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime >= GameGlobal.TobrukBypassDate && ScenarioData.GameTime < GameGlobal.GazalaDate) return "Minimap2_Late";
		else if (ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime >= GameGlobal.GazalaDate) return "Minimap2_LateRR";
		else return "Minimap3";
	}

	public void Initialize()
	{
		UpdatePanel();
		// The weather tooltip is built here and not in UpdatePanel, so it stays as set until
		// UpdateWeatherTooltip is called again.
		UpdateWeatherTooltip();

		// The scenario editor hides the day and weather widgets.
		transform.Find("TextDay").gameObject.SetActive(GameGlobal.State != GameState.ScenarioEditor);
		transform.Find("Weather").gameObject.SetActive(GameGlobal.State != GameState.ScenarioEditor);

		GameGlobal.TooltipContainer.SetTooltip(transform.Find("TextDay"), "Day", null, "Current Day / Total Days", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("Supply").Find("IconSupply"), "Fuel", null, "Available fuel", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("Supply").Find("TextSupply"), "Fuel", null, "Available fuel", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("Truck").Find("IconTruck"), "Supply Boost", null, "Available supply boost", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("Truck").Find("TextTruck"), "Supply Boost", null, "Available supply boost", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ZoomButtons").Find("ButtonZoomOut"), "Zoom Out", null, "Zoom out the minimap", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ZoomButtons").Find("ButtonZoomIn"), "Zoom In", null, "Zoom in the minimap", null);

		UpdateToggleTooltips();
	}

	public bool InsidePanel(Vector3 point)
	{
		// A hidden panel never claims the point, even if its rectangle would contain it.
		if (!gameObject.activeInHierarchy) return false;
		if (RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(), point)) return true;
		return false;
	}

	public void UpdatePanel()
	{
		// Input.GetMouseButtonDown is true only in the frame the button goes down, so map clicks
		// are caught only if UpdatePanel runs in that frame.
		if (Input.GetMouseButtonDown(0)) MouseDown();

		transform.Find("TextDay").GetComponent<TextMeshProUGUI>().text = string.Format("Day: <size=18>{0}/{1}", ScenarioData.DayOfBattle, ScenarioData.TotalDays);

		transform.Find("Weather").Find("IconClear")      .gameObject.SetActive(ScenarioData.ScenarioWeatherToday == WeatherType.Clear);
		transform.Find("Weather").Find("IconRainstorm")  .gameObject.SetActive(ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm);
		transform.Find("Weather").Find("IconWind")       .gameObject.SetActive(ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm);

		// Fuel is shown only on map 3 when playing Axis outside the editor; the text is rounded
		// up, so 0.2 fuel shows as 1, and the NoFuel marker replaces it only at exactly 0.
		if (ScenarioData.ScenarioMap == 3 && ScenarioData.IsPlayerAxis && GameGlobal.State != GameState.ScenarioEditor)
		{
			transform.Find("Supply").Find("TextSupply").GetComponent<TextMeshProUGUI>().text = Mathf.CeilToInt(ScenarioData.AxisFuel).ToString();
			transform.Find("Supply").gameObject.SetActive(true);
			transform.Find("Supply").Find("TextSupply").gameObject.SetActive(ScenarioData.AxisFuel > 0);
			transform.Find("Supply").Find("NoFuel").gameObject.SetActive(ScenarioData.AxisFuel == 0);
		}
		else transform.Find("Supply").gameObject.SetActive(false);

		if (ScenarioData.DailySupplyBoost(ScenarioData.IsPlayerAxis) > 0)
		{
			transform.Find("Truck").Find("TextTruck").GetComponent<TextMeshProUGUI>().text = ScenarioData.CurrentSupplyBoost(ScenarioData.IsPlayerAxis).ToString();
			transform.Find("Truck").gameObject.SetActive(true);
		}
		else transform.Find("Truck").gameObject.SetActive(false);

		// Supply is set active or inactive just above, so this check sees this call's state; the
		// truck widget moves to 157 when the fuel widget is hidden, filling its space.
		if (transform.Find("Supply").gameObject.activeSelf)
		{
			transform.Find("Truck").GetComponent<RectTransform>().anchoredPosition = new Vector3(236f, -55f);
		}
		else
		{
			transform.Find("Truck").GetComponent<RectTransform>().anchoredPosition = new Vector3(157f, -55f);
		}

		transform.Find("Map").Find("Minimap1")      .gameObject.SetActive(ScenarioData.ScenarioMap == 1);
		transform.Find("Map").Find("Minimap2")      .gameObject.SetActive(ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime <  GameGlobal.TobrukBypassDate);
		transform.Find("Map").Find("Minimap2_Late") .gameObject.SetActive(ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime >= GameGlobal.TobrukBypassDate && ScenarioData.GameTime <  GameGlobal.GazalaDate);
		transform.Find("Map").Find("Minimap2_LateRR").gameObject.SetActive(ScenarioData.ScenarioMap == 2 && ScenarioData.GameTime >= GameGlobal.GazalaDate);
		transform.Find("Map").Find("Minimap3")      .gameObject.SetActive(ScenarioData.ScenarioMap == 3);

		// Camera position as a fraction of the scroll area: 0 at ScrollBorderX1 and 1 at
		// ScrollBorderX2, and vertically 0 at ScrollBorderY2 and 1 at ScrollBorderY1.
		float mapPercentageWidth  = (GameGlobal.Camera.transform.position.x - GameGlobal.CameraController.ScrollBorderX1) / (GameGlobal.CameraController.ScrollBorderX2 - GameGlobal.CameraController.ScrollBorderX1);
		float mapPercentageHeight = (GameGlobal.Camera.transform.position.y - GameGlobal.CameraController.ScrollBorderY2) / (GameGlobal.CameraController.ScrollBorderY1 - GameGlobal.CameraController.ScrollBorderY2);

		RectTransform panelMinimap   =    transform.Find("Map").GetComponent<RectTransform>();
		RectTransform currentMinimap = transform.Find("Map").Find(GetMapName()).GetComponent<RectTransform>();

		// Starts at half the Map panel size; the image is shifted back from this point by the
		// camera fraction of its scaled size.
		float maxPositionX = panelMinimap.sizeDelta.x / 2f;
		float maxPositionY = panelMinimap.sizeDelta.y / 2f;
		float mapWidth     = currentMinimap.sizeDelta.x;
		float mapHeight    = currentMinimap.sizeDelta.y;
		currentMinimap.localScale = new Vector3(MapScale, MapScale, 1f);

		// When the two border hexes differ, the scroll area covers only part of the map, so the
		// offset starts at BorderHex1's share of the image and the width and height used become
		// the border's share; for example, 100 hexes wide with columns 20 to 70 gives an offset of
		// 0.2 of the scaled width and half the width.
		if (ScenarioData.BorderHex1.Equals(ScenarioData.BorderHex2) == false)
		{
			float currentMapWidthInHexes  = GameGlobal.MapBackupFolder.Find("Land(Clone)").GetComponent<HexMap.HexMap>().Width;
			float currentMapHeightInHexes = GameGlobal.MapBackupFolder.Find("Land(Clone)").GetComponent<HexMap.HexMap>().Height;

			float borderWidthInHexes  = ScenarioData.BorderHex2.Col - ScenarioData.BorderHex1.Col;
			float borderHeightInHexes = ScenarioData.BorderHex1.Row - ScenarioData.BorderHex2.Row;

			maxPositionX -= (ScenarioData.BorderHex1.Col / currentMapWidthInHexes) * currentMinimap.sizeDelta.x * MapScale;
			maxPositionY -= ((currentMapHeightInHexes - ScenarioData.BorderHex1.Row) / currentMapHeightInHexes) * currentMinimap.sizeDelta.y * MapScale;

			mapWidth  *= borderWidthInHexes / currentMapWidthInHexes;
			mapHeight *= borderHeightInHexes / currentMapHeightInHexes;
		}

		// Example with no border, a 200-wide panel, an 800-wide image, MapScale 1 and the camera
		// halfway across: x = 100 - 0.5 * 800 = -300.
		currentMinimap.anchoredPosition = new Vector2(maxPositionX - (mapPercentageWidth * mapWidth * MapScale), -maxPositionY + (mapPercentageHeight * mapHeight * MapScale));
		MinimapCamera.transform.position = GameGlobal.Camera.transform.position;
		MinimapCamera.GetComponent<Camera>().orthographicSize = 16f / MapScale;

		float verticalOrtho     = GameGlobal.Camera.orthographicSize;
		// Horizontal half-extent from the vertical one and the screen aspect; at 1920x1080 an
		// orthographic size of 9 gives 16.
		float horzOrtho         = verticalOrtho * Screen.width / Screen.height;

		// The view rectangle scales with MapScale like the image, so it covers the same part of
		// the map at every zoom.
		transform.Find("Map").Find("ViewRect").GetComponent<RectTransform>().sizeDelta = new Vector2(horzOrtho * HorizontalConversion * MapScale, verticalOrtho * VerticalConversion * MapScale);
	}

	public void UpdateWeatherTooltip()
	{
		string title = "Clear";
		string body  = "No effect\n";

		// Any weather other than Rainstorm or Sandstorm keeps the Clear title and body.
		if (ScenarioData.ScenarioWeatherToday == WeatherType.Rainstorm)
		{
			title = "Rain";
			body  = "LOS 50%, Movement 75%\n" +
					"Roads & Tracks unusable\n" +
					"Resupply slow\n" +
					"Wadis impassable\n";
		}
		else if (ScenarioData.ScenarioWeatherToday == WeatherType.Sandstorm)
		{
			title = "Wind";
			body  = "LOS 50%, Movement 50%\n" +
					"Resupply slow\n" +
					"No air ops\n";
		}

		body += "\n";
		body += "WEEKLY PROGNOSIS\n";
		// The prognosis lines come from WeatherManager for the current game time and are added
		// whatever today's weather is.
		body += "Wind: " + WeatherManager.GetChance(WeatherChanceType.Sandstorm, ScenarioData.GameTime) + "%\n";
		body += "Rain: " + WeatherManager.GetChance(WeatherChanceType.Rainstorm, ScenarioData.GameTime) + "%\n";

		GameGlobal.TooltipContainer.SetTooltip(transform.Find("Weather"), title, null, body, null);

	}

	public void UpdateToggleTooltips()
	{
		// Each title shows the setting's current value, so this is called again after every
		// toggle.
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonHexGrid"         ), "Hex Grid: "        + GetHexGridVisibilityString()  , null, "Toggle Hex Grid visibility\nPress H to peek hex grid", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonMap"             ), "Map View: "        + GetShowNewMapString()         , null, "Toggle topographic/tile map", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonModel"           ), "Unit View: "       + GetShowUnitCountersString()   , null, "Toggle model/counter view", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonNotification"   ), "Notification View"                           , null, "Toggle current notifications/notification log", null);
		{
			string text = "Toggle Combat bar visibility\n";
			if      (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectOnly) text += "Show Combat bar for hovered and selected units only";
			else if (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectFull) text += "Show Combat bar for hovered and selected units,\nand for all enemy units which are firing at them";
			else if (GameGlobal.ShowCombatBar == CombatBarType.OnShowAll     ) text += "Show Combat bar for hovered and selected units\nShow for all units while 'Show All' pressed";
			else if (GameGlobal.ShowCombatBar == CombatBarType.Always        ) text += "Always show Combat bar for all units";

			GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonCombatBar"), "Combat Bar: " + GetShowCombatBarString(), null, text, null);
		}

		// All three fire mode children get the same title; only the one matching the current
		// default mode is left active below, so the visible button shows its own body text.
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("FireAlways"), "Default Fire Mode: " + GetDefaultFireModeString(ScenarioData.IsPlayerAxis), null, "Toggle default fire mode\nFire on all adjacent enemy Units (active first)", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("FireActive"), "Default Fire Mode: " + GetDefaultFireModeString(ScenarioData.IsPlayerAxis), null, "Toggle default fire mode\nFire on active adjacent enemy Units", null);
		GameGlobal.TooltipContainer.SetTooltip(transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("HoldFire" ), "Default Fire Mode: " + GetDefaultFireModeString(ScenarioData.IsPlayerAxis), null, "Toggle default fire mode\nDo not fire on adjacent enemy Units", null);

		transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("FireAlways").gameObject.SetActive(ScenarioData.DefaultFireMode(ScenarioData.IsPlayerAxis) == FireModeType.FireAlways);
		transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("FireActive").gameObject.SetActive(ScenarioData.DefaultFireMode(ScenarioData.IsPlayerAxis) == FireModeType.FireActive);
		transform.Find("ViewButtons").Find("ButtonDefaultFireMode").Find("HoldFire" ).gameObject.SetActive(ScenarioData.DefaultFireMode(ScenarioData.IsPlayerAxis) == FireModeType.HoldFire);
	}

	void MouseDown()
	{
		Vector3 pointerPosition = Input.mousePosition;
		// Clicks on the zoom buttons are skipped, so zooming does not also move the camera.
		if (RectTransformUtility.RectangleContainsScreenPoint(transform.Find("ZoomButtons").GetComponent<RectTransform>(), pointerPosition)) return;

		RectTransform panelMinimap = transform.Find("Map").GetComponent<RectTransform>();

		if (RectTransformUtility.RectangleContainsScreenPoint(panelMinimap, pointerPosition) == false) return;

		Vector2 localPosition;
		// A null camera is passed, which Unity uses for a screen space overlay canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(panelMinimap, pointerPosition, null, out localPosition);
		// Subtracting half the panel size turns the local point into an offset from the panel's
		// center.
		Vector2 adjustedLocalPosition = new Vector2(localPosition.x - panelMinimap.sizeDelta.x / 2f, localPosition.y - panelMinimap.sizeDelta.y / 2f);

		RectTransform currentMinimap = transform.Find("Map").Find(GetMapName()).GetComponent<RectTransform>();
		float mapWidth = currentMinimap.sizeDelta.x;
		float mapHeight = currentMinimap.sizeDelta.y;

		// Uses the same border reduction as UpdatePanel so pixels convert to world units at the
		// same rate the image was placed with.
		if (ScenarioData.BorderHex1.Equals(ScenarioData.BorderHex2) == false)
		{
			float currentMapWidthInHexes  = GameGlobal.MapBackupFolder.Find("Land(Clone)").GetComponent<HexMap.HexMap>().Width;
			float currentMapHeightInHexes = GameGlobal.MapBackupFolder.Find("Land(Clone)").GetComponent<HexMap.HexMap>().Height;

			float borderWidthInHexes  = ScenarioData.BorderHex2.Col - ScenarioData.BorderHex1.Col;
			float borderHeightInHexes = ScenarioData.BorderHex1.Row - ScenarioData.BorderHex2.Row;

			mapWidth  *= borderWidthInHexes  / currentMapWidthInHexes;
			mapHeight *= borderHeightInHexes / currentMapHeightInHexes;
		}

		// Converts the pixel offset to world units with the inverse of UpdatePanel's ratio: with a
		// 100-unit scroll width, an 800-wide image and MapScale 1, a click 40 pixels right of
		// center moves the camera 5 units.
		float x = adjustedLocalPosition.x * (GameGlobal.CameraController.ScrollBorderX2 - GameGlobal.CameraController.ScrollBorderX1) / (mapWidth * MapScale);
		float y = -adjustedLocalPosition.y * (GameGlobal.CameraController.ScrollBorderY1 - GameGlobal.CameraController.ScrollBorderY2) / (mapHeight * MapScale);

		// The jump is relative to the current camera position, matching the view rectangle that
		// UpdatePanel keeps on the panel's center.
		GameGlobal.CameraController.JumpToPosition(GameGlobal.Camera.transform.position.x + x, GameGlobal.Camera.transform.position.y + y);
	}

	public void BtnHexGrid_Click()
	{
		// Cycles 0 to 4 and back to 0, matching the labels in GetHexGridVisibilityString.
		GameGlobal.HexGridVisibility++;
		if (GameGlobal.HexGridVisibility > 4) GameGlobal.HexGridVisibility = 0;
		PanelNotification.AddNotification(NotificationType.GameInfo, null, false, "Hex Grid: " + GetHexGridVisibilityString(), GameGlobal.NullHex);
		MapManager.UpdateHexGridVisibility();
		// Reaches the panel through GameManager and not this, so the tooltips the game uses are
		// refreshed.
		GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
	}

	public void BtnMap_Click()
	{
		GameGlobal.ShowNewMap = !GameGlobal.ShowNewMap;
		PanelNotification.AddNotification(NotificationType.GameInfo, null, false, "Map View: " + GetShowNewMapString(), GameGlobal.NullHex);
		MapManager.UpdateMapType();
		GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
	}

	public void BtnModelCounter_Click()
	{
		GameGlobal.ShowUnitCounters = !GameGlobal.ShowUnitCounters;
		// Calls UpdateCamera with 0 right after the flag changes so the view is redrawn with
		// models or counters at once.
		GameGlobal.CameraController.UpdateCamera(0f);
		PanelNotification.AddNotification(NotificationType.GameInfo, null, false, "Unit View: " + GetShowUnitCountersString(), GameGlobal.NullHex);
		GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
	}

	public void BtnCombatBar_Click()
	{
		// Steps through the four modes in order; any other value goes back to HoverSelectOnly.
		if      (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectOnly) GameGlobal.ShowCombatBar = CombatBarType.HoverSelectFull;
		else if (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectFull) GameGlobal.ShowCombatBar = CombatBarType.OnShowAll;
		else if (GameGlobal.ShowCombatBar == CombatBarType.OnShowAll     ) GameGlobal.ShowCombatBar = CombatBarType.Always;
		else                                                                GameGlobal.ShowCombatBar = CombatBarType.HoverSelectOnly;

		string message = "Combat Bar: " + GetShowCombatBarString();

		PanelNotification.AddNotification(NotificationType.GameInfo, null, false, message, GameGlobal.NullHex);

		GameGlobal.GameManager._panelMinimap.UpdateToggleTooltips();
	}

	public void BtnNotification_Click()
	{
		GameGlobal.GameManager._panelNotification.ToggleCurrentLog();
	}

	public void BtnDefaultFireMode_Click()
	{
		GameManager.ToggleDefaultFireMode(ScenarioData.IsPlayerAxis);
	}

	public static string GetHexGridVisibilityString()
	{
		string message = "HIDDEN";

		// Values outside 1 to 4, including 0, show as HIDDEN.
		if      (GameGlobal.HexGridVisibility == 1) message = "25%";
		else if (GameGlobal.HexGridVisibility == 2) message = "50%";
		else if (GameGlobal.HexGridVisibility == 3) message = "75%";
		else if (GameGlobal.HexGridVisibility == 4) message = "100%";

		return message;
	}

	public static string GetShowNewMapString()
	{
		if (GameGlobal.ShowNewMap == false) return "TILE";
		else return "TOPOGRAPHIC";
	}

	public static string GetShowUnitCountersString()
	{
		if (GameGlobal.ShowUnitCounters == false) return "MODELS";
		else return "COUNTERS";
	}

	public static string GetShowCombatBarString()
	{
		// HoverSelectOnly and any value not listed below both show as the default text.
		string message = "HOVER/SELECT ONLY";

		     if (GameGlobal.ShowCombatBar == CombatBarType.HoverSelectFull) message = "HOVER/SELECT FULL";
		else if (GameGlobal.ShowCombatBar == CombatBarType.OnShowAll     ) message = "ON SHOW ALL";
		else if (GameGlobal.ShowCombatBar == CombatBarType.Always        ) message = "ALWAYS";

		return message;
	}

	public static string GetDefaultFireModeString(bool isAxis)
	{
		// Any mode other than FireActive or HoldFire shows as FIRE ALWAYS.
		string message = "FIRE ALWAYS";

		     if (ScenarioData.DefaultFireMode(isAxis) == FireModeType.FireActive) message = "FIRE ACTIVE";
		else if (ScenarioData.DefaultFireMode(isAxis) == FireModeType.HoldFire ) message = "HOLD FIRE";

		return message;
	}

	public void BtnZoomOut_Click()
	{
		// Each click halves the zoom; for example a 200x150 Map panel over an 800x400 image gives
		// ratios 0.25 and 0.375, and the smaller, 0.25, becomes the lower limit.
		MapScale /= 2;

		//MapScale should be no smaller than the size of the viewing area
		float xMinScale = transform.Find("Map").GetComponent<RectTransform>().sizeDelta.x / transform.Find("Map").Find(GetMapName()).GetComponent<RectTransform>().sizeDelta.x;
		float yMinScale = transform.Find("Map").GetComponent<RectTransform>().sizeDelta.y / transform.Find("Map").Find(GetMapName()).GetComponent<RectTransform>().sizeDelta.y;
		float minScale  = Mathf.Min(xMinScale, yMinScale);
		if (MapScale < minScale) MapScale = minScale;
	}

	public void BtnZoomIn_Click()
	{
		// Each click doubles the zoom, so from 0.25 two clicks reach the cap.
		MapScale *= 2;

		//MapScale should be no greater than the lowest resolution minimap
		if (MapScale > 1f) MapScale = 1;
	}
}
