using System.Collections.Generic;
using System.Linq;
using com.pellano.slingo.log;

/// <summary>Apptentive (in-app feedback and ratings): engages its events; its interactions are the Apptentive SDK's, not part of this build.</summary>
public static class Apptentive
{
	/// <summary>
	/// Sends no custom data. Engaging an event here only logs it.
	/// </summary>
	public static void Engage(string eventName)
	{
		Engage(eventName, null);
	}

	public static void FailedPurchaseDialog(string userId, string deviceModel, string productId, string localizedPrice)
	{
		Engage("failed_purchase", new Dictionary<string, string> {
			{ "userId", userId }, { "deviceModel", deviceModel }, { "productId", productId }, { "price", localizedPrice }
		});
	}

	private static void Engage(string eventName, Dictionary<string, string> customData)
	{
		// Custom data is appended as " key=value, key=value", and with none only the event name is
		// logged. For example: "Apptentive engage: failed_purchase userId=…, price=…".
		string data = customData == null ? string.Empty : " " + string.Join(", ", customData.Select(d => d.Key + "=" + d.Value));
		BWLogger.Log(BWLogChannels.CHANNEL_INFO, "Apptentive engage: " + eventName + data);
	}
}
