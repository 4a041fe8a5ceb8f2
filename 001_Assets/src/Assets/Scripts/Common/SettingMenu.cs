/*
 * Runs a slide-out settings sidebar. Start wires each button's click handler, loads the
 * sound-effect and music flags from PlayerPrefs and subscribes to game events. Toggle flips
 * isMenuOn and then calls TurnOn or TurnOff, which tween this object and the menu button sideways
 * by turnOnPosition. The tween completion callbacks re-enable the button collider, add or remove
 * the LEVEL_QUIT listener and publish DataManager.IsMenuOn. Three separate flags (popup, game
 * state, tutorial) can each hide the menu button, and it is shown again only when all three are
 * clear. An inbox badge tracks the current player's Facebook message count.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.data;
using com.pellano.slingo.audio;

public class SettingMenu : MonoBehaviour
{

    /// <summary>
    /// Duration of both slide tweens, in seconds, shared by the sidebar and the menu button.
    /// </summary>
    private const float MENU_SLIDE_DURATION = 0.25f;
    /// <summary>
    /// PlayerPrefs keys; values are written with bool.ToString, so they hold "True" or "False".
    /// </summary>
    private const string SETTINGS_SFX_ENABLED = "sfxEnabled";
    private const string SETTINGS_BGM_ENABLED = "bgmEnabled";

    /// <summary>
    /// TurnOn slides this object to x = -turnOnPosition and the menu button to menuButtonX -
    /// turnOnPosition; for example, 300 moves both 300 units left.
    /// </summary>
    public float turnOnPosition;

    public List<Camera> cameras;
    public List<GameObject> uiObjects;

    public UIButton mainMenuButton;
    public UIButton backToGameButton;
    public UIButton facebookButton;
    public UIButton giftButton;
    public UIButton musicButton;
    public UIButton tocButton;
    public UIButton customerServiceButton;

    public Transform musicButtonOff;
    public Transform musicButtonOn;

    public UIButton audioButton;
    public Transform audioButtonOff;
    public Transform audioButtonOn;

    public UILabel backToGameButtonLabel;
    public UILabel inboxCountLabel;
    public UILabel facebookButtonLabel;
    public UILabel mainMenuButtonLabel;
    public UILabel tocButtonLabel; // terms of service
    public UILabel customerServiceButtonLabel;

    public UIPanel menuButton;
    public BoxCollider menuButtonCollider;

    public UILabel buildVersionLabel;

    public Transform notificationAlert;

    /// <summary>
    /// Resting x of the menu button, captured in Start so TurnOff can return it there. It is only
    /// captured when a config exists.
    /// </summary>
    private float menuButtonX;

    private List<GameObject> objectParents;
    private InputBlockerController inputBlockerController;

    /// <summary>
    /// Static, so the values are shared by every instance and survive scene changes; each Start
    /// overwrites them from PlayerPrefs.
    /// </summary>
    private static bool audioActive = true;
    private static bool musicActive = true;

    /// <summary>
    /// Static guard so the inbox is auto-opened at most once per app run, whether from
    /// SetupMessaging or OnFriendDataRetrieved.
    /// </summary>
    private static bool hasCheckedMessages = false;

    /// <summary>
    /// True from TurnOn until the next LateUpdate, so it stays set for a single frame.
    /// </summary>
    private bool initialStart;
    private bool isMenuOn;
    /// <summary>
    /// Each flag records one independent reason to hide the menu button; EnabledMenuButton shows it
    /// only when none is set.
    /// </summary>
    private bool isMenuDisabledFromPopup;
    private bool isMenuDisabledFromState;
    private bool isMenuDisabledFromTutorial;
    
    // Use this for initialization
    void Start()
    {
        isMenuOn = false;

        inputBlockerController = new InputBlockerController();
        // The blocker is parented under the menu button; TurnOn enables it and routes its click to
        // OnInputBlockerClick.
        inputBlockerController.inputBlocker.transform.parent = menuButton.transform;
        
        SetupMessaging();
        SetupAudioButton();
        SetupMusicButton();
        SetupFacebookButton();
        SetupMainMenuButton();
        SetupTextLinks();

        // Listeners are added after the buttons are configured, and the disable flags are then
        // reset so the button starts with no hide reason.
        SetupListeners();
        isMenuDisabledFromPopup = false;
        isMenuDisabledFromState = false;
        isMenuDisabledFromTutorial = false;
        
        SlingoConfig config = DataManager.Instance.GetSlingoConfig();

        if (config != null)
        {
            if (config.MobileData != null && config.MobileData.ContainsKey("buildVersion"))
            {
                // The label becomes the localized "build_version" text, a space, then the
                // buildVersion value from MobileData.
                buildVersionLabel.text = Localization.Localize("build_version") + " " + (string)config.MobileData["buildVersion"];
            }
            else
            {
                buildVersionLabel.text = string.Empty;
            }

            if (menuButton)
            {
                menuButtonX = menuButton.transform.localPosition.x;
            }
        }
        else
        {
            // With no config the button is hidden and the field nulled, so every later menuButton
            // null check skips it and the Menu key can no longer open the sidebar.
            menuButton.gameObject.SetActive(false);
            menuButton = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The Menu key toggles only when the button is visible and no popup is open. Escape can
        // only close an open menu.
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            bool isMenuEnabled = (menuButton != null && menuButton.gameObject.activeInHierarchy);
            bool isAnyPopupActive = (PopupManager.Instance.PopupCount() != 0);

            if (isMenuEnabled && !isAnyPopupActive)
            {
                Toggle();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && isMenuOn)
        {
            Toggle();
        }
    }

    void LateUpdate()
    {
        // Clears the one-frame flag set by TurnOn.
        if (initialStart)
        {
            initialStart = false;
        }
    }

    void OnDestroy()
    {
        // Removes every subscription. LEVEL_QUIT is included even though it exists only while the
        // menu is fully open.
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_MESSAGES_CHANGED, OnFacebookMessagesChanged);
        EventDispatcher.RemoveListener(SlingoEventType.FRIEND_DATA_RETRIEVED, OnFriendDataRetrieved);
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLoggedIn);
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_LOGGED_OUT, OnFacebookLoggedOut);
        EventDispatcher.RemoveListener(SlingoEventType.POPUP_COUNT_CHANGE, OnPopupCountChanged);
        EventDispatcher.RemoveListener(SlingoEventType.FACEBOOK_INIT_COMPLETE, OnFacebookInitComplete);
        EventDispatcher.RemoveListener(SlingoEventType.LEVEL_QUIT, OnLevelQuit);
        EventDispatcher.RemoveListener(SlingoEventType.GAME_STATE_CHANGED, OnSlingoStateChanged);

        TutorialManager.Instance.TutorialGameObjectHideEvent -= OnTutorialHidden;
        TutorialManager.Instance.TutorialGameObjectShowEvent -= OnTutorialShown;
    }

    /// <summary>
    /// Opens the sidebar: refreshes the badge, raises the input blocker, pauses the game and starts
    /// both slide tweens. OnMenuSlideOutComplete finishes the open.
    /// </summary>
    void TurnOn()
    {
        AudioManager.instance.Play("GSKSidebarSlide");
        // GetCurrentPlayer is dereferenced without a null check here.
        IList<InboxMessageData> currentMessages = DataManager.Instance.GetCurrentPlayer().facebookData.GetCurrentMessages();

        if (currentMessages != null)
        {
            UpdateInboxNotification(currentMessages.Count);
        }

        if (objectParents == null)
        {
            objectParents = new List<GameObject>();
        }

        objectParents.Clear();
        
        if (inputBlockerController != null)
        {
            inputBlockerController.EnableInputBlocker();
            // With the blocker raised, a tap anywhere outside the sidebar closes it through
            // Toggle.
            inputBlockerController.EnableClick(new EventDelegate(OnInputBlockerClick));
        }

        initialStart = true;

        // Pause the game
        EventDispatcher.TriggerEvent(new GamePauseEvent());

        if (menuButtonCollider != null)
        {
            // The collider stays off for the whole slide, so the button cannot be re-toggled
            // mid-animation; the completion callbacks turn it back on.
            menuButtonCollider.enabled = false;
        }

        if (gameObject != null)
        {
            HOTween.To(gameObject.transform, MENU_SLIDE_DURATION, new TweenParms()
                .Prop("localPosition", new Vector3(-turnOnPosition, transform.localPosition.y, 0))
                .Ease(EaseType.EaseOutCubic)
                .OnComplete(OnMenuSlideOutComplete));
        }

        if (menuButton != null && menuButton.gameObject != null)
        {
            HOTween.To(menuButton.gameObject.transform, MENU_SLIDE_DURATION,
                new TweenParms().Prop("localPosition",
                new Vector3(menuButtonX - turnOnPosition, menuButton.transform.localPosition.y, 0)).Ease(EaseType.EaseOutCubic));
        }

        isMenuOn = true;
    }

    void TurnOff()
    {
        AudioManager.instance.Play("GSKSidebarSlide");


        if (menuButtonCollider != null)
        {
            menuButtonCollider.enabled = false;
        }

        if (gameObject != null)
        {
            // The closed position is x = 0, so the sidebar's resting x in the scene is assumed to
            // be 0.
            HOTween.To(gameObject.transform, MENU_SLIDE_DURATION, new TweenParms()
                .Prop("localPosition", new Vector3(0, transform.localPosition.y, 0))
                .Ease(EaseType.EaseOutCubic)
                .OnComplete(OnMenuSlideInComplete));
        }

        if (menuButton != null && menuButton.gameObject != null)
        {
            HOTween.To(menuButton.gameObject.transform, MENU_SLIDE_DURATION,
                new TweenParms().Prop("localPosition",
                new Vector3(menuButtonX, menuButton.transform.localPosition.y, 0)).Ease(EaseType.EaseOutCubic));
        }

        if (inputBlockerController != null)
        {
            // Only the click action is removed here. The blocker itself stays up until MoveBack,
            // so input stays blocked during the closing slide.
            inputBlockerController.DisableClickAction();
        }

        isMenuOn = false;
    }

    public void Toggle()
    {
        // Flips the flag before dispatching; TurnOn and TurnOff then set it to the same value
        // again.
        isMenuOn = !isMenuOn;

        if (isMenuOn)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }

    private void SetupListeners()
    {
        EventDispatcher.AddListener(SlingoEventType.FRIEND_DATA_RETRIEVED, OnFriendDataRetrieved);
        EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_IN, OnFacebookLoggedIn);
        EventDispatcher.AddListener(SlingoEventType.FACEBOOK_LOGGED_OUT, OnFacebookLoggedOut);
        EventDispatcher.AddListener(SlingoEventType.FACEBOOK_INIT_COMPLETE, OnFacebookInitComplete);

        EventDispatcher.AddListener(SlingoEventType.POPUP_COUNT_CHANGE, OnPopupCountChanged);
        EventDispatcher.AddListener(SlingoEventType.GAME_STATE_CHANGED, OnSlingoStateChanged);

        // Tutorial notifications arrive as C# events rather than through EventDispatcher, and
        // OnDestroy unsubscribes them.
        TutorialManager.Instance.TutorialGameObjectHideEvent += OnTutorialHidden;
        TutorialManager.Instance.TutorialGameObjectShowEvent += OnTutorialShown;
    }

    /// <summary>
    /// Final step of closing, called from OnMenuSlideInComplete: drops the input blocker and
    /// unpauses the game.
    /// </summary>
    private void MoveBack()
    {
        inputBlockerController.DisableInputBlocker();

        EventDispatcher.TriggerEvent(new GameUnpauseEvent());
        isMenuOn = false;
    }

    private void OnMenuSlideOutComplete()
    {
        menuButtonCollider.enabled = true;
        // LEVEL_QUIT is only listened for while the menu is fully open; OnMenuSlideInComplete
        // removes it.
        EventDispatcher.AddListener(SlingoEventType.LEVEL_QUIT, OnLevelQuit);
        DataManager.Instance.IsMenuOn = true;
    }

    private void OnMenuSlideInComplete()
    {
        MoveBack();

        if (menuButtonCollider != null)
        {
            menuButtonCollider.enabled = true;
        }
        EventDispatcher.RemoveListener(SlingoEventType.LEVEL_QUIT, OnLevelQuit);
        DataManager.Instance.IsMenuOn = false;
    }

    private void OnLevelQuit(IEvent evt)
    {
        // Closes an open menu when the level is quit, running the same slide-in and unpause path
        // as a user close.
        if (isMenuOn)
        {
            TurnOff();
        }
    }

    private void SetupMessaging()
    {
        // The badge starts hidden and is shown below only if there are messages.
        if (notificationAlert != null)
        {
            notificationAlert.gameObject.SetActive(false);
        }

        IList<InboxMessageData> currentMessages = new List<InboxMessageData>();
        Player player = DataManager.Instance.GetCurrentPlayer();

        // Auto-opens the inbox once per run. This requires the player's showInbox flag, a map
        // scene and already-retrieved Facebook messages, and it needs at least two messages; for
        // example, one message shows the badge "1" but opens nothing.
        if (player != null && player.showInbox && !hasCheckedMessages && DataManager.Instance.IsCurrentSceneAMap() && player.HasRetrievedFacebookMessages())
        {
            currentMessages = player.facebookData.GetCurrentMessages();

            if (currentMessages.Count > 1)
            {
                AttemptToShowInbox();
            }

            hasCheckedMessages = true;
        }

        if (currentMessages != null && currentMessages.Count > 0)
        {
            UpdateInboxNotification(currentMessages.Count);
        }
        
        EventDispatcher.AddListener(SlingoEventType.FACEBOOK_MESSAGES_CHANGED, OnFacebookMessagesChanged);
    }

    private void SetupAudioButton()
    {
        audioButton.onClick.Add(new EventDelegate(OnAudioButtonClick));

        // The default "True" leaves the flag on when nothing is stored. A stored string that fails
        // to parse makes TryParse output false, which mutes sound effects.
        bool.TryParse(PlayerPrefs.GetString(SETTINGS_SFX_ENABLED, bool.TrueString), out audioActive);

        // The mute is applied only if the AudioManager is ready; otherwise only the button state
        // reflects the saved flag.
        if (AudioManager.instance.IsInitialized())
        {
            AudioManager.instance.MuteSounds(SoundType.VOICE, !audioActive);
            AudioManager.instance.MuteSounds(SoundType.SOUND, !audioActive);
        }

        // The Off overlay is shown when muted, while the On graphic stays active beneath it in
        // both states.
        audioButtonOff.gameObject.SetActive(!audioActive);
        audioButtonOn.gameObject.SetActive(true);
    }

    private void SetupMusicButton()
    {
        musicButton.onClick.Add(new EventDelegate(OnMusicButtonClick));

        bool.TryParse(PlayerPrefs.GetString(SETTINGS_BGM_ENABLED, bool.TrueString), out musicActive);

        if (AudioManager.instance.IsInitialized())
        {
            AudioManager.instance.MuteSounds(SoundType.MUSIC, !musicActive);
        }

        musicButtonOff.gameObject.SetActive(!musicActive);
        musicButtonOn.gameObject.SetActive(true);
    }

    private void SetupTextLinks()
    {
        tocButtonLabel.text = Localization.Localize("settings_menu_toc_button");
        tocButton.onClick.Add(new EventDelegate(OnTermsButtonClick));
        
        customerServiceButtonLabel.text = Localization.Localize("settings_menu_cs_button");
        customerServiceButton.onClick.Add(new EventDelegate(OnServiceButtonClick));
    }

    private void SetupMainMenuButton()
    {
        // In ClassicMode this button ends the game; in every other scene it returns to the main
        // menu.
        if (DataManager.Instance.CurrentScene != SceneMode.ClassicMode)
        {
            mainMenuButtonLabel.text = Localization.Localize("settings_menu_main_menu_button");
            mainMenuButton.onClick.Add(new EventDelegate(OnMainMenuClick));
        }
        else
        {
            mainMenuButtonLabel.text = Localization.Localize("settings_menu_end_game_button");
            mainMenuButton.onClick.Add(new EventDelegate(OnEndGameButtonClick));
        }

    }

    private void SetupFacebookButton()
    {
        // ClassicMode swaps the Facebook button for a back-to-game button. Other scenes hide
        // back-to-game and label the Facebook button by the current login state.
        if (DataManager.Instance.CurrentScene == SceneMode.ClassicMode)
        {
            facebookButton.gameObject.SetActive(false);

            backToGameButtonLabel.text = Localization.Localize("settings_menu_back_to_game_button");
            backToGameButton.onClick.Add(new EventDelegate(OnBackToGameButtonClick));
        }
        else
        {
            // change the current button text to match facebook status
            backToGameButton.gameObject.SetActive(false);
            facebookButton.onClick.Add(new EventDelegate(OnFacebookButtonClick));

            if (Facebook.Unity.FB.IsLoggedIn)
            {
                facebookButtonLabel.text = Localization.Localize("settings_menu_facebook_logout");
            }
            else
            {
                facebookButtonLabel.text = Localization.Localize("settings_menu_facebook_login");
            }
        }
    }

    /// <summary>
    /// A count of zero hides the badge. A positive count shows it with the number, but only if the
    /// count label is assigned.
    /// </summary>
    private void UpdateInboxNotification(int count)
    {
        if (notificationAlert != null && notificationAlert.gameObject != null)
        {
            if (count == 0)
            {
                notificationAlert.gameObject.SetActive(false);
            }
            else if (notificationAlert != null && inboxCountLabel != null)
            {
                notificationAlert.gameObject.SetActive(true);
                inboxCountLabel.text = count.ToString();
            }
        }
    }

    /// <summary>
    /// Routes the initial SDK state to the login or logout handler, so the button label matches
    /// once Facebook finishes initializing.
    /// </summary>
    void OnFacebookInitComplete(IEvent evt)
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            OnFacebookLoggedIn(evt);
        }
        else
        {
            OnFacebookLoggedOut(evt);
        }
    }
    void OnFacebookLoggedIn(IEvent evt)
    {
        facebookButtonLabel.text = Localization.Get("settings_menu_facebook_logout");

        FacebookLoggedInEvent eventInfo = evt as FacebookLoggedInEvent;

        // A new player whose login granted only the initial permissions is asked once for more;
        // clearing IsNewPlayer stops the prompt from repeating.
        if(eventInfo != null && DataManager.Instance.IsNewPlayer && eventInfo.InitialPermissionsOnly)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.FACEBOOK_PERMISSIONS);
            DataManager.Instance.IsNewPlayer = false;
        }
    }

    void OnFacebookLoggedOut(IEvent evt)
    {
        facebookButtonLabel.text = Localization.Get("settings_menu_facebook_login");
    }

    void OnFriendDataRetrieved(IEvent e)
    {
        Player player = DataManager.Instance.GetCurrentPlayer();

        if(e != null && e.GetEventType() == SlingoEventType.FRIEND_DATA_RETRIEVED)
        {
            // Uses the same once-per-run guard as SetupMessaging. It fires when friend data
            // arrives and does not check message retrieval or count.
            if(!hasCheckedMessages && player != null && player.showInbox && DataManager.Instance.IsCurrentSceneAMap())
            {
                AttemptToShowInbox();

                hasCheckedMessages = true;
            }
        }
    }

    void OnPopupCountChanged(IEvent e)
    {
        if (e != null && e.GetEventType() == SlingoEventType.POPUP_COUNT_CHANGE)
        {
            // A popup opening while the menu is closed hides the button. Any count change while
            // the menu is open, or a count of zero, clears the popup flag instead.
            if (((PopupCountChangeEvent)e).popupCount != 0 && !isMenuOn)
            {
                isMenuDisabledFromPopup = true;
                DisableMenuButton();
            }
            else
            {
                isMenuDisabledFromPopup = false;
                EnabledMenuButton();
            }
        }
    }

    private void OnSlingoStateChanged(IEvent evt)
    {
        string currentStateId = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
        // The button is hidden in InitState, ResultState and ExtraSpinState unless the menu is
        // already open; any other state clears the state flag.
        if ((currentStateId == "InitState" || currentStateId == "ResultState"
            || currentStateId == "ExtraSpinState") && !isMenuOn)
        {
            isMenuDisabledFromState = true;
            DisableMenuButton();
        }
        else
        {
            isMenuDisabledFromState = false;
            EnabledMenuButton();
        }
    }
    
    private void OnTutorialShown()
    {
        // A tutorial appearing closes an open menu first, then hides the button until
        // OnTutorialHidden.
        if(isMenuOn)
        {
            Toggle();
        }
        
        isMenuDisabledFromTutorial = true;
        DisableMenuButton();
    }

    private void OnTutorialHidden()
    {
        isMenuDisabledFromTutorial = false;
        EnabledMenuButton();
    }

    private void EnabledMenuButton()
    {
        // Showing requires every hide reason to be clear; for example, closing the last popup
        // during a tutorial leaves the button hidden.
        if (!isMenuDisabledFromPopup && !isMenuDisabledFromState && !isMenuDisabledFromTutorial && menuButton != null)
        {
            menuButton.gameObject.SetActive(true);
        }
    }

    private void DisableMenuButton()
    {
        if (menuButton != null)
        {
            menuButton.gameObject.SetActive(false);
        }
    }

    void OnAudioButtonClick()
    {
        // The mute argument is the pre-toggle value. When audioActive is true, both types are
        // muted, the flag becomes false, "False" is saved and the Off overlay is shown.
        AudioManager.instance.MuteSounds(SoundType.VOICE, audioActive);
        AudioManager.instance.MuteSounds(SoundType.SOUND, audioActive);

        audioActive = !audioActive;

        PlayerPrefs.SetString(SETTINGS_SFX_ENABLED, audioActive.ToString());
        PlayerPrefs.Save();

        audioButtonOff.gameObject.SetActive(!audioActive);
    }

    void OnEndGameButtonClick()
    {
        // Ending a game is only offered outside map scenes. It opens a quit confirmation set to
        // LEVEL_NO_HEARTS_LOSS when the heart cost is waived, and LEVEL otherwise.
        if (!DataManager.Instance.IsCurrentSceneAMap())
        {
            GameObject requestedObject = PopupManager.Instance.RequestPushDialog(DialogType.CONFIRM_QUIT);

            ConfirmQuitController quiteController = requestedObject.GetComponent<ConfirmQuitController>();

            QuitConfirmType quitType = QuitConfirmType.LEVEL;

            if(SlingoKingdom.instance.HeartCostOnCurrentGameWaived())
            {
                quitType = QuitConfirmType.LEVEL_NO_HEARTS_LOSS;
            }

            quiteController.Configure(quitType);
        }
    }

    void OnBackToGameButtonClick()
    {
        Toggle();
    }

    void OnMainMenuClick()
    {
        // On the title screen this just closes the menu; from any other scene it loads the title
        // screen.
        if (DataManager.Instance.CurrentScene != SceneMode.TitleScreenMode)
        {
            LoadingManager.SwitchToScene(SceneMode.TitleScreenMode);
        }
        else
        {
            Toggle();
        }
    }

    void OnServiceButtonClick()
    {
        SlingoConfig config = DataManager.Instance.GetSlingoConfig();
        Player player = DataManager.Instance.GetCurrentPlayer();

        if (config != null)
        {
            // Builds a support link with percent-encoded subject and body parameters. The subject
            // ends in (Id:<account id>[:<Facebook user id>]), and the body lines, separated by
            // %0A, give version, player ID, optional Facebook ID, mobile ID and device model.
            StringBuilder csUrlString = new StringBuilder(config.CustomerServiceUrl);

            csUrlString.Append("?subject=Slingo%20Adventure%20Customer%20Service%20(Id%3A");
            csUrlString.Append(WWW.EscapeURL(player.GetAccountData("id") as string).Replace("+", "%20"));

            if (Facebook.Unity.AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId))
            {
                csUrlString.Append("%3A");
                csUrlString.Append(WWW.EscapeURL(Facebook.Unity.AccessToken.CurrentAccessToken.UserId));
            }

            csUrlString.Append(")");

            csUrlString.Append("&body=Version%3A%20");
            // MobileData is indexed directly here, without the ContainsKey check used in Start.
            csUrlString.Append(WWW.EscapeURL((string)config.MobileData["buildVersion"]).Replace("+", "%20"));
            csUrlString.Append("%0APlayer%20ID%3A%20");
            csUrlString.Append(WWW.EscapeURL(player.GetAccountData("id") as string).Replace("+", "%20"));

            if (Facebook.Unity.AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(Facebook.Unity.AccessToken.CurrentAccessToken.UserId))
            {
                csUrlString.Append("%0AFacebook%20ID%3A%20");
                csUrlString.Append(WWW.EscapeURL(Facebook.Unity.AccessToken.CurrentAccessToken.UserId).Replace("+", "%20"));
            }

            csUrlString.Append("%0AMobile%20ID%3A%20");
            csUrlString.Append(WWW.EscapeURL(com.pellano.slingo.utils.SystemUtils.GetOrGeneratePersistentId()).Replace("+", "%20"));
            csUrlString.Append("%0AMake%2FModel%20of%20Device%3A%20");
            csUrlString.Append(WWW.EscapeURL(SystemInfo.deviceModel).Replace("+", "%20"));

            csUrlString.Append("%0APlease%20Do%20Not%20Delete");

            Debug.Log(csUrlString.ToString());

            Application.OpenURL(csUrlString.ToString());
        }
    }

    void OnTermsButtonClick()
    {
        SlingoConfig config = DataManager.Instance.GetSlingoConfig();

        if (config != null)
        {
            Application.OpenURL(config.TermsOfUseUrl);
        }
    }

    public void OnInputBlockerClick()
    {
        Toggle();
    }

    void OnMusicButtonClick()
    {
        AudioManager.instance.MuteSounds(SoundType.MUSIC, musicActive);

        musicActive = !musicActive;

        musicButtonOff.gameObject.SetActive(!musicActive);

        PlayerPrefs.SetString(SETTINGS_BGM_ENABLED, musicActive.ToString());
        PlayerPrefs.Save();
    }

    void OnFacebookButtonClick()
    {
        // Offline shows a notice; otherwise it starts a login or a logout depending on the current
        // state. The button label changes later, in the logged-in and logged-out handlers.
        if (!NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
        else if (!Facebook.Unity.FB.IsLoggedIn)
        {
            NetworkWrapper.Instance.CommenceFacebookLogin();
        }
        else
        {
            NetworkWrapper.Instance.CommenceFacebookLogout();
        }
    }

    public void OnInboxButtonClick()
    {
        AttemptToShowInbox();
    }

    /// <summary>
    /// Checks in order: offline shows a notice, not logged in asks to connect, missing user_friends
    /// permission asks for it. Otherwise zero messages open the gift dialog, and any other result,
    /// including a null list, opens the inbox.
    /// </summary>
    void AttemptToShowInbox()
    {
        if (!NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
        else
            if (!Facebook.Unity.FB.IsLoggedIn)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.CONNECT_TO_FACEBOOK);
        }
        else
        {
            Player player = DataManager.Instance.GetCurrentPlayer();

            if (!player.facebookData.IsPermissionGranted("user_friends"))
            {
                PopupManager.Instance.RequestPushDialog(DialogType.INBOX_PERMISSIONS);
            }
            else
            {
                IList<InboxMessageData> currentMessages = player.facebookData.GetCurrentMessages();

                if (currentMessages != null && currentMessages.Count == 0)
                {
                    PopupManager.Instance.RequestPush(GiftDialogController.prefabPath, true);
                }
                else
                {
                    PopupManager.Instance.RequestPush(InboxDialogController.prefabPath, true);
                }
            }
        }
    }

    private void OnFacebookMessagesChanged(IEvent e)
    {
        // Refreshes the badge on every message change; a count of zero hides it.
        IList<InboxMessageData> currentMessages = DataManager.Instance.GetCurrentPlayer().facebookData.GetCurrentMessages();
        
        if(currentMessages != null)
        {

            UpdateInboxNotification(currentMessages.Count);
        }
    }
}
