/*
 * Shows one inbox message as a row: SetItemData stores the message and SetupView fills labels,
 * icon and accept caption by gift type, then starts the expiry countdown and the sender's picture
 * load. The accept and remove buttons, and the countdown running out, raise AcceptEvent or
 * RemoveEvent with this row so a listener can act on it. Whether the gift can still be accepted is
 * kept only in AcceptButton.isEnabled.
 */
using UnityEngine;
using System;
using DataObjects;

public class InboxItem : MonoBehaviour {

	public UIButton AcceptButton;
	public UIButton RemoveButton;
	
	public UILabel TitleLabel;
	public UILabel CaptionLabel;
	public UILabel NameLabel;
	public UILabel StandaloneTitleLabel;
	public UILabel ExpiryLabel;
	
	public UISprite[] ItemIcons;
	
	public delegate void AcceptEventHandler(InboxItem sprite);
	public event AcceptEventHandler AcceptEvent;
	
	public delegate void RemoveEventHandler(InboxItem sprite);
	public event RemoveEventHandler RemoveEvent;
	
	InboxMessageData itemData;
	
	void Start () {
		
	}	
	
	public InboxMessageData GetItemData() {
		return itemData;
	}
	
	public void SetItemData(InboxMessageData data) {
		itemData = data;
		SetupView();
	}
	
	public bool IsGiftAcceptable() {
		// Reads the button state, so it turns false once DisableButton has run.
		return AcceptButton.isEnabled;
	}
	
	public void DisableButton() {
		AcceptButton.isEnabled = false;
	}
	
	private void SetupView() {
		
		UILabel acceptButtonLabel = AcceptButton.GetComponentInChildren<UILabel>();
		
		// Gift types not handled below keep the labels and icon as the prefab set them, but still
		// go through the expiry and picture steps.
		switch (itemData.giftData.giftType) {
			case GiftType.HEART:
				NameLabel.text = itemData.fromName;
				TitleLabel.text = Localization.Get("gift_heart_title");
				CaptionLabel.text = Localization.Get("gift_heart_subtitle");
				acceptButtonLabel.text = Localization.Get("accept");
				SetIcon(InboxIcon.HEART);
				break;
				
			case GiftType.COIN:
				NameLabel.text = itemData.fromName;
				TitleLabel.text = string.Format(Localization.Get("gift_coin_title"), itemData.giftData.qty.ToString());
				CaptionLabel.text = Localization.Get("gift_coin_subtitle");
				acceptButtonLabel.text = Localization.Get("accept");
				SetIcon(InboxIcon.COIN);
				break;
				
			case GiftType.UNLOCK_GATE:
				// Gate gifts use the single standalone title and hide the name, title, caption and
				// expiry labels, so the expiry text is not seen although its timer still runs.
				StandaloneTitleLabel.gameObject.SetActive(true);
				StandaloneTitleLabel.text = string.Format(Localization.Get("gift_gate_unlock_title"), itemData.fromName);
				HideRequestLabels();
				acceptButtonLabel.text = Localization.Get("accept");
				SetIcon(InboxIcon.UNKNOWN);
				break;
				
			case GiftType.HEART_REQUEST:
				NameLabel.text = itemData.fromName;
				TitleLabel.text = Localization.Get("gift_heart_request_title");
				CaptionLabel.text = Localization.Get("gift_heart_request_subtitle");
				acceptButtonLabel.text = Localization.Get("accept");
				SetIcon(InboxIcon.HEART);
				break;
				
			case GiftType.UNLOCK_GATE_REQUEST:
				StandaloneTitleLabel.gameObject.SetActive(true);
				StandaloneTitleLabel.text = string.Format(Localization.Get("gift_gate_unlock_request_title"), itemData.fromName);
				HideRequestLabels();
				acceptButtonLabel.text = Localization.Get("help");
				SetIcon(InboxIcon.UNKNOWN);
				// Changes the shared message object, not just the view, marking this request as
				// one the player can answer.
				itemData.canSend = true;
				break;
		}
		
		UpdateExpiryDate();
		LoadFriendImage();
	}
	
	private void HideRequestLabels() {
		TitleLabel.gameObject.SetActive(false);
		CaptionLabel.gameObject.SetActive(false);
		NameLabel.gameObject.SetActive(false);
		ExpiryLabel.gameObject.SetActive(false);
	}
	
	private void SetIcon(InboxIcon inboxIcon) {
		int count = ItemIcons.Length;
		// Enum values count from 1 here: a value of 1 lights ItemIcons[0], and a value of 0 or
		// past the array length hides every icon.
		int activateIndex = (int)inboxIcon - 1;
		for (int i = 0; i < count; i++) {
			if (i == activateIndex) {
				ItemIcons[i].gameObject.SetActive(true);
			}
			else {
				ItemIcons[i].gameObject.SetActive(false);
			}
		}
	}
	
	private void UpdateExpiryDate() {
		DateTime currentTime = TimeUtils.PredictedRealDateTime();
		// Messages last 20 hours from their creation time.
		DateTime endDateTime = itemData.createdTime.AddHours(20);
		
		TimeSpan ts = endDateTime.Subtract(currentTime);
		
		int diffInDays = ts.Days;
		int diffInHours = ts.Hours;
		int diffInMins = ts.Minutes;
		
		// Example: 3 h 7 min left shows "03" and "07" and checks again in 5 seconds; once the
		// remaining time falls outside this window the row asks to be removed.
		if (diffInDays == 0 && diffInHours >= 0 && diffInHours < 20) {
			string hrs = diffInHours.ToString();
			string mins = diffInMins.ToString();
			
			if (diffInHours < 10) {
				hrs = "0" + hrs;
			}
			
			if (diffInMins < 10) {
				mins = "0" + mins;
			}
			
			ExpiryLabel.text = string.Format(Localization.Get("gift_item_expires"), hrs, mins);
			
			// Invoke by method name schedules this same method again, so the countdown keeps
			// refreshing every 5 seconds.
			Invoke("UpdateExpiryDate", 5.0f);
		}
		else {
			OnRemoveClick();
		}
	}
	
	private void LoadFriendImage() {	
		NetworkWrapper.Instance.GetProfileImage(itemData.fromId, delegate(string facebookId, Texture texture) {
			// The picture arrives asynchronously and the row may already be destroyed by then, so
			// it is checked before its texture is touched.
			if (!ObjectUtils.IsNull(this.gameObject)) {
				UITexture uiTexture = this.gameObject.GetComponentInChildren<UITexture>();
				if (uiTexture != null) {
					uiTexture.mainTexture = texture;
				}
			}
		});
	}
	
	public void OnRemoveClick() {
		if (RemoveEvent != null) {
			RemoveEvent(this);
		}
	}
	
	public void OnAcceptClick() {
		if (AcceptEvent != null) {
			AcceptEvent(this);
		}
	}
}
