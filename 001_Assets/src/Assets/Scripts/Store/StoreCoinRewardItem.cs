/*
 * Shows a coin reward offer whose button is visible only while ads are available, and raises
 * RewardClickedEvent when it is clicked.
 */
using System;
using UnityEngine;

public class StoreCoinRewardItem : MonoBehaviour 
{
	public UIButton RewardButton;
	public UILabel ButtonLabel;
	public UILabel ActionItemLabel;
	public UIWidget ItemContainer;

	public delegate void RewardDelegate();

	public event RewardDelegate RewardClickedEvent;
	
	public void Initialize(bool adsAvailable, int reward)
	{		
		if (adsAvailable)
		{
			RewardButton.gameObject.SetActive(true);
			// The localized template takes the reward at {0}. The expired branch leaves
			// ActionItemLabel untouched.
			ButtonLabel.text = String.Format(Localization.Get("store_coin_reward_item"), reward);
			ActionItemLabel.text = Localization.Get("store_coin_reward_button_label");
		} else {
			RewardButton.gameObject.SetActive(false);
			ButtonLabel.text = Localization.Get("store_coin_reward_item_expired");
		}
	}
	
	public void OnBuyClick()
	{
		if (RewardClickedEvent != null) RewardClickedEvent();
	}
}
