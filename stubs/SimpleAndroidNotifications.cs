// Stands in for the Simple Android Notifications plug-in: keeps the pending notifications and prints them.
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        static readonly List<string> pending = new List<string>();

        /// <summary>
        /// Only records and prints it; the plug-in schedules a real Android notification.
        /// </summary>
        public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            pending.Add($"'{title}' '{message}' due {DateTime.Now + delay:yyyy-MM-dd HH:mm} (in {delay})");
            Console.WriteLine($"[notification] {pending.Count} pending: " + string.Join(", ", pending));
        }

        public static void CancelAll()
        {
            pending.Clear();
            Console.WriteLine("[notification] 0 pending");
        }
    }
}

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Power
    }
}
