// Stand-in for Unibill (in-app billing): the items are the product definitions Initialise is given, and every
// purchase answers unpaid: initiatePurchase ends in onPurchaseCancelled. Only a test's own code may make it answer
// paid, by setting Unibiller.TestAnswerPaid; no setting, variable or file turns that on.
using System;
using System.Collections.Generic;
using System.Linq;
using Unibill;
using Unibill.Impl;

namespace Unibill
{
	public class ProductDefinition
	{
		public ProductDefinition(string platformSpecificId, PurchaseType type)
		{
			PlatformSpecificId = platformSpecificId;
			Type = type;
		}
		public string PlatformSpecificId { get; private set; }
		public PurchaseType Type { get; private set; }
	}
}

namespace Unibill.Impl
{
	public enum BillingPlatform { GooglePlay, AppleAppStore, UnityEditor }
}

public enum PurchaseType { Consumable, NonConsumable, Subscription }
public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
	internal PurchasableItem(ProductDefinition definition)
	{
		Id = definition.PlatformSpecificId;
		name = definition.PlatformSpecificId;
		PurchaseType = definition.Type;
	}
	public string Id { get; private set; }
	public string name { get; private set; }
	public PurchaseType PurchaseType { get; private set; }
	/// <summary>No store to ask for a price: null, so the game shows its own.</summary>
	public string localizedPriceString { get { return null; } }
}

public class PurchaseEvent
{
	internal PurchaseEvent(PurchasableItem item, string receipt, string transactionId)
	{
		PurchasedItem = item;
		Receipt = receipt;
		TransactionId = transactionId;
	}
	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }
	public string TransactionId { get; private set; }
}

public static class Unibiller
{
	/// <summary>Set only by a test's own code: purchases then complete (paid) instead of being cancelled.</summary>
	public static bool TestAnswerPaid;

	static PurchasableItem[] items = new PurchasableItem[0];
	static int nextOrder = 1;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	public static bool Initialised { get; private set; }
	public static PurchasableItem[] AllPurchasableItems { get { return items; } }
	public static PurchasableItem[] AllConsumablePurchasableItems { get { return items.Where(i => i.PurchaseType == PurchaseType.Consumable).ToArray(); } }
	public static BillingPlatform BillingPlatform
	{
		get
		{
			switch (UnityEngine.Application.platform)
			{
				case UnityEngine.RuntimePlatform.Android: return BillingPlatform.GooglePlay;
				case UnityEngine.RuntimePlatform.IPhonePlayer: return BillingPlatform.AppleAppStore;
				default: return BillingPlatform.UnityEditor;
			}
		}
	}

	public static void Initialise(List<ProductDefinition> products)
	{
		items = products.Select(p => new PurchasableItem(p)).ToArray();
		Initialised = true;
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id) { return items.FirstOrDefault(i => i.Id == id); }

	public static void initiatePurchase(PurchasableItem item)
	{
		if (!TestAnswerPaid)
		{
			if (onPurchaseCancelled != null) onPurchaseCancelled(item);
			else if (onPurchaseFailed != null) onPurchaseFailed(item);
			return;
		}
		// A Google Play receipt: {"json": "<purchase data>", "signature": "..."}.
		string orderId = "GPA.0000-0000-0000-" + (nextOrder++).ToString("00000");
		var purchase = new Dictionary<string, object> {
			{ "orderId", orderId }, { "packageName", UnityEngine.Application.bundleIdentifier }, { "productId", item.Id },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", "token-" + orderId } };
		string receipt = Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> {
			{ "json", Facebook.MiniJSON.Json.Serialize(purchase) }, { "signature", "stand-in-signature" } });
		if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, receipt, orderId));
	}
}
