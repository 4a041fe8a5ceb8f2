/*
 * Shows a promotion banner with an hours:minutes:seconds countdown. BeginPromotion activates the
 * object. Only when the banner is disabled does it also fire the open trigger and start Countdown.
 * Countdown refreshes the label each second from the promotion's remaining time until that reaches
 * 0, then calls EndPromotion to stop and close.
 */
using System.Collections;
using UnityEngine;

using com.pellano.slingo;
using TelmeVan.Core;

public class HeartsHappyHourBanner : MonoBehaviour
{
	public Animator BannerAnimator;
	public UILabel CountdownText;

	private bool IsEnabled;
	private long PromotionEndTimeSeconds;
	
	private Coroutine CountdownCoroutine;

	#region Unity Messages

	public void OnDestroy()
	{
	}

	#endregion

	#region Public Methods

	public void BeginPromotion(long promotionEndTimeMS)
	{
		PromotionEndTimeSeconds = promotionEndTimeMS / 1000;
		gameObject.SetActive(true);

		if (!IsEnabled)
		{
			IsEnabled = true;
			BannerAnimator.SetTrigger(AnimTriggers.OPEN);
			CountdownCoroutine = StartCoroutine(Countdown());
		}
	}

	public void EndPromotion()
	{
		IsEnabled = false;
		if (CountdownCoroutine != null)
		{
			StopCoroutine(CountdownCoroutine);
			CountdownCoroutine = null;
		}
		BannerAnimator.SetTrigger(AnimTriggers.CLOSE);
	}

	#endregion

	internal void Hide()
	{
		IsEnabled = false;
		CountdownCoroutine = null;
		// Deactivating the GameObject stops its coroutines in Unity, so the handle is simply
		// cleared.
		this.gameObject.SetActive(false);
	}

	#region Countdown

	public IEnumerator Countdown()
	{
		long secondsRemaining;
		do
		{
			secondsRemaining = PromotionModule.GetSecondsToEndTime(PromotionType.HEARTS_HAPPY_HOUR);
			if (secondsRemaining >= 0)
			{
				UpdateText(secondsRemaining);
			}
			yield return new WaitForSeconds(1);
		}
		while (secondsRemaining > 0);

		EndPromotion();
	}
	
	private void UpdateText(long secondsRemaining)
	{
		// Hours do not wrap at 24: 90061 s shows as "25:01:01".
		long hours = secondsRemaining  / 3600;
		long minutes = (secondsRemaining / 60) % 60;
		long seconds = (secondsRemaining) % 60;
		CountdownText.text = hours + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
	}
	#endregion

	internal class AnimTriggers
	{
		public static readonly string OPEN = "Open";
		public static readonly string CLOSE = "Close";
	}
}
