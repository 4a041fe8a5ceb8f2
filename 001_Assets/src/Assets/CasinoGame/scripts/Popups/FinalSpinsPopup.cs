/*
 * Shows the out-of-spins offer at the end of a game: two paid spin bundles, a free option used
 * during the tutorial, and an optional rewarded video. Start picks the tutorial or buy layout,
 * sets the labels, and decides whether the video panel appears. That decision uses server config,
 * an optional Swrve override, ad availability and player state. Choices are raised as events
 * rather than granted here. The popup dismisses itself when EXTRA_SPINS_EXIT arrives, and the
 * video reward path raises that event too. Every choice locks all buttons first, so no second
 * choice can be made while the first is handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;

public class FinalSpinsPopup : BasePopup
{
	internal class TutorialStep
	{
		/// <summary>
		/// Tutorial frame id at which Start switches the popup into its free-spins tutorial layout.
		/// </summary>
		public const string COLLECT_FREE_SPINNERS = "Step61";
	}

	public const string prefabPath = "Prefabs/Popups/FinalSpins";
	
	public UIButton optionABtn;
	public UIButton optionBBtn;
	public UIButton freeBtn;
    public GameObject buyPanel;
    public GameObject freePanel;
    public GameObject closeButtonContainer;
    
    public UILabel subtitle;
    public UILabel title;
    public UILabel ButtonALabel;
    public UILabel ButtonBLabel;

    public UILabel RewardedVideoAwardLabel;
    public GameObject RewardedVideoPanel;
    public UIButton RewardedVideoButton;

    /// <summary>
    /// Rewarded-video settings. The initializers hold only until ConfigureRewardedVideo overwrites
    /// them from server config and, when Swrve is in charge, from Swrve.
    /// </summary>
    private bool FinalSpinsRewardedVideoEnabled;
    private int NumSpinnersAwardedFromVideo = 1;
    private int MaxVideosPerLevel = 5;
    private int StartingLevel = 30;

    /// <summary>
    /// Hooks the four fixed buttons and EXTRA_SPINS_EXIT, and RemoveEventListeners undoes the same
    /// set. The rewarded-video button is hooked separately in InitializeRewardedVideoPanel.
    /// </summary>
    protected override void AddEventListeners()
    {
        EventDelegate.Add(closeButton.onClick, OnClose);
        EventDelegate.Add(optionABtn.onClick, OnOptionASelected);
        EventDelegate.Add(optionBBtn.onClick, OnOptionBSelected);
        EventDelegate.Add(freeBtn.onClick, OnFreeSelected);
        
        EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_EXIT, OnExtraSpinsExit);
        
        base.AddEventListeners();        
    }

    protected override void RemoveEventListeners()
    {
        EventDelegate.Remove(closeButton.onClick, OnClose);
        EventDelegate.Remove(optionABtn.onClick, OnOptionASelected);
        EventDelegate.Remove(optionBBtn.onClick, OnOptionBSelected);
        EventDelegate.Remove(freeBtn.onClick, OnFreeSelected);
        
        EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_EXIT, OnExtraSpinsExit);
        base.RemoveEventListeners();
    }
	
	private void Start ()
	{
        // Registers a tweak trigger that runs the video click handler directly, even when the
        // panel is hidden. The handler still checks ad availability first.
        TelmeVan.Development.MCM.Tweaks.RegisterTweakTrigger("showFinalSpinsRewardedVideo", delegate(string x)
        {
            OnRewardedVideoButtonClick();
        });

        base.Configure();

        // The flag is true when the current tutorial frame is the collect-free-spinners step. A
        // missing manager or tutorial leaves the normal buy layout.
        bool isFinalSpinsTutorialCompleted = false;
        if (TutorialManager.Instance != null)
        {
            TutorialData currentTutorial = TutorialManager.Instance.GetCurrentTutorial();
            if (currentTutorial != null)
            {
                if (currentTutorial.frame == TutorialStep.COLLECT_FREE_SPINNERS)
                {
                    isFinalSpinsTutorialCompleted = true;
                }
            }
        }

        if (isFinalSpinsTutorialCompleted)
        {
            SetTutorialModeActive(true);
        }
        else
        {
            SetTutorialModeActive(false);
        }
        
        AudioManager.instance.Play("GSKExtraSpinDialog");
        // The bundle sizes shown are fixed at 5 and 10, apart from GetNumSpinsOptionA/B, which
        // supply the counts sent when a bundle is chosen.
        ButtonALabel.text = 5.ToString();
        ButtonBLabel.text = 10.ToString();

        if (ConfigureRewardedVideo())
        {
            InitializeRewardedVideoPanel();
        }
        else
        {
            RewardedVideoPanel.SetActive(false);
        }

        // Buttons start enabled, including the video button even when its panel is hidden.
        EnableButtons();
    }

    /// <summary>
    /// Returns true only when the device is online, RV_FINAL_SPINS_ENABLED is set, a LAST_SPINS ad
    /// is ready, the loaded settings enable the feature, the player has reached StartingLevel and
    /// IsFirstTimeBuyer is true. Loading the settings and writing the award label happen along the
    /// way, before the ad check.
    /// </summary>
    private bool ConfigureRewardedVideo()
    {
        ServerConfig config = DataManager.Instance.serverConfig;
        string stringKey2 = ServerConfigEnum.RV_FINAL_SPINS_ENABLED.ToString();
        if (!NetworkWrapper.Instance.IsOnline)
        {
            return false;
        }
        if (config.GetValue<bool>(ServerConfigEnum.RV_FINAL_SPINS_ENABLED.ToString(), false))
        {
            GetRewardedVideoServerValues();

            // Swrve values replace the server ones only when the Swrve resource says
            // useGameServerConfiguration is false. With no Swrve instance the server values stand.
            if (SwrveComponent.Instance != null && !SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute("final_spins_rewarded_video", "useGameServerConfiguration", true))
            {
                GetRewardedVideoSwrveValues();
            }

            // Pluralises the award: 1 gives "+1\nSpin" and 3 gives "+3\nSpins". A value of 0 also
            // takes the plural form.
            RewardedVideoAwardLabel.text = NumSpinnersAwardedFromVideo != 1 ?
                string.Format("+{0}\nSpins", NumSpinnersAwardedFromVideo) : "+1\nSpin";

            if (RewardAdsManager.Instance.IsRewardVideoAvailable(RewardAdPlacementType.LAST_SPINS))
            {
                // Both sides are shifted down by one, so the test amounts to the reached level
                // number being at least StartingLevel. With StartingLevel 30, reached level 30
                // gives 29 >= 29 and passes, while level 29 fails. The Swrve default of
                // int.MaxValue never passes.
                int level = DataManager.Instance.GetLevelIdAsInt(SlingoKingdom.instance.currentPlayer.MaximumLevelIdReached) - 1;

                bool isAtorAboveStartingLevel = level >= StartingLevel - 1;
                bool isPayer = DataManager.Instance.GetCurrentPlayer().IsFirstTimeBuyer;

                if (FinalSpinsRewardedVideoEnabled)
                {
                    if (isAtorAboveStartingLevel)
                    {
                        if (isPayer)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Server defaults match the field initializers: feature off, 5 videos, starting level 30 and 1
    /// spin.
    /// </summary>
    private void GetRewardedVideoServerValues()
    {
        ServerConfig config = DataManager.Instance.serverConfig;

        FinalSpinsRewardedVideoEnabled = config.GetValue(ServerConfigEnum.RV_FINAL_SPINS_ENABLED.ToString(), false);
        MaxVideosPerLevel = config.GetValue(ServerConfigEnum.RV_FINAL_SPINS_MAX_PER_LEVEL.ToString(), 5);
        StartingLevel = config.GetValue(ServerConfigEnum.RV_FINAL_SPINS_STARTING_LEVEL.ToString(), 30);
        NumSpinnersAwardedFromVideo = config.GetValue(ServerConfigEnum.RV_FINAL_SPINS_REWARD.ToString(), 1);
    }

    /// <summary>
    /// Swrve defaults are feature off, 0 videos, starting level int.MaxValue and 0 spins, so a
    /// missing resource keeps the video hidden.
    /// </summary>
    private void GetRewardedVideoSwrveValues()
    {
        Swrve.ResourceManager.SwrveResourceManager resources = SwrveComponent.Instance.SDK.ResourceManager;

        FinalSpinsRewardedVideoEnabled = resources.GetResourceAttribute("final_spins_rewarded_video", "featureEnabled", false);
        MaxVideosPerLevel = resources.GetResourceAttribute("final_spins_rewarded_video", "maxVideosPerLevel", 0);
        StartingLevel = resources.GetResourceAttribute("final_spins_rewarded_video", "startingLevel", int.MaxValue);
        NumSpinnersAwardedFromVideo = resources.GetResourceAttribute(
            "final_spins_rewarded_video", "spinsAwardedPerVideo", 0);
    }

    private void InitializeRewardedVideoPanel()
    {
        RewardedVideoPanel.SetActive(true);
        // This listener is added only here, so it exists only when the panel is shown.
        // RemoveEventListeners does not remove it.
        EventDelegate.Add(RewardedVideoButton.onClick, OnRewardedVideoButtonClick);
    }
	
	/// <summary>
	/// Declining ends the game: the buttons are locked and the base close runs. EndGame then plays
	/// the out-of-spins sounds, starts the dismiss and raises GameOverEvent for the current game.
	/// </summary>
	override public void OnClose()
	{
        DisableButtons();

		base.OnClose();
		EndGame();
	}
	
	void EndGame()
	{
        AudioManager.instance.Play("GSKGenericClick");
        AudioManager.instance.Play("GSKOutOfSpins");
        
        StartCoroutine(Dismiss());
        EventDispatcher.TriggerEvent (new GameOverEvent(SlingoKingdom.instance.currentGame));
	}

    /// <summary>
    /// Tutorial mode shows only the free panel and hides the buy panel and close button. It also
    /// forces the full-card subtitle through SetPointsToGo(0).
    /// </summary>
    public void SetTutorialModeActive(bool active)
    {
        freePanel.gameObject.SetActive(active);
        closeButtonContainer.gameObject.SetActive(!active);
        buyPanel.gameObject.SetActive(!active);

        if (active)
        {
            SetPointsToGo(0);
        }
    }
    
    public void SetTitle(string msg)
    {
        title.text = msg;
    }
    
    public void SetSubTitle(string msg)
    {
        subtitle.text = msg;
    }

    public void SetPointsToGo(int pointsToGo)
    {
        // Positive counts use the points-remaining format with N0 grouping, so 12500 shows as
        // 12,500 under an English culture. Zero or a negative count shows the full-card text.
        if (pointsToGo > 0)
        {
            string msg = string.Format(Localization.Get("final_spins_subtitle_pts_remaining"), pointsToGo.ToString("N0"));
            subtitle.text = msg;
        }
        else
        {
            subtitle.text = Localization.Get("final_spins_subtitle_full_card");
        }
    }
	
	void OnOptionASelected()
    {
        AudioManager.instance.Play("GSKExtraSpinDialogBuy");
        DisableButtons();
        
        // The option A spin count comes from the current game data. The popup does not dismiss
        // here; it waits for EXTRA_SPINS_EXIT.
        EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_OPTION_A, SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionA()));

        // During the tutorial, choosing option A also moves the tutorial on.
        if(TutorialManager.Instance.IsTutorialConstructed)
        {
            TutorialManager.Instance.PlayNextTutorial();
        }
    }
    
    void OnOptionBSelected()
    {
        AudioManager.instance.Play("GSKExtraSpinDialogBuy");
        DisableButtons();

        EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_OPTION_B, SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionB()));
    }
    
    void OnFreeSelected()
    {
        AudioManager.instance.Play("GSKExtraSpinDialogBuy");
        DisableButtons();

        // In the tutorial the free choice raises the same option A event and adds 5 premium gold
        // tagged "tutorial". It then unhooks the free button so it cannot fire again. Outside the
        // tutorial this choice only dismisses the popup.
        if(TutorialManager.Instance.IsTutorialConstructed)
        {
            EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_OPTION_A, SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionA()));

            DataManager.Instance.AddPremiumGold(5, "tutorial");
            EventDelegate.Remove(freeBtn.onClick, OnFreeSelected);
            TutorialManager.Instance.PlayNextTutorial();
        }

        StartCoroutine(Dismiss());
    }

    private void DisableButtons()
    {
        optionABtn.isEnabled = false;
        optionBBtn.isEnabled = false;
        closeButton.isEnabled = false;
        freeBtn.isEnabled = false;
        RewardedVideoButton.isEnabled = false;
    }

    private void EnableButtons()
    {
        optionABtn.isEnabled = true;
        optionBBtn.isEnabled = true;
        closeButton.isEnabled = true;
        freeBtn.isEnabled = true;
        RewardedVideoButton.isEnabled = true;
    }

    /// <summary>
    /// Re-enables every button for callers that hand control back to this popup.
    /// </summary>
    public void Focus()
    {
        EnableButtons();
    }
    
    /// <summary>
    /// Dismisses on EXTRA_SPINS_EXIT from any source, including the one OnRewardClaim raises.
    /// </summary>
    void OnExtraSpinsExit(IEvent evt)
    {
        StartCoroutine(Dismiss());
    }

    private IEnumerator EnableButtonsAfterDelay(float sec)
    {
        yield return new WaitForSeconds(sec);
        EnableButtons();
    }

    private void OnRewardedVideoButtonClick()
    {
        // The claim listeners are added per attempt and removed by whichever of OnRewardClaim or
        // OnRewardClaimCanceled fires. The buttons unlock after 2 seconds whatever the ad outcome,
        // and a claim locks them again.
        if (RewardAdsManager.Instance.IsRewardVideoAvailable(RewardAdPlacementType.LAST_SPINS))
        {
            EventDispatcher.AddListener(SlingoEventType.REWARD_CLAIM, OnRewardClaim);
            EventDispatcher.AddListener(SlingoEventType.REWARD_CLAIM_CANCELED, OnRewardClaimCanceled);

            RewardAdsManager.Instance.ShowRewardVideo(RewardAdPlacementType.LAST_SPINS, "rewarded_video_final_spins");

            DisableButtons();
            StartCoroutine(EnableButtonsAfterDelay(2.0f));
        }
    }

    /// <summary>
    /// Spawns NumSpinnersAwardedFromVideo spinners, then raises EXTRA_SPINS_EXIT with 0 so this
    /// popup dismisses through OnExtraSpinsExit.
    /// </summary>
    private void OnRewardClaim(IEvent evt)
    {
        DisableButtons();

        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM, OnRewardClaim);
        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM_CANCELED, OnRewardClaimCanceled);

        DrareVanManager.Instance.CustomEvent("final_spins_reward_claimed", "ui", "final_spins_reward_claimed", string.Empty);

        EventDispatcher.TriggerEvent(new SpawnSpinnersEvent(NumSpinnersAwardedFromVideo));
        EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_EXIT, 0));
    }

    private void OnRewardClaimCanceled(IEvent evt)
    {
        EnableButtons();

        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM, OnRewardClaim);
        EventDispatcher.RemoveListener(SlingoEventType.REWARD_CLAIM_CANCELED, OnRewardClaimCanceled);

        DrareVanManager.Instance.CustomEvent("final_spins_reward_canceled", "ui", "final_spins_reward_canceled", string.Empty);
    }
}
