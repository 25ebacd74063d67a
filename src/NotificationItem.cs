/*
 * Shows one notification as a row: an icon picked by type, the text with an optional time prefix,
 * and a button that passes the notification to the notification panel when clicked. The item
 * remembers the last notification it showed and skips all work when it is given the same object
 * again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour
{
    private Notification _notification;

    public void SetNotification(bool isLog, Notification notification)
    {
        // Both sides are cast to object, so this is a plain reference comparison whatever
        // operators Notification defines. A repeat call with the same notification but a different
        // isLog therefore leaves the old text in place.
        if ((object)_notification == (object)notification) return; //no need to update, it hasn't changed

        // Each type turns on at most one icon. SupplySource and FuelArrived share an icon, as do
        // BridgeBuilt and BridgeRemoved, and any type not listed shows no icon.
        transform.Find("Image_ObjectiveAX").gameObject.SetActive(notification.TypeOfNotification == NotificationType.ObjectiveAX);
        transform.Find("Image_ObjectiveAL").gameObject.SetActive(notification.TypeOfNotification == NotificationType.ObjectiveAL);
        transform.Find("Image_Airfield").gameObject.SetActive(notification.TypeOfNotification == NotificationType.Airfield);
        transform.Find("Image_SupplySource").gameObject.SetActive(notification.TypeOfNotification == NotificationType.SupplySource || notification.TypeOfNotification == NotificationType.FuelArrived);
        transform.Find("Image_Reinforcements").gameObject.SetActive(notification.TypeOfNotification == NotificationType.Reinforcements);
        transform.Find("Image_Exclamation").gameObject.SetActive(notification.TypeOfNotification == NotificationType.GameInfo);
        transform.Find("Image_Lock").gameObject.SetActive(notification.TypeOfNotification == NotificationType.Unlock);
        transform.Find("Image_Minefield").gameObject.SetActive(notification.TypeOfNotification == NotificationType.MinefieldCleared);
		transform.Find("Image_Bridge").gameObject.SetActive(notification.TypeOfNotification == NotificationType.BridgeBuilt || notification.TypeOfNotification == NotificationType.BridgeRemoved);
		transform.Find("Image_UnitRouted").gameObject.SetActive(notification.TypeOfNotification == NotificationType.UnitRouted);
        transform.Find("Image_UnitSurrendered").gameObject.SetActive(notification.TypeOfNotification == NotificationType.UnitSurrendered);
        transform.Find("Image_UnitDestroyed").gameObject.SetActive(notification.TypeOfNotification == NotificationType.UnitDestroyed);
        transform.Find("Image_UnitNoAmmo").gameObject.SetActive(notification.TypeOfNotification == NotificationType.UnitNoAmmo);
        transform.Find("Image_UnitNoFuel").gameObject.SetActive(notification.TypeOfNotification == NotificationType.UnitNoFuel);
        transform.Find("Image_AirUnitDamaged").gameObject.SetActive(notification.TypeOfNotification == NotificationType.AirUnitDamaged);
        transform.Find("Image_AirUnitDestroyed").gameObject.SetActive(notification.TypeOfNotification == NotificationType.AirUnitDestroyed);

        string text = "";
        
        // Log rows are prefixed with Date in 24-hour HH:mm form and the day number, for example
        // "14:05 3> " followed by the text.
        if (isLog) text = text + notification.Date.ToString("HH:mm") + " " + notification.DayOfBattle + "> ";

        text += notification.Text;

        transform.Find("Button").Find("Text").GetComponent<TextMeshProUGUI>().text = text;
        // Listeners are cleared first so that a reused item does not also fire the handler of an
        // earlier notification.
        transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            GameGlobal.GameManager._panelNotification.BtnNotification_Click(notification);
        });

        // Stored last, so the early-return check matches only once the row has been fully built.
        _notification = notification;
    }
}
