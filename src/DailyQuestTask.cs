/*
 * Scheduled task that resets the daily quests once a day at the project's start hour, in local
 * time. OnStart adjusts the stored next reset time when the time zone has changed, and computes it
 * when it is missing. Update resets the quests when they are due, picks the next time and
 * reschedules itself. Each change also reschedules a local notification. The next time and the
 * zone are kept as ticks by both serializer pairs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class DailyQuestTask : ScheduledTask
{
	const ItemID spinID = ItemID.spin;

	private CurrentUser user;
	private DateTime? nextQuestStartTime;

	private TimeSpan? zone = null;

	private readonly TimeSpan notificationSpan = TimeSpan.FromHours(1);

	public DailyQuestTask(CurrentUser user)
	{
		uniqueID = "DailyQuestTask";
		this.user = user;
	}

	public override NextCall OnStart(DateTime time)
	{
		if (!zone.HasValue)
		{
			zone = TrueTime.Zone;
			nextQuestStartTime = null;
		}
		else if (nextQuestStartTime.HasValue && zone.Value != TrueTime.Zone)
		{
			// The stored time is local, so removing the old offset and adding the new one keeps
			// the same instant. For example, 09:00 at +9h becomes 00:00 and then 01:00 at +1h.
			nextQuestStartTime -= zone;
			zone = TrueTime.Zone;
			nextQuestStartTime += zone;
			user.Save();
			UpdateNotification();
		}

		if (!nextQuestStartTime.HasValue)
		{
			nextQuestStartTime = GetNextStartTime(TrueTime.NowLocal);
			user.Save();
			UpdateNotification();
		}

		return new NextCall(Update);
	}

	private void Update()
	{
		if (nextQuestStartTime.Value <= TrueTime.NowLocal)
		{
			DailyQuestManager.main.ResetQuest();
			zone = TrueTime.Zone;
			var t = GetNextStartTime(TrueTime.NowLocal);
			// Guards against landing on the same reset again. If the reset is due at 06:00 and
			// runs exactly then, GetNextStartTime returns 06:00 today, the gap is 0 days, and one
			// day is added.
			if ((t - nextQuestStartTime.Value).TotalDays < 0.5)
				t = t.AddDays(1);
			nextQuestStartTime = t;
			user.Save();
			ItemCounter.RefreshAll();
		}

		SetNextCall(Update, nextQuestStartTime.Value - zone.Value);
		UpdateNotification();
	}

	private DateTime GetNextStartTime(DateTime time)
	{
		// With a start hour of 6 and a time of 07:30, today's 06:00 is earlier than the time, so
		// the result is tomorrow at 06:00. A time of exactly 06:00 returns 06:00 itself.
		var t = new DateTime(time.Year, time.Month, time.Day, Project.main.dailyQuestStartHour, 0, 0);
		while (t < time)
			t = t.AddDays(1);
		return t;
	}

	public string GetTimer()
	{
		if (!TrueTime.IsKnown || !nextQuestStartTime.HasValue)
			return "...";

		var delta = nextQuestStartTime.Value - TrueTime.NowLocal;
		// Whole hours are floored from the total, so a wait of more than a day shows as, for
		// example, 25:03:10.
		return string.Format("{0:00}:{1:00}:{2:00}", Mathf.FloorToInt((float)delta.TotalHours), delta.Minutes, delta.Seconds);
	}

	private void UpdateNotification()
	{
		var key = "DailyBonus";

		if (nextQuestStartTime.HasValue)
			Notifications.ScheduleNotification(key,
				nextQuestStartTime.Value + notificationSpan,
				MonoBehaviourAssistant<LocalizationAssistant>.main["notifications/daily-title"],
				MonoBehaviourAssistant<LocalizationAssistant>.main["notifications/daily-message"]
			);
		else
			Notifications.CancelNotification(key);
	}

	public override void Serialize(XElement xml)
	{
		if (nextQuestStartTime.HasValue)
			xml.Add(new XAttribute("time", nextQuestStartTime.Value.Ticks));
		if (zone.HasValue)
			xml.Add(new XAttribute("zone", zone.Value.Ticks));
	}

	public override Dictionary<string, object> Serialize()
	{
		var result = base.Serialize();

		if (nextQuestStartTime.HasValue)
			result.Set("time", nextQuestStartTime.Value.Ticks);
		else
			result.Set("time", null);

		if (zone.HasValue)
			result.Set("zone", zone.Value.Ticks);
		else
			result.Set("zone", null);

		return result;
	}

	public override void Deserialize(XElement xml)
	{
		var attr = xml.Attribute("time");
		if (attr != null)
			nextQuestStartTime = new DateTime(long.Parse(attr.Value));
		else
			nextQuestStartTime = null;

		attr = xml.Attribute("zone");
		if (attr != null)
			zone = new TimeSpan(long.Parse(attr.Value));
		else
			zone = null;
	}

	public override void Deserialize(Dictionary<string, object> json)
	{
		var value = json.Get("time");
		if (value != null)
			nextQuestStartTime = new DateTime((long)value);
		else
			nextQuestStartTime = null;

		value = json.Get("zone");
		if (value != null)
			zone = new TimeSpan((long)value);
		else
			zone = null;
	}
}
