// Stand-in for the OneSignal push SDK: records and logs what it is given; the tags and ids callbacks answer from that record.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class OSNotificationPayload
{
	public Dictionary<string, object> additionalData = new Dictionary<string, object>();
}

public class OSNotification
{
	public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationOpenedResult
{
	public OSNotification notification = new OSNotification();
}

public class OneSignal
{
	public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

	public delegate void NotificationReceived(OSNotification notification);
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public delegate void TagsReceived(Dictionary<string, object> tags);
	public delegate void IdsAvailableCallback(string playerID, string pushToken);

	public class UnityBuilder
	{
		public string appID;
		public OSInFocusDisplayOption displayOption;
		public NotificationReceived notificationReceivedDelegate;
		public NotificationOpened notificationOpenedDelegate;

		public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
		{
			displayOption = display;
			return this;
		}

		public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
		{
			notificationReceivedDelegate = handler;
			return this;
		}

		public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
		{
			notificationOpenedDelegate = handler;
			return this;
		}

		public void EndInit()
		{
			builder = this;
			Debug.Log("OneSignal: initialized app " + appID + ", in-focus display " + displayOption);
		}
	}

	private static UnityBuilder builder;

	// The tags this device has sent; a fresh device has none.
	public static readonly Dictionary<string, object> tags = new Dictionary<string, object>();

	// This device's player id: the same for the same machine user.
	public static readonly string playerId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes("onesignal:" + Environment.UserName))).ToString();

	public static void SetLogLevel(LOG_LEVEL inLogLevel, LOG_LEVEL inVisualLevel)
	{
		Debug.Log("OneSignal: log level " + inLogLevel + ", visual level " + inVisualLevel);
	}

	public static UnityBuilder StartInit(string appID)
	{
		return new UnityBuilder { appID = appID };
	}

	public static void GetTags(TagsReceived inTagsReceivedDelegate)
	{
		inTagsReceivedDelegate(new Dictionary<string, object>(tags));
	}

	public static void SendTags(Dictionary<string, string> newTags)
	{
		foreach (KeyValuePair<string, string> tag in newTags)
		{
			tags[tag.Key] = tag.Value;
			Debug.Log("OneSignal: tag " + tag.Key + "=" + tag.Value);
		}
	}

	public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
	{
		inIdsAvailableDelegate(playerId, "push-token-" + playerId);
	}

	// A push arriving on the device (a test or the console plays the push service): the app's
	// received handler gets it, or the opened handler when the player taps it.
	public static void Push(Dictionary<string, object> additionalData, bool opened)
	{
		OSNotification notification = new OSNotification();
		notification.payload.additionalData = additionalData;
		Debug.Log("OneSignal: push " + (opened ? "opened" : "received") + " with " + additionalData.Count + " keys");
		if (opened)
		{
			builder.notificationOpenedDelegate(new OSNotificationOpenedResult { notification = notification });
		}
		else
		{
			builder.notificationReceivedDelegate(notification);
		}
	}
}
