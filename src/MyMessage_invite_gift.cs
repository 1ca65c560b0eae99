/*
 * Two data holders: MyMessage keeps one received message's name, sender id, text, data string and
 * expiry time, and SendGiftInfo keeps a UTC deadline for sending gifts.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyMessage
{
	public string name;
	public string fromId;
	public string message;
	public string data;
	public DateTime expiredTime;

	public MyMessage()
	{
		
	}

	public MyMessage(string name, string fromId, string message, string data, DateTime expiredTime)
	{
		this.name = name;
		this.fromId = fromId;
		this.message = message;
		this.data = data;
		this.expiredTime = expiredTime;
	}
}

public class SendGiftInfo
{
	public DateTime limitTime;

	public SendGiftInfo()
	{
		limitTime = DateTime.UtcNow.AddMinutes(MonoBehaviourAssistant<MyGameAssistant>.main.send_gift_limit_minute);
	}

	public SendGiftInfo(DateTime lt)
	{
		limitTime = lt;
	}

	/// <summary>
	/// Restarts the window from now: with send_gift_limit_minute at 60 and the time 10:00 UTC,
	/// limitTime becomes 11:00 UTC, the same as the parameterless constructor.
	/// </summary>
	public void SetLimitTime()
	{
		limitTime = DateTime.UtcNow.AddMinutes(MonoBehaviourAssistant<MyGameAssistant>.main.send_gift_limit_minute);
	}
}
