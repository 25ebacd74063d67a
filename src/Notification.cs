/*
 * Holds one game notification (type, optional good/bad flag, date, battle day, text and map hex)
 * plus how long it stays shown before hiding.
 */
using HexMap;
using System;

public class Notification
{
    public NotificationType TypeOfNotification;
    public bool? IsGood;
    public float TimeToHide;
    public DateTime Date;
    public int DayOfBattle;
    public string Text;
    public HexCoordinates Hex;

    public Notification(NotificationType typeOfNotification, bool? isGood, bool isLong, DateTime date, int dayOfBattle, string text, HexCoordinates hex)
    {
        TypeOfNotification = typeOfNotification;
        IsGood = isGood;
        // isLong picks 10 rather than 3 for TimeToHide.
        if (isLong)
            TimeToHide = 10.0f;
        else
            TimeToHide = 3.0f;
        Date = date;
        DayOfBattle = dayOfBattle;
        Text = text;
        Hex = hex;
    }
}
