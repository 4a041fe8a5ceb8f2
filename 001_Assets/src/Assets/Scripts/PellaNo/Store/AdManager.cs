/*
 * Manages one Google Mobile Ads interstitial through a static singleton that subscribes to SHOW_AD
 * and, when a tweak is set, registers a test device through the Java AdSettings class. The
 * interstitial is created and loaded on demand. Its SDK callbacks are queued on MainThreadQueue,
 * so the flags change on the main thread. A finished load sets TimeToShowAd, which lets the next
 * SHOW_AD event show the ad. Showing sets AdsAreShowing until the close callback clears it,
 * destroys the old ad and preloads a new one. A failed load destroys the ad, so a later request
 * builds a fresh one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.utils;
using com.pellano.slingo.analytics;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using TelmeVan.Development.MCM;
using com.pellano.slingo;
using com.adjust.sdk;

namespace com.pellano.slingo
{
	public class AdManager
	{
		/// <summary>
		/// Built by the static initializer, so the constructor's listener registration runs when
		/// the class is first used.
		/// </summary>
		private static AdManager _instance = new AdManager();
		private InterstitialAd interstitial;
        private float daysBeforeShowingAds = 0;


		public AdManager()
		{
			EventDispatcher.AddListener(SlingoEventType.SHOW_AD, OnShowAdEvent);
			TimeToShowAd = false;
            AdsAreShowing = false;

			if (Tweaks.HasTweak("facebookTestHash"))
			{
				using (AndroidJavaClass adsettings = new AndroidJavaClass("com.facebook.ads.AdSettings"))
				{
					string facebookTestHash = Tweaks.Get("facebookTestHash", string.Empty);
					adsettings.CallStatic("addTestDevice", facebookTestHash);

				}
			}
		}

		public static AdManager instance
		{
			get { return _instance; }
		}

        /// <summary>
        /// True from the call to Show until the close callback runs; while it is true,
        /// ShowPreloadedAd and ShowInterstitialBasedOnConditions return at once.
        /// </summary>
        public bool AdsAreShowing { get; protected set; }

		/// <summary>
		/// Set by the load callback and cleared when an ad is shown; SHOW_AD events are ignored
		/// while it is false.
		/// </summary>
		public bool TimeToShowAd { get; set; }

		#region AdMob

		private void CreateAndPreloadInterstitial()
		{
			CreateInterstitial();
			// The request carries no targeting; the load result arrives only through the listeners
			// that CreateInterstitial attached.
			AdRequest.Builder builder = new AdRequest.Builder ();
			AdRequest request = builder.Build ();
			interstitial.LoadAd (request);
		}

		private void CreateInterstitial()
		{
			// When the adMobAdId tweak is present, it overrides the AdMob id from the config.
			string adId = Tweaks.Get("adMobAdId", ConfigManager.Instance.Config.AdMobId);
			interstitial = new InterstitialAd(adId);
			AddInterstitialListeners();
		}

		public void DestroyInterstitial()
		{
			// The listeners are removed before Destroy so the old ad's callbacks stop reaching
			// this manager; the null reference lets CreateAndPreloadAdIfNonExistent build a new
			// ad.
			if(interstitial != null)
			{
				RemoveInterstitialListeners();
				interstitial.Destroy();
				interstitial = null;
			}
		}

		private void AddInterstitialListeners()
		{
			interstitial.AdLoaded += AdMobLoadedEvent;
			interstitial.AdOpened += AdMobOpenedEvent;
			interstitial.AdClosed += AdMobClosedEvent;
			interstitial.AdFailedToLoad += AdMobFailedToLoadEvent;
			interstitial.AdLeftApplication += AdMobLeftApplicationEvent;
		}

		private void RemoveInterstitialListeners()
		{
			interstitial.AdLoaded -= AdMobLoadedEvent;
			interstitial.AdOpened -= AdMobOpenedEvent;
			interstitial.AdClosed -= AdMobClosedEvent;
			interstitial.AdFailedToLoad -= AdMobFailedToLoadEvent;
			interstitial.AdLeftApplication -= AdMobLeftApplicationEvent;
		}

		public void CreateAndPreloadAdIfNonExistent()
		{
			// When the mapAdsEnabled tweak is false, nothing is created and interstitial stays
			// null, so ShowInterstitialBasedOnConditions skips showing.
			if(TelmeVan.Development.MCM.Tweaks.GetBool("mapAdsEnabled", true))
			{
				if (interstitial == null)
				{
					CreateAndPreloadInterstitial();
				}
			}
		}

		public bool AdIsLoading()
		{
			// Stays true after loading as well, so "still loading" is this together with
			// !IsAdLoaded().
			return interstitial != null;
		}

		public bool IsAdLoaded()
		{
			return interstitial != null && interstitial.IsLoaded();
		}

		private void OnShowAdEvent(IEvent evt)
		{
			if (TimeToShowAd)
			{
				ShowPreloadedAd();
			}
		}
		
		public void ShowPreloadedAd()
		{
			if(AdsAreShowing)
			{
				return;
			}
			
			if(interstitial != null)
			{			
				if (interstitial.IsLoaded()) 
				{
					// Both flags change before Show, so a SHOW_AD event arriving during the ad
					// cannot show it again.
					AdsAreShowing = true;
					TimeToShowAd = false;
					interstitial.Show ();
					NetworkWrapper.Instance.RecordAdView();
				}
			}
		}


		/// <summary>
		/// Recreates the interstitial and shows it as soon as it has loaded,
		/// unless an ad is already showing or ads are disabled for the map.
		/// </summary>
		public IEnumerator ShowInterstitialBasedOnConditions()
		{
			if(AdsAreShowing)
			{
				yield break;
			}

			// Destroying first forces a fresh load even if an ad is already loaded.
			DestroyInterstitial();
			CreateAndPreloadAdIfNonExistent();

			if(interstitial != null)
			{
				// Polls once per frame. If loading fails, the failure callback destroys the ad,
				// AdIsLoading turns false and the loop ends; ShowPreloadedAd then finds no ad and
				// does nothing.
				while (AdIsLoading() && !IsAdLoaded())
				{
					yield return null;
				}

				ShowPreloadedAd();
			}
			yield break;
		}

		// Callbacks

		private void AdMobLoadedEvent(object sender, System.EventArgs e)
		{
			// SDK callbacks can arrive off the Unity main thread, so the flag change is queued
			// onto it.
			MainThreadQueue.Instance.QueueAction(() => {
				TimeToShowAd = true;
			});
		}

		private void AdMobOpenedEvent(object sender, System.EventArgs e)
		{
			MainThreadQueue.Instance.QueueAction(() => {
				DrareVanManager.Instance.CustomEvent("player", "ads", "interstitial", "request");
			});
		}

		private void AdMobFailedToLoadEvent(object sender, System.EventArgs e)
		{
			AdFailedToLoadEventArgs args = (AdFailedToLoadEventArgs)e;
			MainThreadQueue.Instance.QueueAction(() => {
				DrareVanManager.Instance.CustomEvent("player", "ads", "interstitial", "error");
				DestroyInterstitial();
			});
		}

		private void AdMobClosedEvent(object sender, System.EventArgs e)
		{
			MainThreadQueue.Instance.QueueAction(() => {
                // Clears the showing flag, then swaps the closed ad for a newly loading one (only
                // if map ads are enabled) before tracking the event with Adjust.
                AdsAreShowing = false;
				DestroyInterstitial();
				CreateAndPreloadAdIfNonExistent();

                AdjustEvent adEvent = new AdjustEvent("<adjust-event-token>");
                Adjust.trackEvent(adEvent);
			});
		}

		private void AdMobLeftApplicationEvent(object sender, System.EventArgs e)
		{
			MainThreadQueue.Instance.QueueAction(() => {
			});
		}
	
		#endregion
	}
}
