// Stand-in for the Swrve SDK (analytics, in-app messages, A/B resources): it records what it is sent in
// SwrveComponent.Sent (and logs each, "[Swrve] ..."), shows no messages, and every resource attribute answers the caller's default.
using System.Collections.Generic;
using Facebook.MiniJSON;
using Swrve.ResourceManager;
using Swrve.Unity;
using UnityEngine;

namespace Swrve
{
	public interface ISwrvePushNotificationListener
	{
		void OnNotificationReceived(Dictionary<string, object> notificationJson);
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}

namespace Swrve.Messaging
{
	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public class SwrveMessage
	{
		public float BackgroundAlpha = 1f;
	}

	public class SwrveMessageFormat
	{
		public SwrveMessage Message = new SwrveMessage();
		public void Dismiss() { }
	}
}

namespace Swrve.ResourceManager
{
	public class SwrveResourceManager
	{
		/// <summary>No campaigns here: the caller's default.</summary>
		public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue) { return defaultValue; }
	}
}

namespace Swrve.Unity
{
	public class SwrveSDK
	{
		public SwrveResourceManager ResourceManager = new SwrveResourceManager();
		public Swrve.Messaging.ISwrveMessageListener GlobalMessageListener;
		public Swrve.Messaging.ISwrveCustomButtonListener GlobalCustomButtonListener;
		public Swrve.ISwrvePushNotificationListener PushNotificationListener;
		public string UserId { get; private set; }

		public void Init(MonoBehaviour container, int appId, string apiKey, SwrveConfig config)
		{
			UserId = string.IsNullOrEmpty(config.UserId) ? System.Guid.NewGuid().ToString() : config.UserId;
			SwrveComponent.Record("Init " + appId + " " + UserId);
		}

		public void NamedEvent(string name, Dictionary<string, string> payload = null)
		{
			SwrveComponent.Record("NamedEvent " + name + (payload != null ? " " + Json.Serialize(payload) : ""));
		}

		public bool IsMessageDispaying() { return false; }
	}

	public class SwrveConfig
	{
		public string UserId;
	}
}

public class SwrveComponent : MonoBehaviour
{
	/// <summary>What the game sent to Swrve, one line each ("Init appId userId", "NamedEvent name {payload}"), for tests.</summary>
	public static readonly List<string> Sent = new List<string>();

	/// <summary>Records a line in Sent and logs it ("[Swrve] ..."), so a run's output shows what was sent.</summary>
	internal static void Record(string line)
	{
		Sent.Add(line);
		Debug.Log("[Swrve] " + line);
	}

	public static SwrveComponent Instance { get; private set; }
	public SwrveSDK SDK = new SwrveSDK();
	public SwrveConfig Config = new SwrveConfig();

	void Awake() { Instance = this; }

	public void Init(int appId, string apiKey) { SDK.Init(this, appId, apiKey, Config); }
}
