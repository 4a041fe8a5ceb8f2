/*
 * Runs the title scene. Awake keeps the screen awake and shows the splash only on the session's
 * first scene. Start loads the mobile config if it is missing, starts connection checking, the
 * session, attribution tracking and analytics as tweaks allow. It then either shows the title
 * buttons, with an update prompt or play and Facebook controls, or jumps straight to the map.
 * Facebook state arrives through dispatcher events that refresh the social button. The listeners
 * added in Start are removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;

using Facebook.Unity;

using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.game;
using com.pellano.slingo.utils;
using com.adjust.sdk;

using TelmeVan.Core;
using TelmeVan.Development.MCM;

public class TitleScreenController : MonoBehaviour {
	
	public UILabel UpdateLabel;

    public UIButton ActionButton;
    public UILabel ActionButtonLabel;

    public UIButton SocialNetworkButton;	
	public UILabel SocialNetworkLabel;

    public GameObject SettingsButton;
	public GameObject SplashScreen;

    /// <summary>
    /// Escape quits only when no popup is open and the menu is off, so the key does not close the
    /// app from under a dialog.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && PopupManager.Instance.PopupCount() == 0 && !DataManager.Instance.IsMenuOn)
        {
            Application.Quit();
            return;
        }
    }
	
	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		var firstSceneOfSession = !LoadingManager.isInitialized;
		
		if (firstSceneOfSession)
		{
			SplashScreen.SetActive(true);
		}
		else
		{
			SplashScreen.SetActive(false);
		}
	}

    IEnumerator Start()
    {
        var firstSceneOfSession = !LoadingManager.isInitialized;
        var newPlayer = DataManager.Instance.IsNewPlayer;
        // Without a NetworkWrapper instance, no update is treated as required.
        var isUpdateRequired= NetworkWrapper.Instance != null && NetworkWrapper.Instance.IsUpdateRequired;
			
		// Set an install date for use with Mission and user segmentation
		if(!PlayerPrefs.HasKey("installDate")){
			// Written only once per install. DateTime.Now.ToString() uses the current culture's
			// format.
			PlayerPrefs.SetString("installDate", DateTime.Now.ToString());
			PlayerPrefs.Save();
		}

        var mobileConfig = ConfigManager.Instance.Config;

        // A null config means it has not loaded yet. The action button stays disabled until
        // loading ends so the player cannot leave early; it is re-enabled at the end of this
        // block.
        if (mobileConfig == null)
        {
            ActionButton.isEnabled = false;

            yield return StartCoroutine(ConfigManager.Instance.LoadMobileConfig());

            mobileConfig = ConfigManager.Instance.Config;

            NetworkWrapper.Instance.InitializeConnectionChecking(mobileConfig.HeartbeatUrl, mobileConfig.HeartbeatText);

            DrareVanManager.Instance.StartSession(ConfigManager.Instance.Config);
			
			var environment = AdjustEnvironment.Production;
            // Adjust is started in production mode only while the adjustEnabled tweak is true,
            // which it defaults to.
            if (TelmeVan.Development.MCM.Tweaks.GetBool("adjustEnabled", true))
            {
                var adjustConfig = new AdjustConfig(mobileConfig.AdjustId, environment);
                Adjust.start(adjustConfig);
			}
			
			// The new-player event is only sent inside this first config load.
			if(newPlayer) {
				var adjustEvent = new AdjustEvent("ADJUST_EVENT_TOKEN"); //New User Acquisition token 
				Adjust.trackEvent(adjustEvent);
			}

            ActionButton.isEnabled = true;
        }

        // These two initializations run on every Start, using either the existing config or the
        // one just loaded.
        if (TelmeVan.Development.MCM.Tweaks.GetBool("swrveEnabled", true))
        {
            NetworkWrapper.Instance.InitializeSwrve(mobileConfig);
        }

        if (TelmeVan.Development.MCM.Tweaks.GetBool("pellaNoAnalyticsEnabled", true))
        {
            NetworkWrapper.Instance.InitializePellaNoAnalytics(mobileConfig);
        }

        // Any one of these conditions keeps the title screen. For example, a returning player on
        // the session's first scene, with no failed init or update, goes straight to the map.
        if (newPlayer || !firstSceneOfSession || LoadingManager.InitializationFailed || isUpdateRequired || TelmeVan.Development.MCM.Tweaks.GetBool("showTitleScreen", false))
        {
            SplashScreen.SetActive(false);

            UIEventListener.Get(ActionButton.gameObject).onClick += this.OnActionButtonClick;

            // In update mode the Facebook and settings buttons are hidden, and the action button
            // opens the update link.
            if (isUpdateRequired)
            {
                ActionButtonLabel.text = Localization.Get("title_screen_update_button_label");

                SocialNetworkButton.gameObject.SetActive(false);

                UpdateLabel.text = Localization.Get("title_screen_update_text");
                UpdateLabel.gameObject.SetActive(true);
				
				SettingsButton.SetActive(false);
            }
            else
            {
                // Get the uid from a previous facebook login, or a persistent generated one.
                var uid = DataManager.Instance.LoadUserIdData();
                if (uid == string.Empty) uid = SystemUtils.GetOrGeneratePersistentId();

                // Stays disabled until Facebook finishes initializing; OnFacebookInitComplete
                // enables it again.
                SocialNetworkButton.isEnabled = FB.IsInitialized;
    
                // Opting to set this in code rather than rely on the shared, hidden references in the prefab
                ActionButtonLabel.text = Localization.Localize("title_screen_play_button_label");
                ShowButtons();

                UIEventListener.Get(SocialNetworkButton.gameObject).onClick += this.OnFacebookButtonClick;

                // Added only in this branch. OnDestroy removes all three anyway.
                EventDispatcher.AddListener(SlingoEventType.FACEBOOK_INIT_COMPLETE, this.OnFacebookInitComplete);
                EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_OUT, this.OnFacebookLoggedOut);
                EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_IN, this.OnFacebookLoggedIn);

                // Facebook initialization starts only after ConfigManager has finished
                // initializing.
                yield return StartCoroutine(ConfigManager.Instance.Initialize());

                Coroutiner.StartCoroutine(NetworkWrapper.Instance.InitializeFacebookOnceOnline());
            }
        }
        else
        {
            // not showing the title screen: go straight to the map.
            LoadingManager.SwitchToScene(SceneMode.MapMode);
        }
    }

    /// <summary>
    /// The null checks stop the teardown from failing when the buttons were already destroyed,
    /// which Unity's == reports as null.
    /// </summary>
    private void OnDestroy()
    {
        if (this.ActionButton != null && this.ActionButton.gameObject != null)
        {
            var actionButton = UIEventListener.Get(this.ActionButton.gameObject);
            if (actionButton != null)
            {
                actionButton.onClick -= this.OnActionButtonClick;
            }
        }

        if (this.SocialNetworkButton != null && this.SocialNetworkButton.gameObject != null)
        {
            var fBButton = UIEventListener.Get(this.SocialNetworkButton.gameObject);
            if (fBButton != null)
            {
                fBButton.onClick -= this.OnFacebookButtonClick;
            }
        }

        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_INIT_COMPLETE, this.OnFacebookInitComplete);
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_OUT, this.OnFacebookLoggedOut);
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_IN, this.OnFacebookLoggedIn);
    }

    /// <summary>
    /// UpdateSocialNetworkButtons runs first, but the later SetActive(true) shows the Facebook
    /// button even when it had hidden it for a logged-in player.
    /// </summary>
    private void ShowButtons()
    {
		UpdateSocialNetworkButtons();

        ActionButton.gameObject.SetActive(true);
        SocialNetworkButton.gameObject.SetActive(true);
		
		SettingsButton.SetActive(true);
    }

    /// <summary>
    /// Does nothing while an update is required. Logged out shows the button with the login label;
    /// logged in hides it and sets the logout label.
    /// </summary>
    private void UpdateSocialNetworkButtons()
    {
        if (SocialNetworkButton != null && NetworkWrapper.Instance != null && !NetworkWrapper.Instance.IsUpdateRequired)
        {
            if (!FB.IsLoggedIn)
            {
                SocialNetworkButton.gameObject.SetActive(true);
                SocialNetworkLabel.text = Localization.Localize("settings_menu_facebook_login");
            }
            else
            {
                SocialNetworkButton.gameObject.SetActive(false);
                SocialNetworkLabel.text = Localization.Localize("settings_menu_facebook_logout");
            }
      	}
    }

    #region Events
    /// <summary>
    /// When an update is required, opens the config's update link. A player with no recorded level
    /// goes to the tutorial level. A player with progress goes to the highest unlocked map. With no
    /// player, it goes to character setup.
    /// </summary>
    private void OnActionButtonClick(GameObject go)
    {
        if (NetworkWrapper.Instance.IsUpdateRequired)
        {
            var config = DataManager.Instance.GetSlingoConfig();
            Application.OpenURL(config.UpdateLink);
        }
        else if (DataManager.Instance.GetCurrentPlayer() != null)
        {
            if (DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached == null)
            {
                LoadingManager.SwitchToLevel("L1"); // tutorial level if no level progress recorded
            }
            else
            {
                LoadingManager.SwitchToScene(LoadingManager.GetMaxUnlockedMapScene());
            }
        }
        else
        {
            LoadingManager.SwitchToScene(SceneMode.NONE); // selects the character setup screen
        }
    }

    /// <summary>
    /// Offline shows the not-online dialog. Online, it toggles login or logout, and the result
    /// returns through the dispatcher events.
    /// </summary>
    private void OnFacebookButtonClick(GameObject go)
    {
        if (!NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
        else if (!FB.IsLoggedIn)
        {
            NetworkWrapper.Instance.CommenceFacebookLogin();
        }
        else
        {
            NetworkWrapper.Instance.CommenceFacebookLogout();
        }
    }

    private void OnFacebookInitComplete(IEvent evt)
    {
        // Enables the Facebook button once the SDK reports it is initialized.
        SocialNetworkButton.isEnabled = FB.IsInitialized; 
        UpdateSocialNetworkButtons();
    }

    private void OnFacebookLoggedIn(IEvent evt)
    {
		UpdateSocialNetworkButtons();
        var fbEvent = evt as FacebookLoggedInEvent;

        // The permissions dialog appears only for a new player whose login granted just the
        // initial permissions. Clearing IsNewPlayer keeps it to one showing; any other event type
        // yields null and is ignored.
        if (fbEvent != null && DataManager.Instance.IsNewPlayer && fbEvent.InitialPermissionsOnly)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.FACEBOOK_PERMISSIONS);

            DataManager.Instance.IsNewPlayer = false;
        }
    }

    
    private void OnFacebookLoggedOut(IEvent evt)
    {
		UpdateSocialNetworkButtons();
    }
    #endregion
}
