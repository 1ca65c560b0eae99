/*
 * Base for time-driven jobs that each hold one pending call. Initialize asks the subclass for its
 * first call through OnStart. Each Update runs that call once it is due, logging any exception,
 * and unschedules the task from TrueTime when no call is set. Serialization hooks do nothing by
 * default.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using UnityEngine;

public abstract class ScheduledTask {

    public string uniqueID;

    protected NextCall nextCall;

    public abstract NextCall OnStart(DateTime time);

    public void Initialize(DateTime dateTime) {
        nextCall = OnStart(dateTime);
    }

    public void Update(DateTime currentTime) {
        if (nextCall == null) {
            TrueTime.Unschedule(this);
        } else if (nextCall.time <= currentTime)
            try {
                nextCall.action.Invoke();
            } catch (Exception e) {
                Debug.LogException(e);
            }
    }

    public virtual void Serialize (XElement xml) {}

    public virtual void Deserialize (XElement xml) {}

    public virtual Dictionary<string, object> Serialize () {
        return new Dictionary<string, object>();
    }

    public virtual void Deserialize (Dictionary<string, object> json) {}

    public void SetNextCall(Action action, DateTime time) {
        nextCall = new NextCall(action, time);
    }

    public void SetNextCall(Action action, TimeSpan span) {
        nextCall = new NextCall(action, span);
    }

    public void SetNextCall(Action action, float spanSeconds) {
        nextCall = new NextCall(action, spanSeconds);
    }

    public class NextCall
    {
        public DateTime time;
        public Action action;

        public NextCall(Action action, DateTime time)
        {
            this.action = action;
            this.time = time;
        }

        public NextCall(Action action)
            : this(action, new DateTime())
        {
            // Runs the action at once; its default time is already due, so Update would run it
            // again.
            action.Invoke();
        }

        public NextCall(Action action, TimeSpan span)
            : this(action, TrueTime.Now + span)
        {

        }

        /// <summary>
        /// Seconds become whole milliseconds from now: 2.5 gives 2500 ms.
        /// </summary>
        public NextCall(Action action, float spanSeconds)
            : this(action, new TimeSpan(0, 0, 0, 0, Mathf.RoundToInt(spanSeconds * 1000)))
        {

        }
    }
}
