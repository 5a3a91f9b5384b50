// Stand-in for the device's local notifications: keeps what is scheduled, in seconds from now,
// and prints each call. Nothing reaches a device.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationManager
{
    public static List<int> scheduled = new List<int>();

    public static void ScheduleNotificationForTimerEneded(int seconds)
    {
        scheduled.Add(seconds);
        Debug.Log("Notification scheduled in " + seconds + " s");
    }

    public static void CancelAllNotifications()
    {
        scheduled.Clear();
        Debug.Log("Notifications cancelled");
    }

    public static void ClearAllNotifications()
    {
        scheduled.Clear();
        Debug.Log("Notifications cleared");
    }
}
