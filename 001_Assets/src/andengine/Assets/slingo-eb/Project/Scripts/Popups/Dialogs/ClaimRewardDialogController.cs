/*
 * Reward popup that can be filled in three ways: powerup inventory claims, fixed currency claims,
 * and time-reward ad claims that work out the gain from the player's current balance. It can also
 * show an expired-reward error view. Each configure call first hides every reward display and then
 * turns on the one that fits, and SetCaption builds the caption from the amount. When either
 * button dismisses the dialog, the stored claim data and BI source are used to send the matching
 * network claim, player data refreshes are blocked for five seconds, and a RewardClaimEvent is
 * raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using com.pellano.slingo.analytics;

public class ClaimRewardDialogController : BasePopup {
    public static string prefabPath = "Prefabs/Popups/ClaimRewardDialog";

    public UILabel title;
    public UILabel subtitle;
    public UILabel caption;
    public UIButton actionButton;
    public UILabel actionButtonLabel;

    public GameObject CoinRewardDisplay;   
    public GameObject SpinnerRewardDisplay;    
    public GameObject PUPRewardDisplay;    
    public GameObject RewardExpiredDisplay;
    
    public UILabel plusLabel;

    public UISprite powerupIconSprite;
    public UISprite powerupBGSprite;
    public Animator pupRewardAnimator;

    /// <summary>
    /// Only ConfigureForInventory sets this to a real claim type, so the powerup animation in
    /// OnFadeInComplete can run only after an inventory claim.
    /// </summary>
    string rewardClaimType = string.Empty;

    void Awake() 
    {
        PopupType = DialogType.CLAIM_REWARD;
        this.rewardClaimType = string.Empty;
    }

    void Start() 
    {
        actionButtonLabel.text = Localization.Get("reward_dialog_button_label");
        EventDelegate.Add(actionButton.onClick, OnActionButtonClick);        
    }

    protected override void OnFadeInComplete() {
        // On complete fade in, if it's a pup, we do a special animation 
        if (ClaimType.IsAPowerup(rewardClaimType) && pupRewardAnimator != null) {
            AudioManager.instance.Play("GSKDialogGiftPupAnim");
            pupRewardAnimator.SetTrigger("CollectTrigger");
        }

    }

    /// <summary>
    /// Configures for inventory.
    /// When claiming a powerup
    /// Dispatches an InventoryUpdatedExternalEvent 
    /// </summary>
    /// <param name="claimType">Claim type.</param>
    /// <param name="quantity">Quantity.</param>
    /// <param name="inventoryData">Inventory data.</param>
    /// <param name="biSource">Bi source.</param>
    public void ConfigureForInventory(string claimType, int quantity, Dictionary<string, object> inventoryData, string biSource="")
    {
        // Stored first so that OnFadeInComplete can later decide whether to play the powerup
        // animation.
        this.rewardClaimType = claimType;
        Configure();

        source = biSource;

        HideRewardDisplays();

        if (ClaimType.IsAPowerup(claimType))
        {
            title.text = Localization.Get("pup_reward_dialog_title");
            subtitle.text = Localization.Get("reward_dialog_caption");

            // Set up the caption.
            SetCaption(claimType, quantity);

            // Convert the claim type to a PowerupType and set the appropriate sign.
            PowerupType powerupType = this.GetPowerupTypeViaClaimType(claimType);
            // The type comes from Enum.Parse, so a claim type that names no PowerupType member
            // throws ArgumentException one line up. PUP_NONE leaves the display hidden and raises
            // neither event.
            if (powerupType != PowerupType.PUP_NONE)
            {
                string spriteBaseName = PowerupUtils.GetSpriteName(powerupType);
                powerupIconSprite.spriteName = spriteBaseName;
                
                string newBgSpriteName = PowerupUtils.GetBGName(powerupType);
                powerupBGSprite.spriteName = newBgSpriteName;

                PUPRewardDisplay.SetActive(true);

                // Both notifications fire only after a real powerup has been shown, and they pass
                // on the inventory data, the parsed type, the quantity and the BI source.
                EventDispatcher.TriggerEvent(new InventoryUpdatedExternalEvent(inventoryData));
                DrareVanManager.Instance.DispatchPowerupAddEvent((PowerupType)Enum.Parse(typeof(PowerupType), claimType), quantity, biSource);
            }
        }
    }

    /// <summary>
    /// Set by ConfigureForCurrency and ConfigureForTimeRewardAd, but never by ConfigureForInventory
    /// or ConfigureError. DismissLocal sends a claim only when it is non-null.
    /// </summary>
    Dictionary<string, object> ClaimData;
    /// <summary>
    /// BI source handed to the network call on dismissal; for currency updates, an empty value
    /// makes DismissLocal fall back to "shareId".
    /// </summary>
    string source;

	public void ConfigureForCurrency(string claimType, int claimAmount, Dictionary<string, object> claimData, string biSource = "")
    {	
        Configure();

        source = biSource;

        HideRewardDisplays();
        
        Player TempPlayer = DataManager.Instance.GetCurrentPlayer();

        ClaimData = claimData;

        // A claim type that is not a CurrencyType name maps to NONE, which matches no case, so the
        // title keeps its earlier text. HEARTS sets a title but turns on no display. The title is
        // set before SetCaption because its default branch appends title.text: for example, COINS
        // with 1500 gives "1,500 " followed by the coin title under en-US.
        switch (Enum.TryParse(claimType, out CurrencyType currencyType) ? currencyType : CurrencyType.NONE)
        {
            case CurrencyType.COINS:
                title.text = Localization.Get("coin_reward_dialog_title");
                CoinRewardDisplay.SetActive(true);
                break;
               
            case CurrencyType.PREMIUM_GOLD:
                title.text = Localization.Get("premium_reward_dialog_title");
                SpinnerRewardDisplay.SetActive(true);
                break;
                
            case CurrencyType.HEARTS:
                title.text = Localization.Get("heart_reward_dialog_title");
                break;
        }
        
        // format claim
        SetCaption(claimType, claimAmount);
        subtitle.text = Localization.Get("reward_dialog_caption");
    }

    public void ConfigureForTimeRewardAd(Dictionary<string, object> claimData, string biSource = "")
    {   
        Configure();

        source = biSource;
        
        HideRewardDisplays();

        Player TempPlayer = DataManager.Instance.GetCurrentPlayer();
        
        ClaimData = claimData;

        // Each claimData value is treated as a target balance, and only the part above the
        // player's current balance is shown. Example: COINS "1200" with 1000 coins held gives
        // amount 200.
        int amount = 0;
        foreach(KeyValuePair<string, object> kvp in claimData)
        {
            int tempAmount = 0;
            // A value that does not parse leaves tempAmount at 0.
            int.TryParse(kvp.Value.ToString(), out tempAmount);

            switch(Enum.TryParse(kvp.Key, out CurrencyType currencyType) ? currencyType : CurrencyType.NONE)
            {
                case CurrencyType.COINS:
                    if(tempAmount > TempPlayer.Coins)
                    {
                        amount = tempAmount - TempPlayer.Coins;
                        title.text = Localization.Get("coin_reward_dialog_title");
                        CoinRewardDisplay.SetActive(true);
                    }
                break;
               
                case CurrencyType.PREMIUM_GOLD:
                    if(tempAmount > TempPlayer.PremiumGold)
                    {
                        amount = tempAmount - TempPlayer.PremiumGold;
                        title.text = Localization.Get("premium_reward_dialog_title");
                        SpinnerRewardDisplay.SetActive(true);
                    }
                break;

                case CurrencyType.HEARTS:
                    if(tempAmount > TempPlayer.Hearts)
                    {
                        amount = tempAmount - TempPlayer.Hearts;
                        title.text = Localization.Get("heart_reward_dialog_title");
                    }
                    break;
            }
            // Called for every entry, including keys that are not currencies, so the caption and
            // plus label reflect the last entry iterated. If that entry shows no gain, amount
            // still holds the value from an earlier entry.
            SetCaption(kvp.Key, amount);
        }

        // format claim
        subtitle.text = Localization.Get("reward_dialog_caption");
    }
    
    /// <summary>
    /// Enum.Parse matches member names case-sensitively and throws ArgumentException when claimType
    /// names no PowerupType member.
    /// </summary>
    PowerupType GetPowerupTypeViaClaimType(string claimType)
    {
        PowerupType returnValue = (PowerupType)Enum.Parse(typeof(PowerupType), claimType);
        return returnValue;
    }

    /// <summary>
    /// Set the Caption and plus label field depending on the claim type,
    /// </summary>
    /// <param name="claimType">String representation of claim type</param>
    /// <param name="rewardValue">Amount the player is about to receive</param>
    private void SetCaption(string claimType, int rewardValue = 0)
    {
        // The n0 format adds group separators and no decimals, so 1500 gives "1,500x " under
        // en-US, while the plus label shows "+1500" without separators.
        string rewardValueString = string.Format("{0:n0}x ", rewardValue);
        plusLabel.text = "+" + rewardValue;

        // Each powerup claim type gets its localized powerup name. Any other type uses the default
        // branch, which repeats the current title text.
        switch (claimType)
        {
            case ClaimType.PUP_AUTO_DAUB:
                caption.text = rewardValueString + Localization.Get("pup_auto_daub_title");
                break;
            case ClaimType.PUP_BLOCKER_BREAKER:
                caption.text = rewardValueString + Localization.Get("pup_blocker_breaker_title");
                break;
            case ClaimType.PUP_NEXT_SPIN_JOKER:
                caption.text = rewardValueString + Localization.Get("pup_next_spin_joker_title");
                break;
            case ClaimType.PUP_POINT_MULTIPLIER:
                caption.text = rewardValueString + Localization.Get("pup_point_multiplier_title");
                break;
            case ClaimType.PUP_PREMIUM_VISION:
                caption.text = rewardValueString + Localization.Get("pup_premium_vision_title");
                break;
            case ClaimType.PUP_REEL_SPIN:
                caption.text = rewardValueString + Localization.Get("pup_reel_spin_title");
                break;
            case ClaimType.PUP_SUPER_JOKER:
                caption.text = rewardValueString + Localization.Get("pup_super_joker_title");
                break;
            default:
                caption.text = string.Format("{0:n0}", rewardValue) + " " + title.text;
                break;
        }
    }

    /// <summary>
    /// Hides all rewards displays, so there's a "blank slate"
    /// </summary>
    private void HideRewardDisplays()
    {
        CoinRewardDisplay.SetActive(false);
        SpinnerRewardDisplay.SetActive(false);
        PUPRewardDisplay.SetActive(false);
        RewardExpiredDisplay.SetActive(false);
    }
    
    /// <summary>
    /// Configures an error display, for example, if the client is claiming a reward that expired on the server.
    /// </summary>
    public void ConfigureError()
    {
        HideRewardDisplays();
        RewardExpiredDisplay.SetActive(true);

        title.text = Localization.Get("reward_dialog_expired_title");
        subtitle.text = string.Empty;
        // The offset is added to the current position, so each call moves the caption another 90
        // units down.
        caption.transform.localPosition += new Vector3(0, -90f, 0);
        caption.text = Localization.Get("reward_dialog_expired_caption");


        actionButton.gameObject.SetActive(false);
        actionButton.enabled = false;
    }

    /// <summary>
    /// Both buttons end in DismissLocal and differ only in the sound they play.
    /// </summary>
    private void OnActionButtonClick()
    {
        AudioManager.instance.Play("GSKDialogGenericAction");
        DismissLocal();
    }

    public override void OnClose()
    {
        AudioManager.instance.Play("GSKGenericClick");
        DismissLocal();
    }

    private void DismissLocal()
    {
        // ClaimData stays null unless a currency or ad configure call has run on this instance;
        // when it is null, the dialog only dismisses.
        if (ClaimData != null)
        {
            // Entries with a placementType key are ad placements: only COIN_STORE is claimed, and
            // other placements send nothing. Without the key, the whole dictionary goes to
            // UpdatePlayerCurrency.
            if (ClaimData.ContainsKey("placementType"))
            {
                string type = Convert.ToString(ClaimData["placementType"]);

                if (type == ClaimAdPlacementType.COIN_STORE.ToString())
                {
                    NetworkWrapper.Instance.ClaimAdReward(ClaimAdPlacementType.COIN_STORE, source);
                }
            }
            else
            {
                string bi_source = "shareId";

                if (source != string.Empty)
                {
                    bi_source = source;
                }

                NetworkWrapper.Instance.UpdatePlayerCurrency(ClaimData, bi_source);
            }
        }

        StartCoroutine(Dismiss());
        // Blocks player data until five seconds after the predicted real time; for example, 1000
        // gives 1005.
        NetworkWrapper.Instance.BlockPlayerDataUntilTime(TimeUtils.PredictedRealTimeSecs() + 5);
        EventDispatcher.TriggerEvent(new RewardClaimEvent());
    }

}
