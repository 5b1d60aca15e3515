// Stand-in for the Android LocalNotification plugin: there is no notification tray here, so each notification asked for is printed as scheduled.
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact
    }

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor,
        bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        Engine.Output("[notification] " + id + " scheduled in " + delay + " s: " + title + ": " + message);
    }

    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message,
        Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Engine.Output("[notification] " + id + " scheduled in " + delay + " s, then every " + timeout + " s: " + title + ": " + message);
    }
}
