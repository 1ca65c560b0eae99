// Replacement for the match-3 framework's TrueTime: the trusted clock and the scheduler of
// ScheduledTasks. With no time server here, the clock is the machine's UTC time when the program
// started plus the frame loop's unscaled time, moved on by shift (a setting of the player); it counts
// as known (checked with a server) only while the internet is reachable. Tasks start and are updated
// once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public static class TrueTime {
        static DateTime start = DateTime.UtcNow;
        static readonly List<ScheduledTask> tasks = new List<ScheduledTask>();
        static readonly List<ScheduledTask> starting = new List<ScheduledTask>();

        public static TimeSpan shift;

        static TrueTime() {
            EngineLoop.onTweens += Update;
            EngineLoop.onReset += () => {
                start = DateTime.UtcNow;
                tasks.Clear();
                starting.Clear();
            };
        }

        public static DateTime Now { get { return start + shift + TimeSpan.FromSeconds(Time.realtimeSinceStartupAsDouble); } }

        public static TimeSpan Zone { get { return TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow); } }

        public static DateTime NowLocal { get { return Now + Zone; } }

        public static bool IsKnown { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

        public static void Schedule(ScheduledTask task) {
            if (tasks.Contains(task) || starting.Contains(task)) return;
            starting.Add(task);
        }

        public static void Unschedule(ScheduledTask task) {
            tasks.Remove(task);
            starting.Remove(task);
        }

        static void Update() {
            DateTime now = Now;
            foreach (ScheduledTask task in starting.ToArray()) {
                starting.Remove(task);
                tasks.Add(task);
                try {
                    task.Initialize(now);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            foreach (ScheduledTask task in tasks.ToArray())
                task.Update(now);
        }
    }
}
