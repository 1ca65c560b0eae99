// Stand-in for the match-3 framework's Notifications, the front-end of the phone's local
// notifications: there is no phone here, so a notification that is scheduled or cancelled is written
// to the log.
using System;
using UnityEngine;

namespace Yurowm.GameCore {
    public static class Notifications {
        public static void ScheduleNotification(string key, DateTime when, string title, string message) {
            Debug.Log("Notification " + key + " at " + when.ToString("yyyy-MM-dd HH:mm") + ": " + title + " - " + message);
        }

        public static void CancelNotification(string key) {
            Debug.Log("Notification " + key + " cancelled");
        }
    }
}
