/*
 * Map-screen powerup icon driven by a small state machine. UpdateView recomputes the state from
 * the locked, equipped and stock values. Each state has enter and exit actions that show or hide
 * the add, quantity, checkmark and count widgets, and that dim and shrink the sprite and backings.
 * ChangeState runs the old exit before the new enter and skips both when nothing changed.
 * Initialize must run before any view update because it builds the state table. Setting Premium or
 * Disabled, or toggling Equipped, refreshes the view at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerupIconMap : PowerupIcon {

    // Fields *****************************************************************

    public GameObject QuantityIcon;
    public GameObject Checkmark;

    private UIButton Button;
    private StateId CurrentStateId;
    /// <summary>
    /// Holds every state except NONE, which only marks that no state has been entered yet.
    /// </summary>
    private Dictionary<StateId, PowerupIconState> States;
    private int PowerupTypeModifier;

    // Inner Classes **********************************************************

    private class Tint {
        public static readonly Color NONE = Color.white;
        /// <summary>
        /// 70% grey, multiplied into the backing colours to dim them while equipped or locked.
        /// </summary>
        public static readonly Color DARK = new Color(0.7f, 0.7f, 0.7f);
    }

    private class Scale {
        public static readonly Vector3 FULL = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// Shrinks x and y to 90% and leaves z unchanged.
        /// </summary>
        public static readonly Vector3 REDUCED = new Vector3(0.9f, 0.9f, 1f);
    }

    private class PowerupIconState {

        // Constructors *******************************************************

        public PowerupIconState(Action onEnter, Action onExit) {
            OnEnter = onEnter;
            OnExit = onExit;
        }

        // Properties *********************************************************

        public Action OnEnter { get; private set; }
        public Action OnExit { get; private set; }
    }

    // Enums ******************************************************************

    private enum StateId {
        NONE,
        PURCHASABLE,
        EQUIPPABLE,
        EQUIPPED,
        LOCKED
    }

    // Properties *************************************************************

    public bool Equipped { get; private set; }

    public void ToggleEquipped() {
        Equipped = !Equipped;
        UpdateView();
    }

    protected bool premium;
    public bool Premium {
        get { return premium; }
        set {
            premium = value;
            UpdateView();
        }
    }

    protected bool disabled;
    public bool Disabled {
        get { return disabled; }
        set {
            disabled = value;
            UpdateView();
        }
    }

    // Methods ****************************************************************

    protected override void OnAwake() {
        base.OnAwake();

        // remove this component if we have a game kingdom
        if (SlingoKingdom.instance != null)
            GameObject.Destroy(GetComponent<PowerupIconMap>());
    }

    protected override void OnStart() {
        base.OnStart();
        Button = GetComponent<UIButton>();
    }

    /// <summary>
    /// The type and modifier are stored so OnExitLocked can restore the real sprite. The state
    /// table is built before UpdateView enters the first state.
    /// </summary>
    public void Initialize(PowerupType powerupType, int powerupTypeModifier = 0, int forceQuantity = -1) {
        PowerupType = powerupType;
        PowerupTypeModifier = powerupTypeModifier;
        ForceQuantity = forceQuantity;
        SetSprite(powerupType, powerupTypeModifier);
        InitializeStates();

        // -1 means no forced quantity, so the stock keeps the base icon's value.
        if (forceQuantity != -1) {
            Stock = forceQuantity;
        }
        UpdateView();
    }

    private void InitializeStates() {
        States = new Dictionary<StateId, PowerupIconState> {
            { StateId.PURCHASABLE, new PowerupIconState(OnEnterPurchasable, OnExitPurchasable) },
            { StateId.EQUIPPABLE, new PowerupIconState(OnEnterEquippable, OnExitEquippable) },
            { StateId.EQUIPPED, new PowerupIconState(OnEnterEquipped, OnExitEquipped) },
            { StateId.LOCKED, new PowerupIconState(OnEnterLocked, OnExitLocked) }            
        };
    }

    private void OnEnterPurchasable() {
        // With no stock the add icon takes the place of the quantity badge.
        AddIcon.gameObject.SetActive(true);
        QuantityIcon.SetActive(false);
    }

    private void OnExitPurchasable() {
        AddIcon.gameObject.SetActive(false);
        QuantityIcon.SetActive(true);
    }

    private void OnEnterEquippable() {
        AddIcon.gameObject.SetActive(false);
        QuantityIcon.SetActive(true);
        Checkmark.SetActive(false);
        instanceLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reverses only the add and quantity changes; the checkmark and count label keep whatever
    /// OnEnterEquippable set.
    /// </summary>
    private void OnExitEquippable() {
        AddIcon.gameObject.SetActive(true);
        QuantityIcon.SetActive(false);
    }

    /// <summary>
    /// The sprite drops to 0.8 alpha, everything shrinks to 90%, the checkmark shows and the count
    /// hides; the slot sound plays on every entry.
    /// </summary>
    private void OnEnterEquipped() {
        AudioManager.instance.Play("GSKPwrupAddToSlot");
        PowerupSprite.alpha = 0.8f;
        PowerupSprite.transform.localScale = Scale.REDUCED;
        AllBackings.localScale = Scale.REDUCED;
        BackingStandard.color = Tint.DARK;
        BackingFree.color = Tint.DARK;
        BackingPremium.color = Tint.DARK;
        AddIcon.gameObject.SetActive(false);
        QuantityIcon.SetActive(true);
        Checkmark.SetActive(true);
        instanceLabel.gameObject.SetActive(false);
    }

    private void OnExitEquipped() {
        AudioManager.instance.Play("GSKPwrupRemoveFromSlot");
        PowerupSprite.alpha = 1f;
        PowerupSprite.transform.localScale = Scale.FULL;
        AllBackings.localScale = Scale.FULL;
        BackingStandard.color = Tint.NONE;
        BackingFree.color = Tint.NONE;
        BackingPremium.color = Tint.NONE;
        Checkmark.SetActive(false);
        instanceLabel.gameObject.SetActive(true);
    }

    private void OnEnterLocked() {
        PowerupSprite.alpha = 0.8f;
        PowerupSprite.transform.localScale = Scale.REDUCED;
        AllBackings.localScale = Scale.REDUCED;
        BackingStandard.color = Tint.DARK;
        BackingFree.color = Tint.DARK;
        BackingPremium.color = Tint.DARK;
        AddIcon.gameObject.SetActive(false);
        QuantityIcon.SetActive(false);
        PowerupSprite.alpha = 0.8f;
        // Shows the locked sprite in place of the real one until OnExitLocked sets it back from
        // the stored type and modifier.
        SetSprite(PowerupType.PUP_LOCKED, 0);
    }

    private void OnExitLocked() {
        PowerupSprite.alpha = 1f;
        PowerupSprite.transform.localScale = Scale.FULL;
        AllBackings.localScale = Scale.FULL;
        BackingStandard.color = Tint.NONE;
        BackingFree.color = Tint.NONE;
        BackingPremium.color = Tint.NONE;
        PowerupSprite.alpha = 1f;
        SetSprite(PowerupType, PowerupTypeModifier);
    }

    public override void UpdateView() {
        // Precedence is locked, then equipped, then stock. An unlocked, unequipped icon with stock
        // 3 becomes EQUIPPABLE, and with stock 0 it becomes PURCHASABLE.
        StateId nextStateId = StateId.NONE;
        if (locked) {
            nextStateId = StateId.LOCKED;
        }
        else if (Equipped) {
            nextStateId = StateId.EQUIPPED;
        }
        else if (stock > 0) {
            nextStateId = StateId.EQUIPPABLE;
        }
        else {
            nextStateId = StateId.PURCHASABLE;
        }
        ChangeState(nextStateId);

        // figure out whether or not we need to show featured borders
        bool showRibbon = Featured && CurrentStateId != StateId.LOCKED && !disabled;

        // Featured Ribbons:
        FeaturedRibbon.SetActive(showRibbon);

        // Show correct backing
        if (PowerupType == PowerupType.PUP_FIREWORKS_BOX) {
            // Only PUP_FIREWORKS_BOX uses the free backing; every other type, the premium
            // fireworks box included, goes by the Premium flag.
            BackingFree.gameObject.SetActive(true);
            BackingPremium.gameObject.SetActive(false);
            BackingStandard.gameObject.SetActive(false);
        }
        else if (Premium) {
            BackingFree.gameObject.SetActive(false);
            BackingPremium.gameObject.SetActive(true);
            BackingStandard.gameObject.SetActive(false);
        }
        else {
            BackingFree.gameObject.SetActive(false);
            BackingPremium.gameObject.SetActive(false);
            BackingStandard.gameObject.SetActive(true);
        }
    }

    private void ChangeState(StateId nextStateId) {
        // if the state hasn't actually changed, then we don't
        // need to execute the on leave, on enter code for that state
        if (nextStateId == CurrentStateId) return;

        // Only execute the exit action if CurrentStateId has been assigned
        if (CurrentStateId != StateId.NONE)
            States[CurrentStateId].OnExit();

        // set the new state id
        CurrentStateId = nextStateId;
        
        // Call the on-enter behavior for the current state
        States[CurrentStateId].OnEnter();
    }

    /// <summary>
    /// Clicks are blocked while locked or disabled.
    /// </summary>
    protected override bool AreClicksAllowed() {
        bool allowed = true;
        if (locked || Disabled) {
            allowed = false;
        }
        return allowed;
    }

    protected override void OnBurstSequenceComplete() {
        BurstIsPlaying = false;
        
        // Resets the backing scale, then equips the icon if it is not already equipped; entering
        // EQUIPPED shrinks the backings to 90% again.
        AllBackings.localScale = Vector3.one;

        if(!Equipped)
            ToggleEquipped();
    }    
}
