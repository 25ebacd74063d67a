/*
 * Keeps a short-lived list of up to three on-screen notifications and a scrolling log of
 * everything except GameInfo, showing one or the other. Callers use the static AddNotification,
 * which forwards to GameManager's instance; the type is filtered against the per-type GameGlobal
 * switches before it is added. Update counts down each shown notification's TimeToHide, drops
 * expired ones, fills the three slots with the newest remaining, and keeps the panel just above
 * the minimap panel. Initialize must run before Update or ClearNotifications, since they use the
 * child transforms it finds.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HexMap;

public class PanelNotification : MonoBehaviour
{
	public GameObject _notificationItem;

	/// <summary>
	/// Height of one log row, used to shift the log content when a row is added and to check
	/// scrolling.
	/// </summary>
	private float _notificationItemHeight;

	private List<Notification> _allNotifications;
	private List<Notification> _currentNotifications;
	/// <summary>
	/// Always three slots, one per on-screen notification, holding null when a slot is empty.
	/// </summary>
	private List<Notification> _visibleNotifications;

	private Transform  _currentTransform;
	private Transform  _logTransform;
	private Scrollbar  _scrollbar;

	public bool ShowCurrent;
	/// <summary>
	/// Derived from ShowCurrent, so exactly one of the current view and the log is active.
	/// </summary>
	public bool ShowLog { get {return !ShowCurrent;}}

	void Start()
	{
		UpdateUIScale();
	}

	public void UpdateUIScale()
	{
		transform.localScale = new Vector3(GameGlobal.UIScale, GameGlobal.UIScale, GameGlobal.UIScale);
	}

	public PanelNotification()
	{
		_notificationItemHeight = 28f;
		_allNotifications 		= new List<Notification>();
		_currentNotifications 	= new List<Notification>();
		// Created with three null entries so Update can assign by index without adding.
		_visibleNotifications   = new List<Notification>{null, null, null};
		ShowCurrent             = true;
	}

	public void Initialize()
	{
		_currentTransform = transform.Find("Current");
		_logTransform     = transform.Find("Log");
		_scrollbar        = _logTransform.Find("ScrollView").Find("Scrollbar Vertical").GetComponent<Scrollbar>();

		ShowCurrent = true;
		UpdateCurrent();
		ClearNotifications();
	}

	public void ClearNotifications()
	{
		_currentTransform.Find("Notification1").gameObject.SetActive(false);
		_currentTransform.Find("Notification2").gameObject.SetActive(false);
		_currentTransform.Find("Notification3").gameObject.SetActive(false);

		// Unity defers Destroy to the end of the frame, so the rows are still children until then.
		foreach (Transform child in _logTransform.Find("ScrollView").GetComponent<ScrollRect>().content)
		{
			Destroy(child.gameObject);
		}

		_allNotifications.Clear();
		_currentNotifications.Clear();
		_visibleNotifications[0] = null;
		_visibleNotifications[1] = null;
		_visibleNotifications[2] = null;
	}

	public void ToggleCurrentLog()
	{
		ShowCurrent = !ShowCurrent;
		UpdateCurrent();
	}

	private void UpdateCurrent()
	{
		_currentTransform.gameObject.SetActive(ShowCurrent);
		_logTransform.gameObject.SetActive(ShowLog);
	}

	public bool InsidePanel(Vector3 point)
	{
		if (!gameObject.activeInHierarchy) return false;

		if (_currentTransform.gameObject.activeInHierarchy)
		{
			if (_currentTransform.Find("Notification1").gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(_currentTransform.Find("Notification1").Find("Button").GetComponent<RectTransform>(), point)) return true;
			if (_currentTransform.Find("Notification2").gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(_currentTransform.Find("Notification2").Find("Button").GetComponent<RectTransform>(), point)) return true;
			if (_currentTransform.Find("Notification3").gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(_currentTransform.Find("Notification3").Find("Button").GetComponent<RectTransform>(), point)) return true;
		}

		if (_logTransform.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(_logTransform.GetComponent<RectTransform>(), point)) return true;

		return false;
	}

	private void Update()
	{
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet.
		for (int i = _currentNotifications.Count - 1; i >= 0; i--)
		{
			_currentNotifications[i].TimeToHide -= Time.deltaTime;
			if (_currentNotifications[i].TimeToHide <= 0f) _currentNotifications.RemoveAt(i);
		}

		int notificationsToShow = _currentNotifications.Count;
		if (notificationsToShow > 3) notificationsToShow = 3;

		for (int i = 1; i <= 3; i++)
		{
			GameObject visibleNotification =  _currentTransform.Find("Notification" + i.ToString()).gameObject;

			if (i <= notificationsToShow)
			{
				// Shows the newest entries with the latest in slot 3: with 5 notifications, slots
				// 1, 2 and 3 take indexes 2, 3 and 4.
				Notification showNotification = _currentNotifications[_currentNotifications.Count - (notificationsToShow + 1 - i)];

				_visibleNotifications[i - 1] = showNotification;
				visibleNotification.GetComponent<NotificationItem>().SetNotification(false, showNotification);
				visibleNotification.SetActive(true);
			}
			else
			{
				_visibleNotifications[i - 1] = null;
				visibleNotification.SetActive(false);
			}
		}
		
		RectTransform rectTransform = GetComponent<RectTransform>();
		Vector2       panelPosition = GetPanelPosition();

		// The position is recomputed every frame so the panel follows changes to the minimap
		// panel's size and the UI scale.
		if (rectTransform.anchoredPosition.Equals(panelPosition) == false) rectTransform.anchoredPosition = panelPosition;

		if (ShowLog) Util.CheckScroll(_logTransform.Find("ScrollView"), _notificationItemHeight);
	}

	private Vector2 GetPanelPosition()
	{
		RectTransform minimapPanel = GameGlobal.GameManager._panelMinimap.transform.GetComponent<RectTransform>();

		float gap = 2f;

		// Puts the panel a 2-unit gap above the minimap panel's top edge; for example offsetMax.y
		// 150 and UIScale 1.5 give a height of 228.
		return new Vector2(gap * GameGlobal.UIScale, (minimapPanel.offsetMax.y + gap) * GameGlobal.UIScale);
	}

	public static void AddNotification(NotificationType typeOfNotification, bool? isGood, bool isLong, string text, HexCoordinates hex)
	{
		GameGlobal.GameManager._panelNotification.AddNotification2(typeOfNotification, isGood, isLong, text, hex);
	}

	private void AddNotification2(NotificationType typeOfNotification, bool? isGood, bool isLong, string text, HexCoordinates hex)
	{
		bool result = true;

		// Each listed type is dropped when its GameGlobal switch is off; GameInfo and any type not
		// listed always pass.
		if      ((typeOfNotification == NotificationType.UnitDestroyed)    && GameGlobal.NotificationActive_UnitDestroyed   == false) result = false;
		else if ((typeOfNotification == NotificationType.UnitSurrendered)  && GameGlobal.NotificationActive_UnitSurrendered == false) result = false;
		else if ((typeOfNotification == NotificationType.UnitRouted)       && GameGlobal.NotificationActive_UnitRouted      == false) result = false;
		else if ((typeOfNotification == NotificationType.UnitNoAmmo)       && GameGlobal.NotificationActive_UnitNoAmmo      == false) result = false;
		else if ((typeOfNotification == NotificationType.UnitNoFuel)       && GameGlobal.NotificationActive_UnitNoFuel      == false) result = false;
		else if ((typeOfNotification == NotificationType.AirUnitDestroyed) && GameGlobal.NotificationActive_AirUnitDestroyed==false) result = false;
		else if ((typeOfNotification == NotificationType.AirUnitDamaged)   && GameGlobal.NotificationActive_AirUnitDamaged  == false) result = false;
		else if ((typeOfNotification == NotificationType.ObjectiveAX || typeOfNotification == NotificationType.ObjectiveAL) && GameGlobal.NotificationActive_Objective == false) result = false;
		else if ((typeOfNotification == NotificationType.SupplySource)     && GameGlobal.NotificationActive_SupplySource     == false) result = false;
		else if ((typeOfNotification == NotificationType.Airfield)         && GameGlobal.NotificationActive_Airfield         == false) result = false;
		else if ((typeOfNotification == NotificationType.MinefieldCleared) && GameGlobal.NotificationActive_MinefieldCleared == false) result = false;
		else if ((typeOfNotification == NotificationType.BridgeBuilt)      && GameGlobal.NotificationActive_BridgeBuilt      == false) result = false;
		else if ((typeOfNotification == NotificationType.BridgeRemoved)    && GameGlobal.NotificationActive_BridgeRemoved    == false) result = false;
		else if ((typeOfNotification == NotificationType.Reinforcements)   && GameGlobal.NotificationActive_Reinforcements   == false) result = false;
		else if ((typeOfNotification == NotificationType.FuelArrived)      && GameGlobal.NotificationActive_FuelArrived      == false) result = false;
		else if ((typeOfNotification == NotificationType.Unlock)           && GameGlobal.NotificationActive_Unlock           == false) result = false;

		if (result == false) return;

		Notification notification = new Notification(typeOfNotification, isGood, isLong, ScenarioData.GameTime, ScenarioData.DayOfBattle, text, hex);
		// Every accepted notification goes to the on-screen list, but only non-GameInfo ones play
		// a sound (when isGood is set) and are logged.
		_currentNotifications.Add(notification);
		if (typeOfNotification != NotificationType.GameInfo && isGood != null) GameGlobal.Sound.PlayNotification((bool)isGood);

		if (typeOfNotification != NotificationType.GameInfo)
		{
			_allNotifications.Add(notification);
			GameObject logRow      = Instantiate(_notificationItem, _logTransform.Find("ScrollView").GetComponent<ScrollRect>().content.transform);
			NotificationItem script = logRow.GetComponent<NotificationItem>();
			script.SetNotification(true, notification);

			// When the scrollbar is not at 1, the content is moved by one row height to offset the
			// row just added.
			if (_scrollbar.value < 1f) _logTransform.Find("ScrollView").GetComponent<ScrollRect>().content.anchoredPosition += new Vector2(0, _notificationItemHeight);
		}
	}

	public void BtnNotification_Click(Notification notification)
	{
		// Clears the UI selection so the clicked button does not stay selected.
		EventSystem.current.SetSelectedGameObject(null);
		if (notification.Hex.Equals(GameGlobal.NullHex) == false)
		{
			Vector3 position = Util.Position(notification.Hex);
			GameGlobal.CameraController.JumpToPosition(position.x, position.y);
		}
		// Removing it from the on-screen list hides it on the next Update; List.Remove does
		// nothing if it is no longer there.
		_currentNotifications.Remove(notification);
	}
}
