/*
 * Turns promotion start and finish events into happy-hour popups, but only while a scene whose
 * name contains "Map" is loaded. In any other scene the event is stored on PromotionModule.
 * CheckForDelayedHappyHourDialogs later replays it without the one-second delay used for live
 * events. A stored finish event takes priority and clears both stored events, so a promotion that
 * has already ended never shows its start popup. Dispose removes the two listeners the constructor
 * adds.
 */
using System;
using System.Collections;

using com.pellano.slingo.events;
using UnityEngine;
using TelmeVan.Core;

public class HeartsHappyHourModule : IDisposable
{
	public HeartsHappyHourModule()
	{
		EventDispatcher.AddListener(SlingoEventType.PROMOTION_START, OnPromotionStart);
		EventDispatcher.AddListener(SlingoEventType.PROMOTION_FINISH, OnPromotionFinish);
	}

	public void Dispose()
	{
		EventDispatcher.RemoveListener(SlingoEventType.PROMOTION_START, OnPromotionStart);
		EventDispatcher.RemoveListener(SlingoEventType.PROMOTION_FINISH, OnPromotionFinish);
	}

	/// <summary>
	/// If delayed events exist, run them now!
	/// </summary>
	public void CheckForDelayedHappyHourDialogs()
	{
		if (PromotionModule.StoredPromoFinishEvent != null)
		{
			OnPromotionFinish(PromotionModule.StoredPromoFinishEvent, false);
		}
		else if (PromotionModule.StoredPromoStartEvent != null)
		{
			OnPromotionStart(PromotionModule.StoredPromoStartEvent, false);
		}
	}
	
	#region Private Methods

	private void OnPromotionStart(IEvent evt)
	{
		var promoStartEvent = (PromotionStartEvent)evt;
		OnPromotionStart(promoStartEvent, true);
	}

	private void OnPromotionStart(PromotionStartEvent promoStartEvent, bool delay)
	{
		if (Application.loadedLevelName.Contains("Map"))
		{
			Coroutiner.StartCoroutine(ShowPromotionStartDialog(promoStartEvent, delay));
			PromotionModule.StoredPromoStartEvent = null;
		}
		else
		{
			PromotionModule.StoredPromoStartEvent = promoStartEvent;
		}
	}
	
	private IEnumerator ShowPromotionStartDialog(PromotionStartEvent promoStartEvent, bool delay)
	{
		if (delay)
		{
			yield return new WaitForSeconds(1);
		}
			
		GameObject popup = PopupManager.Instance.RequestPushDialog(DialogType.HEARTS_HAPPY_HOUR);
		HeartsHappyHourPopup hhhComponent = popup.GetComponent<HeartsHappyHourPopup>();
		hhhComponent.SetFormat(HeartsHappyHourPopup.Format.PROMO_START);
		
		// Converts the end time from ms to seconds and subtracts the predicted current time. For
		// example, an end of 7,200,000 ms at a current time of 5,400 s gives (7200 − 5400) / 60 =
		// 30 minutes. Integer division drops partial minutes.
		long minutesRemaining = (promoStartEvent.PromotionEndTimeMS / 1000 - TimeUtils.PredictedRealTimeSecs()) / 60;
		hhhComponent.SetMinutesRemaining((int)minutesRemaining);
	}

	private void OnPromotionFinish(IEvent evt)
	{
		var promoFinishEvent = (PromotionFinishEvent)evt;
		OnPromotionFinish(promoFinishEvent, true);
	}
	
	private void OnPromotionFinish(PromotionFinishEvent promoFinishEvent, bool delay)
	{
		if (Application.loadedLevelName.Contains("Map"))
		{
			Coroutiner.StartCoroutine(ShowPromotionFinishDialog(promoFinishEvent, delay));
			PromotionModule.StoredPromoFinishEvent = null;
			PromotionModule.StoredPromoStartEvent = null;
		}
		else
		{
			// Only the finish event is stored here. Any stored start event stays until the finish
			// popup is shown.
			PromotionModule.StoredPromoFinishEvent = promoFinishEvent;
		}	
	}
	
	private IEnumerator ShowPromotionFinishDialog(PromotionFinishEvent promoFinishEvent, bool delay)
	{
		if (delay)
		{
			yield return new WaitForSeconds(1);
		}
			
		GameObject popup = PopupManager.Instance.RequestPushDialog(DialogType.HEARTS_HAPPY_HOUR);
		HeartsHappyHourPopup hhhComponent = popup.GetComponent<HeartsHappyHourPopup>();
		hhhComponent.SetFormat(HeartsHappyHourPopup.Format.PROMO_END);
	}
	#endregion
}
