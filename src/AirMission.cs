/*
 * Runs one air mission on the map. CreateAirMission reuses a pooled instance for the side or
 * instantiates a new one, fills its fields, builds one AirUnitModel per air unit and registers it
 * in ScenarioData.AirMissions. DeleteAirMission returns it to the side's pool, and
 * DestroyAirMission removes it for good. Each LateUpdate places the UI for the current camera
 * view, applies visibility and sound, eases the mission toward PositionTarget, and turns the
 * models toward the return airfield, strike stack, ferry airfield or first recon waypoint. Setters
 * for networked properties queue a Data_AirMission multiplayer cycle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HexMap;
using TMPro;
using UnityEngine.UI;

public class AirMission : MonoBehaviour
{
	// Controlled by user
	public int AirMissionId;

	public bool IsAxis;
	public int AirUnitCount;
	public int AirfieldId;

	// UI
	private Transform _UI_AirCanvasTransform = null;
	private GameObject _UI_AirCanvasGameObject = null;
	private Canvas _UI_AirCanvasCanvas = null;

	/// <summary>
	/// Cached active states of the canvas parts, so UpdateVisibility calls SetActive only when a
	/// state actually changes.
	/// </summary>
	private bool _visibleAirCanvas = false;
	private bool _visibleCounterUI = false;
	private bool _visibleModelUI = false;
	private bool _visibleStratUI = false;

	// Counter UI Prefab
	private Transform _UI_CounterUI = null;
	private GameObject _UI_CounterUIGameObject = null;
	private RectTransform _UI_CounterUIRect = null;

	private Image _UI_Counter_Header = null;
	private TextMeshProUGUI _UI_Counter_TextName = null;
	private GameObject _UI_Counter_EnemyRoutedBar = null;

	private GameObject _UI_Counter_BritAir = null;
	private GameObject _UI_Counter_GerAir = null;

	// Model UI Prefab
	private Transform _UI_ModelUI = null;
	private GameObject _UI_ModelUIGameObject = null;
	private RectTransform _UI_ModelUIRect = null;

	private TextMeshProUGUI _UI_Model_TextName = null;

	private GameObject _UI_Model_BritAir = null;
	private GameObject _UI_Model_GerAir = null;

	// Strat UI Prefab
	private Transform _UI_StratUI = null;
	private GameObject _UI_StratUIGameObject = null;
	private RectTransform _UI_StratUIRect = null;

	private Transform _UI_Strat_DamagedImage = null;
	private GameObject _UI_Strat_DamagedImageGameObject = null;
	private Image _UI_Strat_BackImage = null;

	// Position marker UI Prefab
	private Transform _UI_PositionMarker = null;
	private RectTransform _UI_PositionMarkerRect = null;

	// -------------

	private AirMissionDirection missionDirection = AirMissionDirection.ToTarget;
	/// <summary>
	/// Queues a multiplayer cycle only when the value changes, but stores the value either way.
	/// </summary>
	public AirMissionDirection MissionDirection
	{
		get => missionDirection;
		set
		{
			if (missionDirection != value)
				GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMission, AirMissionId);

			missionDirection = value;
		}
	}

	private AirMissionState _state = AirMissionState.Active;
	/// <summary>
	/// On a change this queues a multiplayer cycle and refreshes the counter, model and strategic
	/// UI, because UpdateAirUI shows the damaged look for any state other than Active.
	/// </summary>
	public AirMissionState State
	{
		get => _state;
		set
		{
			if (_state != value)
			{
				GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMission, AirMissionId);

				_state = value;
				UpdateAirUI();
			}
		}
	}

	/// <summary>
	/// One AirUnitModel per air unit. LateUpdate and MoveForward read the heading of element 0, so
	/// the list must not be empty while the game is running.
	/// </summary>
	public List<AirUnitModel> ModelList = new List<AirUnitModel>();

	public AirMissionType TypeOfMission;
	public string StrikeUnitName;
	public HexCoordinates ReconHex;
	public int FerryAirfieldId;
	public string LaunchTime;
	private Color32 Color_Crvena = new Color32(200, 0, 0, 255);
	private Color32 Color_Crna = new Color32(0, 0, 0, 255);

	private bool visibleToEnemy = false;
	/// <summary>
	/// Read by UpdateVisibility: an enemy-side mission stays hidden until this is true.
	/// </summary>
	public bool VisibleToEnemy
	{
		get => visibleToEnemy;
		set
		{
			if (visibleToEnemy != value)
				GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMission, AirMissionId);

			visibleToEnemy = value;
		}
	}

	public ExplosionFlak AAExplosion = null;
	public HexCoordinates? AAHex = null;
	private bool underAAFire = false;
	public bool UnderAAFire
	{
		get => underAAFire;
		set
		{
			if (underAAFire != value)
				GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMission, AirMissionId);

			underAAFire = value;
		}
	}

	private Vector3 positionTarget;
	/// <summary>
	/// Unlike the other networked setters, this one queues a multiplayer cycle on every assignment,
	/// even when the value is unchanged.
	/// </summary>
	public Vector3 PositionTarget
	{
		get => positionTarget;
		set
		{
			GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMission, AirMissionId);

			positionTarget = value;
		}
	}

	// -------------------

	public bool IsFlying;
	public List<HexCoordinates> Waypoints = new List<HexCoordinates>();
	public float MinimalDistance = float.MaxValue;
	public Vector3 Velocity = Vector3.zero;
	private float _smoothTime = 3f; // How close must be to target to be accurate
	/// <summary>
	/// Records whether the models' sprite renderers are enabled, so UpdateVisibility touches them
	/// only when the wanted state flips.
	/// </summary>
	private bool _visibilitySpritesEnabled = true;

	public static AirMission CreateAirMission(int airMissionId, bool isAxis, int airUnitCount, int airfieldId, AirMissionType typeOfMission, string strikeUnitName, HexCoordinates reconHex, int ferryAirfieldId, string launchTime, float x, float y)
	{
		// The create message is queued before any field is set. Setting MissionDirection, State
		// and PositionTarget below may queue further Data_AirMission cycles.
		GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMissionCreate, airMissionId);

		AirMission script;

		// Each side has its own pool. A pooled instance already had InitializeUI run and its
		// camera assigned when it was first instantiated.
		AirMissionList pool = isAxis ? GameGlobal.AirMissionPoolAX : GameGlobal.AirMissionPoolAL;

		if (pool.Count > 0)
		{
			script = pool[0];
			script.gameObject.SetActive(true);
			pool.RemoveAt(0);
		}
		else
		{
			script = Instantiate(GameGlobal.AirMissionTemplate, GameGlobal.DynamicFolder).GetComponent<AirMission>();
			// InitializeUI must run before State is assigned below, because the State setter calls
			// UpdateAirUI, which writes to the cached UI references.
			script.InitializeUI();

			script._UI_AirCanvasCanvas.worldCamera = GameGlobal.Camera;
		}

		script.AirMissionId = airMissionId;
		script.IsAxis = isAxis;
		script.AirUnitCount = airUnitCount;
		script.AirfieldId = airfieldId;

		script.MissionDirection = AirMissionDirection.ToTarget;
		script.State = AirMissionState.Active;

		script.TypeOfMission = typeOfMission;
		// An empty strike name is stored as null.
		script.StrikeUnitName = strikeUnitName != "" ? strikeUnitName : null;
		script.ReconHex = reconHex;
		script.FerryAirfieldId = ferryAirfieldId;
		script.LaunchTime = launchTime;
		script.MinimalDistance = float.MaxValue;
		script.Velocity = Vector3.zero;
		script.AAExplosion = null;
		script.AAHex = null;
		// Only recon missions get a non-empty route; see GetWaypoints.
		script.Waypoints = GetWaypoints(airfieldId, typeOfMission, strikeUnitName, reconHex, ferryAirfieldId);

		Vector3 pos = new Vector3(x, y);
		script.PositionTarget = pos;

		// The transform starts exactly at PositionTarget, so the first LateUpdate has no distance
		// to ease across.
		script.transform.position = pos;

		ScenarioData.AirMissions.Add(script);

		// Pooled missions keep their models, so any old models are removed and the models are
		// rebuilt for the current count.
		while (script.ModelList.Count > 0)
			AirUnitModel.DestroyModel(script, 0);
		// Setting the flag to true means the next UpdateVisibility pass re-applies renderer state
		// to the new models whenever the mission is hidden or not in model view.
		script._visibilitySpritesEnabled = true;

		for (int i = 0; i < airUnitCount; i++)
		{
			AirUnitModel.CreateModel(script, AirUnitModel.GetPositionForIndex(pos, i), script.transform);
		}

		// UpdateAirUI is called again because the State setter refreshes the UI only on a change,
		// and a pooled mission may already be Active.
		script.UpdateAirUI();
		script.UpdateUnitScale();

		return script;
	}

	/// <summary>
	/// Queues the network message before the local removal. The list must have at least one
	/// waypoint.
	/// </summary>
	public void RemoveFirstWaypoint()
	{
		GameGlobal.AddMultiplayerCycle(NetworkMessageType.Data_AirMissionRemoveFirstWaypoint, AirMissionId);

		Waypoints.RemoveAt(0);
	}

	public void UpdateUnitScale()
	{
		foreach (AirUnitModel model in ModelList)
		{
			model.UpdateUnitScale();
		}
	}

	/// <summary>
	/// The mission is deactivated and pooled with its models still attached. CreateAirMission
	/// clears and rebuilds those models when the instance is reused.
	/// </summary>
	public static void DeleteAirMission(AirMission airMission)
	{
		airMission.gameObject.SetActive(false);
		ScenarioData.AirMissions.Remove(airMission);

		(airMission.IsAxis ? GameGlobal.AirMissionPoolAX : GameGlobal.AirMissionPoolAL).Add(airMission);
	}

	/// <summary>
	/// Unlike DeleteAirMission, this destroys every model and the GameObject and does not return
	/// the mission to a pool.
	/// </summary>
	public static void DestroyAirMission(AirMission airMission)
	{
		while (airMission.ModelList.Count > 0)
			AirUnitModel.DestroyModel(airMission, 0);

		Destroy(airMission.gameObject);
		ScenarioData.AirMissions.Remove(airMission);
	}

	/// <summary>
	/// Looks up the canvas children by name from the prefab, then copies their current active
	/// states into the cached flags so that the change checks in UpdateVisibility start in sync.
	/// </summary>
	private void InitializeUI()
	{
		_UI_AirCanvasTransform = transform.Find("AirCanvas");
		_UI_AirCanvasGameObject = _UI_AirCanvasTransform.gameObject;
		_UI_AirCanvasCanvas = _UI_AirCanvasTransform.GetComponent<Canvas>();

		_UI_CounterUI = _UI_AirCanvasTransform.Find("AirCounterUI");
		_UI_CounterUIGameObject = _UI_CounterUI.gameObject;
		_UI_CounterUIRect = _UI_CounterUI.gameObject.GetComponent<RectTransform>();

		_UI_Counter_Header = _UI_CounterUI.Find("BackImage").Find("Header").GetComponent<Image>();
		_UI_Counter_TextName = _UI_CounterUI.Find("TextName").GetComponent<TextMeshProUGUI>();
		_UI_Counter_EnemyRoutedBar = _UI_CounterUI.Find("EnemyRoutedBar").gameObject;
		_UI_Counter_BritAir = _UI_CounterUI.Find("BackImage").Find("BritAir").gameObject;
		_UI_Counter_GerAir = _UI_CounterUI.Find("BackImage").Find("GerAir").gameObject;

		_UI_ModelUI = _UI_AirCanvasTransform.Find("AirModelUI");
		_UI_ModelUIGameObject = _UI_ModelUI.gameObject;
		_UI_ModelUIRect = _UI_ModelUI.gameObject.GetComponent<RectTransform>();

		_UI_Model_TextName = _UI_ModelUI.Find("TextName").GetComponent<TextMeshProUGUI>();
		_UI_Model_BritAir = _UI_ModelUI.Find("BackImage").Find("BritAir").gameObject;
		_UI_Model_GerAir = _UI_ModelUI.Find("BackImage").Find("GerAir").gameObject;

		_UI_StratUI = _UI_AirCanvasTransform.Find("AirStratUI");
		_UI_StratUIGameObject = _UI_StratUI.gameObject;
		_UI_StratUIRect = _UI_StratUI.gameObject.GetComponent<RectTransform>();

		_UI_Strat_DamagedImage = _UI_StratUI.Find("DamagedImage");
		_UI_Strat_DamagedImageGameObject = _UI_Strat_DamagedImage.gameObject;

		_UI_Strat_BackImage = _UI_StratUI.Find("BackImage").GetComponent<Image>();

		_UI_PositionMarker = _UI_AirCanvasTransform.Find("PositionMarker");
		_UI_PositionMarkerRect = _UI_PositionMarker.gameObject.GetComponent<RectTransform>();

		_visibleAirCanvas = _UI_AirCanvasTransform.gameObject.activeSelf;
		_visibleCounterUI = _UI_CounterUI.gameObject.activeSelf;
		_visibleModelUI = _UI_ModelUI.gameObject.activeSelf;
		_visibleStratUI = _UI_StratUI.gameObject.activeSelf;
	}

	/// <summary>
	/// Any state other than Active counts as damaged. The counter header then turns Color_Crvena
	/// (200,0,0), the label reads DMG, and the routed bar and damaged image are shown. Exactly one
	/// of the two side emblems is active in each view.
	/// </summary>
	private void UpdateAirUI()
	{
		bool isDamaged = State != AirMissionState.Active;
		string typename = isDamaged ? "DMG" : TypeOfMission.ToString();

		_UI_Counter_Header.color = isDamaged ? Color_Crvena : Color_Crna;
		_UI_Counter_TextName.text = string.Format("<color={0}>{1}", "white", typename);
		_UI_Counter_EnemyRoutedBar.SetActive(isDamaged);
		_UI_Counter_BritAir.SetActive(!IsAxis);
		_UI_Counter_GerAir.SetActive(IsAxis);

		_UI_Model_TextName.text = string.Format("<color={0}>{1}", isDamaged ? "red" : "black", typename);
		_UI_Model_BritAir.SetActive(!IsAxis);
		_UI_Model_GerAir.SetActive(IsAxis);

		_UI_Strat_BackImage.sprite = IsAxis ? GameGlobal.SpriteGerAir : GameGlobal.SpriteBritAir;
		_UI_Strat_DamagedImageGameObject.SetActive(isDamaged);
	}

	/// <summary>
	/// UI placement and visibility run even when the game is paused. Movement and turning run only
	/// when GameSpeed is non-zero.
	/// </summary>
	void LateUpdate()
	{
		RepositionAirUI();
		UpdateVisibility();

		if (ScenarioData.GameSpeed == 0)
			return;

		// The current speed is kept but re-pointed along the first model's heading, so the
		// smoothing follows the direction the planes face.
		Vector3 direction = Quaternion.AngleAxis(ModelList[0]._planeTransform.eulerAngles.z, Vector3.forward) * Vector3.up;
		Velocity = direction * Velocity.magnitude;
		Vector3 pos = Util.SmoothDampSnapped(transform.position, PositionTarget, ref Velocity, _smoothTime);
		transform.position = pos;

		Vector3 targetTransformPos = Vector3.zero;

		// If we are rotating towards airfield
		if (MissionDirection == AirMissionDirection.Return)
		{
			Airfield afld = ScenarioData.Airfields.Find(AirfieldId);
			if (afld != null)
				targetTransformPos = afld.transform.position;
		}
		// If we are heading to the target strike unit
		else if (TypeOfMission == AirMissionType.Strike)
		{
			Stack stack = ScenarioData.GetUnitStack(StrikeUnitName);
			if (stack != null)
				targetTransformPos = stack.transform.position;
		}
		// If we are heading to the target airfield
		else if (TypeOfMission == AirMissionType.Ferry)
		{
			Airfield afld = ScenarioData.Airfields.Find(FerryAirfieldId);
			if (afld != null)
				targetTransformPos = afld.transform.position;
		}
		// If we are heading to the target recon waypoint
		else if (TypeOfMission == AirMissionType.Recon && Waypoints.Count > 0)
		{
			targetTransformPos = Util.Position(Waypoints[0]);
		}

		// Turning is skipped when the resolved target's x is 0, which is the case whenever no
		// target was found.
		if (targetTransformPos.x != 0)
		{
			// Set rotation
			float rotationAngle = 90 + Mathf.Atan2(-targetTransformPos.y + transform.position.y, targetTransformPos.x - transform.position.x) * Mathf.Rad2Deg;

			for (int i = 0; i < ModelList.Count; i++)
			{
				ModelList[i].SetRotation(-rotationAngle, false);
			}
		}
	}

	/// <summary>
	/// Sets the target 0.5 × gameTimeDelta ahead along the first model's heading. For example,
	/// facing up with delta 2, the target becomes 1 unit above the current position. This is queued
	/// to the network on every call.
	/// </summary>
	public void MoveForward(float gameTimeDelta)
	{
		float modelSpeed = 0.5f;
		Vector3 direction = Quaternion.AngleAxis(ModelList[0]._planeTransform.eulerAngles.z, Vector3.forward) * Vector3.up;
		PositionTarget = transform.position + (direction.normalized * gameTimeDelta * modelSpeed);

		if (!IsFlying)
			IsFlying = true;
	}

	/// <summary>
	/// Scales the mission speed and each model's turn speed together. Calling VelocityDecrease
	/// afterwards divides by the same 1.75, so 4 goes to 7 and back to 4.
	/// </summary>
	public void VelocityIncrease()
	{
		Velocity *= 1.75f;
		for (int i = 0; i < ModelList.Count; i++)
			ModelList[i]._rotationVelocity *= 1.75f;
	}

	public void VelocityDecrease()
	{
		Velocity /= 1.75f;
		for (int i = 0; i < ModelList.Count; i++)
			ModelList[i]._rotationVelocity /= 1.75f;
	}

	/// <summary>
	/// WorldToScreenPoint gives pixels from the bottom-left corner. Subtracting half the screen
	/// size moves the origin to the screen centre, so on a 1920×1080 screen the centre (960,540)
	/// becomes (0,0). Counter and model UI scale as UnitScale divided by orthographicSize, so they
	/// shrink as the camera zooms out; strategic UI uses a fixed UnitScale/2.
	/// </summary>
	private void RepositionAirUI()
	{
		Vector3 screenPos;
		float scale;

		if (CameraController.IsCounterView)
		{
			screenPos = GameGlobal.Camera.WorldToScreenPoint(transform.position);
			screenPos = new Vector3(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f);
			_UI_CounterUIRect.localPosition = screenPos;

			scale = GameGlobal.UnitScale / GameGlobal.Camera.orthographicSize;
			_UI_CounterUIRect.localScale = new Vector3(scale, scale, 1);
		}

		if (CameraController.IsModelView)
		{
			screenPos = GameGlobal.Camera.WorldToScreenPoint(transform.position);
			screenPos = new Vector3(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f);
			_UI_ModelUIRect.localPosition = screenPos;

			scale = GameGlobal.UnitScale / GameGlobal.Camera.orthographicSize;
			_UI_ModelUIRect.localScale = new Vector3(scale, scale, 1);
		}

		if (CameraController.IsStratView)
		{
			screenPos = GameGlobal.Camera.WorldToScreenPoint(transform.position);
			screenPos = new Vector3(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f);
			_UI_StratUIRect.localPosition = screenPos;

			scale = GameGlobal.UnitScale / 2f;
			_UI_StratUIRect.localScale = new Vector3(scale, scale, 1);
		}

		// The position marker is placed at PositionTarget in every view, not at the current
		// position.
		screenPos = GameGlobal.Camera.WorldToScreenPoint(PositionTarget);
		screenPos = new Vector3(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f);
		_UI_PositionMarkerRect.localPosition = screenPos;
	}

	/// <summary>
	/// Averages X over the active children whose name contains "AirUnit" and takes their lowest Y
	/// plus offsetY. Children at (1,3) and (3,2) with an offset of 0.5 give (2,2.5). With no such
	/// child it returns the mission's own position.
	/// </summary>
	private Vector3 LowermostModelPosition(float offsetY)
	{
		GameObject child;
		int num = 0;
		float avgX = 0;
		float lowestY = float.MaxValue;

		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			child = transform.GetChild(i).gameObject;
			if (child.activeInHierarchy && child.name.Contains("AirUnit"))
			{
				num++;

				avgX += child.transform.position.x;
				if (child.transform.position.y < lowestY)
					lowestY = child.transform.position.y;
			}
		}

		if (num > 0)
			return new Vector3(avgX / num, lowestY + offsetY);
		else
			return transform.position;
	}

	private void UpdateVisibility()
	{
		bool visible = true;

		// The mission is hidden if it belongs to the other side and is not VisibleToEnemy, if it
		// is over a hex with no land-map tile, or if all units are hidden.
		if (!VisibleToEnemy && IsAxis != ScenarioData.IsPlayerAxis)
			visible = false;

		if (GameGlobal.LandMap.GetTileAt(Util.Hex(transform.position)) == null)
			visible = false;

		if (GameGlobal.GameManager.HideAllUnits)
			visible = false;

		if (_visibleAirCanvas != visible)
		{
			_UI_AirCanvasGameObject.SetActive(visible);
			_visibleAirCanvas = visible;
		}

		if (_visibleCounterUI != (visible && CameraController.IsCounterView))
		{
			_UI_CounterUIGameObject.SetActive(visible && CameraController.IsCounterView);
			_visibleCounterUI = visible && CameraController.IsCounterView;
		}

		if (_visibleModelUI != (visible && CameraController.IsModelView))
		{
			_UI_ModelUIGameObject.SetActive(visible && CameraController.IsModelView);
			_visibleModelUI = visible && CameraController.IsModelView;
		}

		if (_visibleStratUI != (visible && CameraController.IsStratView))
		{
			_UI_StratUIGameObject.SetActive(visible && CameraController.IsStratView);
			_visibleStratUI = visible && CameraController.IsStratView;
		}

		// Sprite renderers are on only for a visible mission in model view; counter and strategic
		// views show the canvas UI instead.
		if (_visibilitySpritesEnabled != (visible && CameraController.IsModelView))
		{
			for (int i = 0; i < ModelList.Count; i++)
			{
				AirUnitModel model = ModelList[i];
				for (int j = 0; j < model._spriteRenderers.Length; j++)
				{
					model._spriteRenderers[j].enabled = visible && CameraController.IsModelView;
				}
			}

			_visibilitySpritesEnabled = visible && CameraController.IsModelView;
		}

		// While the game runs, exactly one branch applies: move sound plays for a visible mission
		// outside strategic view, and is stopped otherwise.
		if (ScenarioData.GameSpeed > 0)
		{
			if (visible && !CameraController.IsStratView)
				GameGlobal.Sound.PlayMove(this.gameObject, null, this);
			else if (!visible || CameraController.IsStratView)
				GameGlobal.Sound.StopMove(this.gameObject);
		}
	}

	/// <summary>
	/// Only Recon missions produce waypoints; every other type gets an empty list.
	/// </summary>
	public static List<HexCoordinates> GetWaypoints(int airfieldId, AirMissionType typeOfMission, string strikeUnitName, HexCoordinates reconHex, int ferryAirfieldId)
	{
		List<HexCoordinates> hexes = new List<HexCoordinates>();

		Airfield parentAirfield = ScenarioData.Airfields.Find(airfieldId);

		if (typeOfMission == AirMissionType.Recon)
		{
			int radius = FOWManager.LOSDistanceAir(typeOfMission);
			// A LOS radius above 2 is reduced by one.
			if (radius > 2)
				radius -= 1;
			int posx = reconHex.Col, posy = reconHex.Row;

			// By default the bounds are opposite map corners. The scenario's border hexes replace
			// them unless the two are equal.
			HexCoordinates borderHex1 = HexCoordinates.FromOffsetCoordinates(0, MapManager.MapRows);
			HexCoordinates borderHex2 = HexCoordinates.FromOffsetCoordinates(MapManager.MapCols, 0);


			if (!ScenarioData.BorderHex1.Equals(ScenarioData.BorderHex2))
			{
				borderHex1 = ScenarioData.BorderHex1;
				borderHex2 = ScenarioData.BorderHex2;
			}

			var xMin = Mathf.Min(borderHex1.Col, borderHex2.Col);
			var xMax = Mathf.Max(borderHex1.Col, borderHex2.Col);
			var yMin = Mathf.Min(borderHex1.Row, borderHex2.Row);
			var yMax = Mathf.Max(borderHex1.Row, borderHex2.Row);

			// A centre within 2 of an edge is moved 2 × radius inside it. With xMin 0, posx 1 and
			// radius 2, posx becomes 4.
			if ((posx - 2) < xMin) posx = xMin + 2 * radius;
			if ((posx + 2) > xMax) posx = xMax - 2 * radius;
			if ((posy - 2) < yMin) posy = yMin + 2 * radius;
			if ((posy + 2) > yMax) posy = yMax - 2 * radius;

			// Each add first updates the coordinate in place. With centre (10,10) and radius 2 the
			// route is (10,10),(10,12),(12,12),(12,8),(8,8),(8,12),(12,12),(12,10),(10,10), and
			// then the home airfield's hex, ten waypoints in all.
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx, posy));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx, posy += radius));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx += radius, posy));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx, posy -= 2 * radius));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx -= 2 * radius, posy));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx, posy += 2 * radius));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx += 2 * radius, posy));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx, posy -= radius));
			hexes.Add(HexCoordinates.FromOffsetCoordinates(posx -= radius, posy));
			hexes.Add(parentAirfield.Hex);
		}

		return hexes;
	}

	public List<AirUnit> GetAirUnits()
	{
		// Air units are linked to a mission by matching AirMissionId; a new list is built on each
		// call.
		return ScenarioData.AirUnits.Where(x => x.AirMissionId == AirMissionId).ToList();
	}
}
