/*
 * Drives one friend's gift button on the map. Start hooks the button click and the
 * friend-gift-complete event, and OnDestroy unhooks both. A click sends one spin gift to the
 * configured friend and disables the button at once. When the server's reply lists that friend's
 * id, the token switches to the sent image. A reply with no friends, or one that arrives before
 * Configure, falls back to the plain disabled state and reports the message as an error event.
 */
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;
using com.pellano.slingo;
using com.pellano.slingo.player;
using System;

public class FriendTokenController : MonoBehaviour {
	
	public UIButton giftButton;
	

	public UISprite sendGiftImage;
	public UISprite giftSentImage;
	
	private FbUserInfo userInfo;
	
	private EventDelegate evt;
	
	
	void Start () {
		evt = new EventDelegate(OnGiftButtonClick);
		UIButton button = giftButton.GetComponent<UIButton>();
		if (button) {
			button.onClick.Add(evt);
		}
		
		EventDispatcher.AddListener(SlingoEventType.FRIEND_GIFT_COMPLETE, OnFriendGiftComplete);
	}
	
	void OnDestroy() {
		if (giftButton != null && !giftButton.Equals(null)) {
			UIButton button = giftButton.GetComponent<UIButton>();
			if (button != null) {
				button.onClick.Remove(evt);
			}
		}
		
		EventDispatcher.RemoveListener(SlingoEventType.FRIEND_GIFT_COMPLETE, OnFriendGiftComplete);
	}
	
	/// <summary>
	/// Must run before a gift-complete reply arrives; otherwise that reply ends in the disabled
	/// state.
	/// </summary>
	public void Configure(FbUserInfo userInfo) {
		this.userInfo = userInfo;
	}
	
	private void OnGiftButtonClick() {
		if (giftButton.isEnabled) {
			Gift gift = DataManager.Instance.GetGiftByType(GiftType.SPIN);
			// Sets a single spin for a single recipient, who is the friend stored by Configure.
			gift.qty = 1;
			gift.maxRecipients = 1;
			NetworkWrapper.Instance.SendGiftRequest(gift, new List<string>{userInfo.id});
			
			DisableGift();
		}
	}
	
	public void SentGift() {
		giftButton.isEnabled = false;
		sendGiftImage.gameObject.SetActive(false);
		giftSentImage.gameObject.SetActive(true);
	}

	public void DisableGift() {
		giftButton.isEnabled = false;
		sendGiftImage.gameObject.SetActive(false);
		giftSentImage.gameObject.SetActive(false);
	}

	public void EnableGift() {
		giftButton.isEnabled = true;
		sendGiftImage.gameObject.SetActive(true);
		giftSentImage.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// This event gets dispatched whenever the server responds to a "send_gift" server command.
	/// </summary>
	/// <param name="evt"></param>
	private void OnFriendGiftComplete(IEvent evt) {
		var friends = ((FriendGiftCompleteEvent)evt).friends;
		try {
			if (friends != null && friends.Count > 0) {
				if (userInfo != null) {	
					if (friends.Contains(userInfo.id)) {
						SentGift();	
					}
				}
				else {
					throw new Exception("userInfo is null for gift complete callback.");
				}
			} else {
				throw new Exception("Friends are null for gift complete callback.");
			}
		}
		catch(Exception e) {
			DisableGift();
			DrareVanManager.Instance.ErrorEvent(e.Message);
		}
	}
}
