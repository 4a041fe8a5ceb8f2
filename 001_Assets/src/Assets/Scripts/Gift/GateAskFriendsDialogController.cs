/*
 * Gate popup that offers three ways past a locked gate: asking Facebook friends for help, paying
 * premium currency, or waiting for an automatic unlock whose countdown it shows. Awake subscribes
 * to connection and config events, Configure then supplies the gate data, and Start picks the
 * online or offline layout. The online path turns the data's millisecond delay into whole seconds
 * and either starts the once-per-second SecondPassed coroutine or dismisses at once. A purchase
 * the player can't afford opens the store and retries after a purchase event.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.player;

/// <summary>
/// Gate unlock ask friends dialog controller.
/// </summary>
public class GateAskFriendsDialogController : BasePopup
{
	public UILabel title;
	public UILabel caption;
	public List<UITexture> friendImages;
	public UIButton askHelpButton;
	public UILabel askHelpLabel;
	public UIButton fbConnectButton;
	public UILabel unlockLabel;
	public UIButton unlockButton;
	public UILabel unlockButtonLabel;
	public UILabel unlockButtonQuantity;
	public UISprite unlockButtonIcon;
	public UILabel unlockButtonFreeLabel;
	public UILabel fastUnlockLabel;
	public UILabel RingoUnlockLabel;
	public UILabel RingoUnlockCount;
	
	// Reference requirements prefab
	public static string prefabPath = "Prefabs/Popups/GateUnlockAskFriendsV2Dialog";
	
	public UILabel replayLevelsLabel;
	
	/// <summary>
	/// Index of the next avatar slot to fill. It only grows, so later images never overwrite
	/// earlier ones.
	/// </summary>
	int friendCount = 0;
	
	GateDialogData data;
	public GateUnlockTimer countdownTimer;
	public GameObject connectToInternet;
	public Animator TutorialAnimator;
	
	/// <summary>
	/// Copied from the gate data in Configure. When set, the Ringo count replaces the countdown,
	/// and this class never changes the timer's IsActive.
	/// </summary>
	private bool ShowRingoUnlock;
	
	private long AutoUnlockSecondsRemaining;
	
	void Awake()
	{
		PopupType = DialogType.GATE;
		TutorialAnimator.gameObject.SetActive( false );
		if ( countdownTimer == null )
		{
		    throw new System.Exception( "GateAskFriendsDialogController - CountdownTimer is null." );
		}
		
		EventDispatcher.AddListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, this.OnInternetConnectionChange);
		EventDispatcher.AddListener( SlingoEventType.GAME_CONFIG_UPDATE, this.OnGameConfigUpdate);
	}
	
	
	// Use this for initialization
	void Start ()
	{
		title.text = Localization.Get("gate_unlock_dialog_title");
		caption.text = Localization.Get("gate_unlock_dialog_caption");
		
		askHelpLabel.text = Localization.Get("gate_unlock_dialog_ask_button_label");
		unlockLabel.text = Localization.Get("gate_unlock_dialog_unlock_label");
		unlockButtonLabel.text = Localization.Get("gate_unlock_dialog_unlock_button_label");
			
		EventDelegate.Add( askHelpButton.onClick, this.OnHelpButtonClick);
		EventDelegate.Add( unlockButton.onClick, this.OnUnlockButtonClick);
		EventDelegate.Add( fbConnectButton.onClick, this.OnFBConnectButtonClick);
		
		// ShowOnlineState reads data, so Configure must have been called before Start runs.
		if ( NetworkWrapper.Instance.IsOnline )
		{
			ShowOnlineState();
		}
		else
		{
			ShowOfflineState();
		}
	}
	
	public void Configure(GateDialogData gateDialogData)
	{
		unlockButtonQuantity.text = gateDialogData.premiumRequirement.ToString();
		fastUnlockLabel.text = string.Format( Localization.Get("gate_unlock_dialog_fast_label"), gateDialogData.premiumRequirement.ToString() );
		
		DetermineWhichFriendHelpButtonToShow();
		
		InitializeAvatars(gateDialogData.assistingFriends);
		
		data = gateDialogData;
		ShowRingoUnlock = gateDialogData.ShowRingoUnlock;
		
		if( ShowRingoUnlock )
		{
			InitializeRingoUnlockDisplay( gateDialogData );
		}
		
		// A tutorial gate plays the intro animation and replaces the price with a free label.
		// ShowOnlineState then skips starting the timer and re-enabling the friend buttons for
		// this type.
		if( gateDialogData.unlockType == GateType.TUTORIAL )
		{
			StartTutorial();
		}
	}
	
	private void InitializeRingoUnlockDisplay( GateDialogData gateDialogData )
	{
		countdownTimer.gameObject.SetActive(false);
		
		// The remaining Ringos are clamped to 1..99. For example, a requirement of 5 with progress
		// 3 gives 2 and the plural text, while progress at or above the requirement still shows 1.
		int count = Mathf.Clamp( (int)(gateDialogData.progressRequirement - gateDialogData.progress), 1, 99 );
		
		string text = "You need                      more Ringo";
		if( count != 1 )
		{
			text += "s";
		}
		
		RingoUnlockLabel.text = text;
		RingoUnlockCount.text = count.ToString();
	}
	
	void ShowOfflineState()
	{
		connectToInternet.gameObject.SetActive( true );
		
		// Only a countdown this class may have started is stopped here; with the Ringo display the
		// timer was already hidden in Configure.
		if( !ShowRingoUnlock )
		{
			countdownTimer.IsActive = false;
		}
		DetermineWhichFriendHelpButtonToShow();
		
		fbConnectButton.GetComponent<UIButton>().isEnabled = false;
		askHelpButton.GetComponent<UIButton>().isEnabled = false;
	}
	
	void ShowOnlineState()
	{
		connectToInternet.gameObject.SetActive( false );
		
		if(data.msBeforeAutoUnlock > 0)
		{
			// Integer division truncates, so for example 90500 ms gives 90 s.
			AutoUnlockSecondsRemaining =  data.msBeforeAutoUnlock / 1000;
			
			// It's possible that we'll have less than a second before the gate unlocks. We'll want to round up.
			if( AutoUnlockSecondsRemaining < 1 )
			{
				AutoUnlockSecondsRemaining = 1;	
			}
			
			// The IsActive check stops repeated online or config events from starting a second
			// SecondPassed coroutine while one is running. Ringo and tutorial gates never start
			// the countdown.
			if( !ShowRingoUnlock && !countdownTimer.IsActive && data.unlockType != GateType.TUTORIAL )
			{
			    countdownTimer.IsActive = true;
			    StartCoroutine(SecondPassed());
			}
			
			DetermineWhichFriendHelpButtonToShow();
			
			if( data.unlockType != GateType.TUTORIAL )
			{
				fbConnectButton.GetComponent<UIButton>().isEnabled = true;
				askHelpButton.GetComponent<UIButton>().isEnabled = true;
			}
		}
		else
		{
			OnAutoUnlockCountdownExpired();
		}
	}
	
	void OnDestroy()
	{
		if( !ShowRingoUnlock )
		{
			countdownTimer.IsActive = false;
		}
		
		EventDelegate.Remove(askHelpButton.onClick, this.OnHelpButtonClick);	
		EventDelegate.Remove(unlockButton.onClick, this.OnUnlockButtonClick);	
		EventDelegate.Remove(fbConnectButton.onClick, this.OnFBConnectButtonClick);	
		
		EventDispatcher.RemoveListener(SlingoEventType.INTERNET_CONNECTION_CHANGE, this.OnInternetConnectionChange );
		EventDispatcher.RemoveListener( SlingoEventType.GAME_CONFIG_UPDATE, this.OnGameConfigUpdate);
		// Removes the purchase listener in case the popup is destroyed while the store opened by
		// DisplaySpinnerStore is still waiting for a purchase.
		EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, this.OnSpinnerStorePurchase);
	}
	
	void InitializeAvatars(List<string> friends)
	{
		if (friends != null && friends.Count > 0)
		{
			NetworkWrapper networkWrapper = NetworkWrapper.Instance;
			for (int i = 0; i < friends.Count; i++)
			{
				// Friends unknown to NetworkWrapper are skipped. Known ones use a cached image or
				// request one, and AttachImage fills the next free slot when the image arrives, so
				// slot order follows arrival order rather than list order.
				FbUserInfo friendInfo = networkWrapper.GetFriendById(friends[i]);
				if (friendInfo != null)
				{
					if (friendInfo.image != null)
					{
						SetFriendImage(friendInfo.image);
					}
					else
					{
						NetworkWrapper.Instance.GetProfileImage(friendInfo.id, this.AttachImage);
					}
				}
			}
		}
	}
	
	void StartTutorial()
	{
		TutorialAnimator.gameObject.SetActive( true );
		TutorialAnimator.Play("Base Layer.GateUnlockTutorialIntro");
		
		this.closeButton.isEnabled = false;
		this.fbConnectButton.isEnabled = false;
		this.askHelpButton.isEnabled = false;
		
		unlockButtonLabel.gameObject.SetActive( false );
		unlockButtonQuantity.gameObject.SetActive( false );
		unlockButtonIcon.gameObject.SetActive( false );
		unlockButtonFreeLabel.gameObject.SetActive( true );
	}
	
	void AttachImage(string userId, Texture texture)
	{
		if (texture != null)
		{
			SetFriendImage(texture);
		}
	}
	
	void SetFriendImage(Texture tex)
	{
		if (friendImages != null && friendImages.Count > friendCount)
		{
			friendImages[friendCount].mainTexture = tex;
			friendCount++;
		}
	}

	void OnInternetConnectionChange( IEvent evt )
	{
		InternetConnectionChangeEvent internetEvent = (InternetConnectionChangeEvent)evt;
		
        if(internetEvent.isOnline)
		{
			Player player = DataManager.Instance.GetCurrentPlayer();
			// Coming back online refreshes the remaining delay from the player before the online
			// layout recomputes the countdown.
			data.msBeforeAutoUnlock = player.GetMsRemainingBeforeAutoUnlock();
			
			ShowOnlineState();
		}
		else
		{
			ShowOfflineState();
		}
	}

	void OnGameConfigUpdate( IEvent evt )
	{
		Player player = DataManager.Instance.GetCurrentPlayer();
		data.msBeforeAutoUnlock = player.GetMsRemainingBeforeAutoUnlock();
		
		ShowOnlineState();
	}

	void OnHelpButtonClick()
	{
		AudioManager.instance.Play ("GSKDialogAskFriendClick");
		Gift gift = DataManager.Instance.GetGiftByType( GiftType.GATE_UNLOCK_ASSIST );
		gift.qty = 1;
		
		// The gate id is attached only when present. The request is sent with quantity 1 and a
		// null recipient list.
		if( ! string.IsNullOrEmpty( data.gateId ) )
		{
			gift.gateId = data.gateId;
		}
		
		NetworkWrapper.Instance.SendGiftRequest( gift, null );
	}
	
	void OnUnlockButtonClick()
	{
		AttemptToPurchaseUnlock();
	}
	
	void AttemptToPurchaseUnlock()
	{
		// With enough premium currency, this sends the unlock request and closes. Otherwise the
		// store opens and OnSpinnerStorePurchase calls back here after a purchase, so a purchase
		// that still falls short opens the store again.
		if ( DataManager.Instance.GetCurrentPlayer().PremiumGold >= data.premiumRequirement )
		{
			AudioManager.instance.Play ("GSKDialogPurchaseClick");
			
			NetworkWrapper.Instance.UnlockGateRequest(data);		
			
			StartCoroutine( Dismiss() );
		}
		else
		{
			AudioManager.instance.Play ("GSKPwrupNullClick");
			DisplaySpinnerStore();
		}
	}
	
	void DisplaySpinnerStore()
	{
		if ( NetworkWrapper.Instance.IsOnline )
		{
			PopupManager.Instance.RequestPushDialog( DialogType.STORE );
			EventDispatcher.AddListener( SlingoEventType.PURCHASE_COMPLETE, this.OnSpinnerStorePurchase );
		}
		else
		{
			PopupManager.Instance.RequestPushDialog( DialogType.NOT_ONLINE );
		}
	}
	
	void OnSpinnerStorePurchase(IEvent evt)
	{
		// The listener is removed before retrying, so each store visit triggers at most one retry;
		// a retry that reopens the store adds a fresh listener.
		EventDispatcher.RemoveListener( SlingoEventType.PURCHASE_COMPLETE, this.OnSpinnerStorePurchase );
		AttemptToPurchaseUnlock();
	}

	void OnFBConnectButtonClick()
	{
		if( !NetworkWrapper.Instance.IsOnline )
		{
			PopupManager.Instance.RequestPushDialog( DialogType.NOT_ONLINE );
		}
		else if( !FB.IsLoggedIn )
		{		
		    // Subscribes before starting login. When the player is already logged in, the click
		    // does nothing.
		    EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLogin);
		    NetworkWrapper.Instance.CommenceFacebookLogin();
		}
	}

	void OnFacebookLogin(IEvent evt)
	{
		// One-shot handler: it unsubscribes itself, then shows the ask-help button and loads
		// avatars for the player's friend assists.
		EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_IN, this.OnFacebookLogin);
		
		Player player = DataManager.Instance.GetCurrentPlayer();
		
		int totalRingosEarned = player.GetTotalRingosEarned();

		List<string> friends = player.GetFriendAssists();
		DetermineWhichFriendHelpButtonToShow();
		InitializeAvatars(friends);
	}
	
	void DetermineWhichFriendHelpButtonToShow()
	{
		// Exactly one of the two buttons is visible: ask-help when logged into Facebook, connect
		// otherwise.
		askHelpButton.gameObject.SetActive( FB.IsLoggedIn );
		fbConnectButton.gameObject.SetActive( !FB.IsLoggedIn );
	}
	
	public IEnumerator SecondPassed()
	{
	    Debug.Log("SecondPassed()");
	
	    Player player = DataManager.Instance.GetCurrentPlayer();
	
	    // Example: 125400 ms gives 125 s, which the timer displays after its 60-second offset as 0
	    // days, 0 hours, 3 minutes.
	    AutoUnlockSecondsRemaining = player.GetMsRemainingBeforeAutoUnlock() / 1000;
	
	    do
        {
		    AutoUnlockSecondsRemaining = player.GetMsRemainingBeforeAutoUnlock() / 1000;

		    // Ignore invalid values.
		    if(AutoUnlockSecondsRemaining >= 0)
		    {
		        countdownTimer.UpdateText(AutoUnlockSecondsRemaining);
		    }

		    // Turning the timer off ends the loop without dismissing. Otherwise the loop waits one
		    // second and repeats until the remaining seconds reach 0 or go negative, then expires
		    // the countdown.
		    if(countdownTimer.IsActive)
		    {
			    yield return new WaitForSeconds(1);
		    }
		    else
		    {
		        yield break;
		    }

	    } while(AutoUnlockSecondsRemaining > 0);

	    OnAutoUnlockCountdownExpired();
	}
	
	void OnAutoUnlockCountdownExpired()
	{
	    StartCoroutine( Dismiss() );
	}
	
	
	private long GetCurrentTimeSeconds()
	{
	    return TimeUtils.PredictedRealTimeSecs();
	}
}
