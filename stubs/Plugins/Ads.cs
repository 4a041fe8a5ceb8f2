// Stand-ins for the ad SDKs: Supersonic (rewarded videos) and GoogleMobileAds (AdMob interstitials).
// An ad is always available and a shown ad plays to its end: a rewarded video sends its opened, start, end,
// rewarded (with its placement) and closed events over the next frames, through the SupersonicEvents object as
// the native SDK does; an interstitial fires AdLoaded on LoadAd and AdOpened then AdClosed on Show.
using System;
using System.Collections;
using UnityEngine;

namespace Supersonic
{
	public static class Agent
	{
		public static void start() { }
		public static void onPause() { }
		public static void onResume() { }

		public static void initRewardedVideo(string appKey, string userId)
		{
			SupersonicEvents.InitSucceeded();
		}

		public static bool isRewardedVideoAvailable() { return true; }

		public static void showRewardedVideo(string placementName)
		{
			if (SupersonicEvents.instance != null) SupersonicEvents.instance.Play(placementName);
		}
	}
}

public class SupersonicError
{
	public SupersonicError(int code, string description) { this.code = code; this.description = description; }
	readonly int code;
	readonly string description;
	public int getCode() { return code; }
	public string getDescription() { return description; }
}

public class SupersonicPlacement
{
	readonly string placementName;
	public SupersonicPlacement(string placementName) { this.placementName = placementName; }
	public string getPlacementName() { return placementName; }
}

/// <summary>The object the native SDK sends its callbacks to; they come out as these static events.</summary>
public class SupersonicEvents : MonoBehaviour
{
	internal static SupersonicEvents instance;

	public static event Action onRewardedVideoInitSuccessEvent;
	public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onVideoAvailabilityChangedEvent;
	public static event Action onVideoStartEvent;
	public static event Action onVideoEndEvent;

	void Awake() { instance = this; }

	internal static void InitSucceeded()
	{
		if (onRewardedVideoInitSuccessEvent != null) onRewardedVideoInitSuccessEvent();
		if (onVideoAvailabilityChangedEvent != null) onVideoAvailabilityChangedEvent(true);
	}

	internal void Play(string placementName) { StartCoroutine(play(placementName)); }

	IEnumerator play(string placementName)
	{
		yield return null;
		if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent();
		if (onVideoStartEvent != null) onVideoStartEvent();
		yield return null;
		if (onVideoEndEvent != null) onVideoEndEvent();
		if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(new SupersonicPlacement(placementName));
		if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent();
	}
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class InterstitialAd
	{
		bool loaded;

		public InterstitialAd(string adUnitId) { }

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			if (AdOpened != null) AdOpened(this, EventArgs.Empty);
			if (AdClosed != null) AdClosed(this, EventArgs.Empty);
		}

		public void Destroy() { loaded = false; }
	}
}
