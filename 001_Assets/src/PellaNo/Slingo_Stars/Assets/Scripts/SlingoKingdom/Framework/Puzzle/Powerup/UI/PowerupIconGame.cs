/*
 * Drives one powerup button during play. Initialize binds the button to fixed child objects of its
 * prefab, resets its look, and subscribes to its Powerup's events and to the global
 * GAME_STATE_CHANGED and GAMEPLAY_OVER events. Event handlers work out a PowerupIconGameState,
 * either directly or through DetermineIconState. SetState stores that state and calls UpdateView,
 * which turns the state into sprite, colour, alpha, counter and add-icon visibility. The hidden,
 * locked and disabledOverrideActive flags sit on top of iconState in UpdateView, and
 * AreClicksAllowed reads the same fields to decide whether a tap is allowed. Destroy must run
 * while powerup is still set, because both unsubscribe methods dereference it.
 */
using UnityEngine;
using DG.Tweening;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;

//--------------------------------------------------------------------------------------------------------------
public class PowerupIconGame : PowerupIcon
{
    //--------------------------------------------------------------------------------------------------------------
    #region - references

    private UISprite                                bgIcon              = null; 
    /// <summary>
    /// Bound from the "TouchParticle" child in BindScriptToPrefab and played for tap feedback and
    /// when unlock mode is switched on.
    /// </summary>
    private ParticleSystem                          TouchParticle       = null;
    /// <summary>
    /// BindScriptToPrefab overwrites any value set in the inspector. Show/HideInstanceCounter
    /// toggle this container, not the counter widget, so the number, counter and checkmark under it
    /// appear and disappear together.
    /// </summary>
    public  GameObject                              InstanceCounterContainer = null;
    /// <summary>
    /// Show/HideInstanceCounter test this for presence. UpdateView sets its alpha to the full or
    /// disabled value.
    /// </summary>
    public  UIWidget                                instanceCounter     = null;
    /// <summary>
    /// Holds the named tweeners that OnPowerupBegin and OnPowerupEnd look up by id and restart.
    /// </summary>
    public HOTweenComponent bgIconTween = null;
   
    #endregion

    //--------------------------------------------------------------------------------------------------------------
    #region - properties

    private UIPanel pupUIPanel;
    /// <summary>
    /// The panel uses depth 5 by default, at Initialize and after SetToForeground(false). It uses
    /// 1190 while SetToForeground(true) is in effect.
    /// </summary>
    int originalDepth = 5;
    int foregroundDepth = 1190;
    
    //NEW Priority
    private bool    unlockModeActive    = false;

    //App is foring behind or not
    private bool    foregrounded        = false;

    /// <summary>
    /// While true, UpdateView draws the grey disabled look whatever iconState is, and
    /// AreClicksAllowed refuses taps. Only SetDisabledOverrideActive changes it; OnGameplayOver
    /// sets it to true through that method.
    /// </summary>
    private bool    disabledOverrideActive = false;

    /// <summary>
    /// Initialize resets this to false; nothing else in this class reads it.
    /// </summary>
    public bool activeOnDaub { get; set; }

    /// <summary>
    /// Starts at DISABLED. It is changed only through SetState, so every change is followed by a
    /// redraw.
    /// </summary>
    protected PowerupIconGameState  iconState   = PowerupIconGameState.DISABLED;
    /// <summary>
    /// Assigned from outside this class. OnPowerupBegin, End and Cancel show or hide it and use the
    /// BoosterCountdownController on it.
    /// </summary>
    public GameObject BoosterCountdown = null;

    /// <summary>
    /// Initialize writes this backing field directly, which bypasses the setter, so no
    /// OnChangeState message is sent then.
    /// </summary>
    protected PowerupBgStateType    bgState     = PowerupBgStateType.ENABLED;
    public PowerupBgStateType       BgState
    {
        get { return bgState; }
        set
        {
            // The setter only acts when the value really changes. It sends the new state's name,
            // for example "ENABLED", to the components on the background sprite's object.
            // DontRequireReceiver means nothing fails if no component handles OnChangeState.
            if (bgState != value)
            {
                bgState = value;
                bgIcon.SendMessage( "OnChangeState", bgState.ToString(),SendMessageOptions.DontRequireReceiver );
            }
        }
    }

    protected Powerup powerup;
    public Powerup Powerup
    {
        get { return powerup; }
        set { powerup = value; }
    }

    /// <summary>
    /// Initialize captures this from PowerupSprite, and UpdateView restores it whenever it draws a
    /// non-disabled look.
    /// </summary>
    Color originalColor;
    /// <summary>
    /// UpdateView shows PowerupSprite only while this is false.
    /// </summary>
    protected bool hasExternalIcon = false;
    /// <summary>
    /// Applied together with disabledAlpha (0.5) in UpdateView's disabled branch. originalAlpha (1)
    /// brings the counter and add icon back to full opacity.
    /// </summary>
    Color disabledColor = Color.grey;
    float disabledAlpha = 0.5f;
    float originalAlpha = 1.0f; 

    #endregion
    
    //--------------------------------------------------------------------------------------------------------------
    protected void AddStateChangeListeners()
    {
        // Powerups of the locked placeholder type never listen for game-state changes.
        // RemoveStateChangeListeners uses the same test, so adds and removes stay paired as long
        // as powerup.Type does not change in between.
        if( powerup.Type != PowerupType.PUP_LOCKED )
        {
            EventDispatcher.AddListener(SlingoEventType.GAME_STATE_CHANGED,  OnSlingoStateChanged);
            EventDispatcher.AddListener(SlingoEventType.GAMEPLAY_OVER,       OnGameplayOver);
        }
    }
    
    protected void RemoveStateChangeListeners()
    {
        if( powerup.Type != PowerupType.PUP_LOCKED )
        {
            EventDispatcher.RemoveListener(SlingoEventType.GAME_STATE_CHANGED,  OnSlingoStateChanged);
            EventDispatcher.RemoveListener(SlingoEventType.GAMEPLAY_OVER,       OnGameplayOver);
        }
    }

    // Called from Daubable or PowerupQueue when a non-clickable powerup has been marked/daubed and its state must be disabled
    public void SetDisabledOverrideActive( bool active )
    {
        // Redraws directly instead of going through SetState, because the override is not part of
        // iconState and SetState does nothing when the state is unchanged.
        disabledOverrideActive = active;
        UpdateView();
    }
    
    protected virtual void OnSlingoStateChanged( IEvent evt )
    {
        // Chooses by the state machine's current state id string. Any state not listed leaves the
        // icon as it is.
        switch( SlingoKingdom.instance.GameStateMachine.CurrentStateId )
        {
            case "PreSpinState":
                // In PreSpinState, a powerup that is inactive and has no instances goes IDLE, so
                // its add icon can be tapped. A disabled powerup that has become usable again also
                // returns to IDLE. In every other case the state is kept.
                if( powerup.InstanceCount == 0 && !(powerup.isActive()) )
                {
                    SetState( PowerupIconGameState.IDLE );
                }
                else if( IsIconDisabled() && powerup.IsUseable() )
                {
                    SetState( PowerupIconGameState.IDLE );
                }
                break;

            case "ResultState":
            case "ExtraSpinState":
                // After a result or an extra spin, any powerup that is not active is greyed out;
                // active ones keep their current state.
                if( !powerup.isActive()  )
                { 
                    SetState( PowerupIconGameState.DISABLED );
                }
                break;
        }
    }

    //--------------------------------------------------------------------------------------------------------------
    #region - Icon Initialization
    
    private void BindScriptToPrefab()
    {
        // Each required child is found by a fixed path under AnimParent, and a missing one throws.
        // A prefab whose hierarchy differs therefore fails during Initialize instead of later.
        AnimParent = transform.FindChild("AnimParent");
        if(AnimParent == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find AnimParent");
        }
        
        Transform bgIconTransform = AnimParent.FindChild("PowerUpOrbs/PowerUpOrbStandard/PowOrb1");
        if(bgIconTransform == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find bgIconTransform");
        }
        
        Transform premiumBackingtransform = AnimParent.FindChild("PowerUpOrbs/PowerUpOrbPremium/PowOrb3");
        if(premiumBackingtransform == null)
        {
            throw new System.Exception("PowerupIcon.BindScriptToPrefab() - unable to find the BackingPremiumTransform");
        }
        
        // The premium backing starts hidden; Initialize shows it again when the matching store
        // item is premium.
        BackingPremium = premiumBackingtransform.GetComponent<UISprite>();
        if(BackingPremium == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find the BackingPremium.");
        }
        BackingPremium.gameObject.SetActive(false);
        
        // The checkmark and the free backing are hidden here and no reference to them is kept.
        GameObject checkMark = AnimParent.FindChild("CounterButton/Quantity/Checkmark").gameObject;
        if(checkMark == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find Checkmark");
        }
        checkMark.SetActive(false);
        
        GameObject freeBacking = AnimParent.FindChild("PowerUpOrbs/PowerUpOrbFree/PowOrb2").gameObject;
        if(freeBacking == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find freeBacking");
        }
        freeBacking.SetActive(false);
        
        bgIcon = bgIconTransform.GetComponent<UISprite>();
        if(null == bgIcon)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find bgIcon");
        }

        bgIconTween = bgIcon.gameObject.GetComponent<HOTweenComponent>();
        if(null == bgIconTween)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find bgIconTween");
        }
        
        Transform touchParticleTransform = AnimParent.FindChild("TouchParticle");
        if(touchParticleTransform == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find touchParticleTransform");
        }
        TouchParticle = touchParticleTransform.GetComponent<ParticleSystem>();
        if(TouchParticle == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find TouchParticle");
        }
        
        InstanceCounterContainer = AnimParent.FindChild("CounterButton/Quantity").gameObject;

        if (InstanceCounterContainer == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find CounterButton/Quantity");
        }

        instanceCounter = AnimParent.FindChild("CounterButton/Quantity/PowerCounter1").GetComponentInChildren<UIWidget>();
        if(instanceCounter == null)
        {
            throw new System.Exception("PowerupIcon.Initialize() - unable to find instanceCounter.");
        }

        instanceLabel = AnimParent.FindChild("CounterButton/Quantity/Number").GetComponentInChildren<UILabel>();
        if( instanceLabel == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find instanceLabel." );
        }
        
        ActivePulseAnim = AnimParent.FindChild("PremiumPowerUpActivated").gameObject;
        if( ActivePulseAnim == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find activePulseAnim." );
        }
        // The pulse animation starts switched off; OnPowerupBegin and unlock mode switch it on.
        HidePulse();
        
        AddIcon = AnimParent.FindChild("CounterButton/Add").GetComponent<UISprite>();
        if( AddIcon == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find AddIcon." );
        }
        
        FeaturedRibbon = AnimParent.FindChild("Feature").gameObject;
        if( FeaturedRibbon == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find FeaturedRibbon." );
        }
        // These particle children are optional: missing nodes or components are skipped, and the
        // ones found get sort order 0.
        Transform starParticles = AnimParent.FindChild("Feature/FeatureAnimParent/FeatureBadge/Particles");
        if (starParticles != null)
        {
            ParticleSortLayer featurePSL = starParticles.GetComponent<ParticleSortLayer>();
	        if(featurePSL != null)
	        {
                featurePSL.SortOrder = 0;
            }
        }

	    Transform premiumParticles = AnimParent.FindChild("PremiumPowerUpActivated/PremiumPowerUpActivatedAnimParent/PremiumPowerUpActivatedParticles");
        if (premiumParticles != null)
        {
            ParticleSortLayer premiumPSL = premiumParticles.GetComponent<ParticleSortLayer>();
	        if(premiumPSL != null)
            {
                premiumPSL.SortOrder = 0;
            }
        }
        
        PowerupSprite = AnimParent.FindChild("PowerupSprite").GetComponent<UISprite>();
        if( PowerupSprite == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find PowerupSprite." );
        }
        
        Pointer = AnimParent.FindChild("FingerAnim").gameObject;
        if( Pointer == null )
        {
            throw new System.Exception( "PowerupIcon.Initialize() - unable to find FingerAnim" );
        }

        // The UIPanel must sit on this same object, because SetToForeground and Initialize change
        // its depth.
        pupUIPanel = GetComponent<UIPanel>();
        if( pupUIPanel == null )
        {
            throw new System.Exception( "PowerupIconGame.Initialize() is missing a UIPanel component." );
        }
    }
    
    //--------------------------------------------------------------------------------------------------------------
    public override void Initialize( Powerup powerup )
    {
        // Binding must come first, since the code below uses AnimParent, PowerupSprite,
        // BackingPremium and pupUIPanel.
        BindScriptToPrefab();
        
        base.Initialize( powerup );
        
        // Pellano Analytics
        if(ObjectUtils.IsNull(instanceCounter) || ObjectUtils.IsNull(PowerupSprite) || ObjectUtils.IsNull(gameObject))
        {
            // This only sends an error event through DrareVanManager; Initialize carries on
            // afterwards.
            DrareVanManager.Instance.ErrorEvent("powerupItem_init_error", 
                "PowerupItem:[" + this.powerup.TypeId.ToString() + 
                "], instanceCounter:[" + ObjectUtils.IsNull(instanceCounter).ToString() +
                "], icon:[" + ObjectUtils.IsNull(PowerupSprite).ToString() +
                ", gameObject:[" + ObjectUtils.IsNull(gameObject).ToString() + "].");
        }
               
        // Looks up the store item by the powerup type's name in the "power_up_store_mobile_game"
        // listing. If no item is found, the premium backing stays hidden.
        PurchaseItem item = PurchaseManager.instance.GetItemByDescription(powerup.Type.ToString(), "power_up_store_mobile_game");
        if (item != null)
        {
            BackingPremium.gameObject.SetActive(item.premium);
        }
        
        PowerupType = powerup.Type;
        transform.localScale = Vector3.one;
        // AnimParent is scaled to zero, so the icon stays invisible until PlayEnterTween scales it
        // up to 1.
        AnimParent.localScale = Vector3.zero;
        locked = false;
        hidden = false;
        originalColor = PowerupSprite.color;
        bgState = PowerupBgStateType.ENABLED;
        activeOnDaub = false;

        // The field must be set before DetermineInstanceCounterVisibility, UpdateView and
        // AddEventListeners, because all three read it.
        this.powerup = powerup;

        // An instance count of 0 or less shows the add icon; any other count shows the counter.
        DetermineInstanceCounterVisibility();
        
        UpdateView();
        
        SetSprite( this.powerup.Type );  // Start with the powerup's base icon
        SetInstanceLabel( this.powerup.InstanceCount.ToString() ); // Label it with the starting instance count
        SetFeatured( false );
        
        // Subscriptions are made last, after every visual has been set up.
        AddEventListeners();
        AddStateChangeListeners();
        
        // Resetting depth and sorting order means a reused icon does not stay in the foreground.
        pupUIPanel.depth = originalDepth;
        pupUIPanel.sortingOrder = 0;
    }

    protected override void OnStart()
    {
        // SetState does nothing when the state is already DISABLED, so this only redraws if
        // something changed the state after Initialize.
        SetState(PowerupIconGameState.DISABLED);
    }
    
    public override void Destroy()
    {
        // Listeners are removed while powerup is still assigned, because both Remove methods
        // dereference it; the references are cleared afterwards.
        RemoveStateChangeListeners();
        RemoveEventListeners();
        Pointer = null;
        bgIcon = null;
        bgIconTween = null;
        PowerupSprite = null;
        powerup = null;
        
        base.Destroy();
    }
    
    //--------------------------------------------------------------------------------------------------------------
    private void AddEventListeners()
    {
        // Each subscription is matched in RemoveEventListeners. Only BuffPowerup instances have
        // ChargeConsumedEvent, so that one is added conditionally.
        powerup.BeginEvent += OnPowerupBegin;
        powerup.EndEvent += OnPowerupEnd;
        powerup.CancelEvent += OnPowerupCancel;
        powerup.InstanceCountChangedEvent += OnInstanceCountChanged;
        powerup.InstanceConsumedEvent += OnInstanceConsumed;

        if( powerup is com.pellano.slingo.data.powerups.BuffPowerup )
        {
            com.pellano.slingo.data.powerups.BuffPowerup buffPowerup = (com.pellano.slingo.data.powerups.BuffPowerup)powerup;
            buffPowerup.ChargeConsumedEvent += OnChargeConsumed;
        }
    }
    
    private void RemoveEventListeners()
    {
        powerup.BeginEvent -= OnPowerupBegin;
        powerup.EndEvent -= OnPowerupEnd;
        powerup.CancelEvent -= OnPowerupCancel;
        powerup.InstanceCountChangedEvent -= OnInstanceCountChanged;
        powerup.InstanceConsumedEvent -= OnInstanceConsumed;

        if( powerup is com.pellano.slingo.data.powerups.BuffPowerup )
        {
            com.pellano.slingo.data.powerups.BuffPowerup buffPowerup = (com.pellano.slingo.data.powerups.BuffPowerup)powerup;
            buffPowerup.ChargeConsumedEvent -= OnChargeConsumed;
        }
    }
    
    //--------------------------------------------------------------------------------------------------------------
    // Abstraction layer to set all visual elements of the button
    public override void UpdateView()
    {
        // If any required reference is null, UpdateView only reports an analytics error and draws
        // nothing. Otherwise the branches below take precedence in order: hidden, locked, IDLE,
        // ACTIVE_NON_CLICKABLE, the disabled cases, and then the fallback. For example, IDLE with
        // disabledOverrideActive set skips the first two state branches and gets the grey look.
        bool isExternal = false;
        
        // Pellano Analytics
        if(ObjectUtils.IsNull(instanceCounter) || ObjectUtils.IsNull(PowerupSprite) || ObjectUtils.IsNull(PowerupSprite.gameObject) || ObjectUtils.IsNull(gameObject))
        {
            string analyticsString = "PowerupItem:[" + GetPowerupTypeId() + 
                                     "], iconType:[" + iconState.ToString() +
                                     "], instanceCounter:[" + ObjectUtils.IsNull(instanceCounter).ToString() +
                                     "], icon:[" + ObjectUtils.IsNull(PowerupSprite).ToString() +
                                     "], gameObject:[" + ObjectUtils.IsNull(gameObject).ToString() + "]"; 

            // PowerupSprite.gameObject is read only when the sprite itself exists.
            if(!ObjectUtils.IsNull(PowerupSprite))
            {
                analyticsString += ", icon.gameObject:[" + ObjectUtils.IsNull(PowerupSprite.gameObject).ToString() + "]";
            }
                
            DrareVanManager.Instance.ErrorEvent("powerupItem_updateView_error", analyticsString);  
        }
        else
        {
            if( !hasExternalIcon )
            {  
                isExternal = true;
            }
            
            // Show/Hide the base icon
            PowerupSprite.gameObject.SetActive( isExternal );
            
            // hidden deactivates the whole object. The other branches reactivate it, so the icon
            // comes back once hidden is false and UpdateView runs again.
            if( hidden )
            {
                gameObject.SetActive( false );
            }
            else if( locked )
            {
                // The locked look swaps in the locked sprite and hides both the counter and the
                // add icon. Colour and alpha keep whatever values they had before.
                SetSprite( PowerupType.PUP_LOCKED ); // set the base icon depending on the state
                HideAddIcon();
                HideInstanceCounter();
            }
            else if( iconState == PowerupIconGameState.IDLE && !disabledOverrideActive ) // Powerup is available
            {
                SetSprite( powerup.Type ); // set the base icon depending on the state
                gameObject.SetActive( true );
                
                // We need to force the alpha to 1 just in case we came from a disabled state with an external powerup  
                PowerupSprite.alpha = 1.0f;
                instanceCounter.alpha = originalAlpha;
                PowerupSprite.color = originalColor;
                AddIcon.alpha = originalAlpha;
            }
            else if( iconState == PowerupIconGameState.ACTIVE_NON_CLICKABLE && !disabledOverrideActive ) // Powerup is active and can NOT be clicked
            {
                SetSprite( powerup.Type ); // set the base icon depending on the state
                gameObject.SetActive( true );
                
                // We need to force the alpha to 1 just in case we came from a disabled state with an external powerup  
                PowerupSprite.alpha = 1.0f;                
                instanceCounter.alpha = originalAlpha;
                PowerupSprite.color = originalColor;
                AddIcon.alpha = originalAlpha;
            }
            else if( iconState == PowerupIconGameState.DISABLED || 
                     disabledOverrideActive ||
                     iconState == PowerupIconGameState.ACTIVE_NON_CLICKABLE_DISABLED )
            {
                // Reached for DISABLED, for ACTIVE_NON_CLICKABLE_DISABLED, or for any state while
                // the override is on. It applies grey colour and 0.5 alpha to the sprite, the
                // counter and the add icon.
                SetSprite( powerup.Type );
                gameObject.SetActive( true );                

                PowerupSprite.color = disabledColor;
                PowerupSprite.alpha = disabledAlpha;
                instanceCounter.alpha = disabledAlpha;
                AddIcon.alpha = disabledAlpha;
            }
            else // Failsafe, default to IDLE state graphics
            {
                // ACTIVE_CLICKABLE ends up here, so it is drawn the same way as IDLE.
                SetSprite( powerup.Type ); // set the base icon depending on the state
                gameObject.SetActive( true );
                
                // We need to force the alpha to 1 just in case we came from a disabled state with an external powerup  
                PowerupSprite.alpha = 1.0f;
                instanceCounter.alpha = originalAlpha;
                PowerupSprite.color = originalColor;
                AddIcon.alpha = originalAlpha;
            }
        }
    }
    
    //--------------------------------------------------------------------------------------------------------------
    public void PlayTouchParticleEffect()
    {
        TouchParticle.Play();
    }
    
    public void SetFeatured( bool featured )
    {
        // The Featured flag and the ribbon's visibility are always set together.
        Featured = featured;
        FeaturedRibbon.SetActive( featured );
    }
    
    protected void ShowAddIcon()
    {
        if( AddIcon != null )
        {
            AddIcon.gameObject.SetActive( true );
        }
    }
    
    protected void HideAddIcon()
    {
        if( AddIcon != null )
        {
            AddIcon.gameObject.SetActive( false );
        }
    }
    
    protected void ShowInstanceCounter()
    {
        // The counter widget is only checked for presence; the container is what gets toggled.
        if (instanceCounter) {
            // Show the container instead of the Label
            InstanceCounterContainer.SetActive(true);
        }
    }
    
    protected void HideInstanceCounter()
    {
        if (instanceCounter) {
            // Hide the container instead of the Label
            InstanceCounterContainer.SetActive(false);
        }
    }
    //--------------------------------------------------------------------------------------------------------------
    protected override void TriggerClickEvent( bool playSound = true )
    {
        // The caller's playSound value is ignored. True is passed on only while the icon is
        // ACTIVE_CLICKABLE.
        base.TriggerClickEvent( ( iconState == PowerupIconGameState.ACTIVE_CLICKABLE ) );
    }
    
    protected override string GetPowerupTypeId()
    {
        // Returns "none" when no powerup is bound, so the analytics strings can still be built.
        string powerupTypeId = "none";
        
        if( !ObjectUtils.IsNull( powerup ) )
        {
            powerupTypeId = powerup.TypeId.ToString();
        }
        
        return powerupTypeId;
    }

    /// <summary>
    /// An empty hook that subclasses can override.
    /// </summary>
    protected virtual void DeactivateIcons()
    {
        // Used for managers
    }
    
    public void DisableViaExternal()
    {
        SetState( PowerupIconGameState.DISABLED );
    }
    //--------------------------------------------------------------------------------------------------------------
    #endregion
    #region - Publicly accessible event-driven state changes

    protected virtual void SetState( PowerupIconGameState newIconType )
    {
        // Does nothing when the state is unchanged, so callers that need a redraw anyway call
        // UpdateView themselves.
        if( newIconType != iconState )
        {
            iconState = newIconType;
            UpdateView();
        }
    }
    //--------------------------------------------------------------------------------------------------------------
    public bool IsLocked()
    {
        return locked;
    }
    
    protected override bool AreClicksAllowed()
    {
        bool allowClick = true;
        // Taps are refused in the non-clickable or disabled states, while the override is on,
        // while the game state is "SpinState", or while the icon is locked. IDLE and
        // ACTIVE_CLICKABLE are allowed otherwise.
        if( iconState == PowerupIconGameState.ACTIVE_NON_CLICKABLE     ||
            iconState == PowerupIconGameState.ACTIVE_NON_CLICKABLE_DISABLED ||
            IsIconDisabled()                                       ||
            disabledOverrideActive                                 ||
            SlingoKingdom.instance.GameStateMachine.CurrentStateId == "SpinState" || 
            locked == true )
        {
            allowClick = false;
        }
            
        return allowClick;
    }

    protected bool IsIconDisabled()
    {
        return iconState == PowerupIconGameState.DISABLED;
    }
    
    //--------------------------------------------------------------------------------------------------------------
    #endregion
    #region - Powerup Event Handlers
    
    protected virtual void OnInstanceConsumed( Powerup powerup )
    {
        // Both handlers read the bound powerup field, not the argument passed in.
        SetInstanceLabel( this.powerup.InstanceCount.ToString() );
        DetermineIconState();
    }
    
    protected virtual void OnInstanceCountChanged( Powerup powerup )
    {        
        SetInstanceLabel( this.powerup.InstanceCount.ToString() );

        // While the powerup is active, counter visibility is left alone; OnPowerupEnd and
        // OnPowerupCancel recompute it.
        if( !this.powerup.isActive() )
        {
            DetermineInstanceCounterVisibility();
        }
    }
    
    protected void DetermineInstanceCounterVisibility()
    {
        // For example, a count of 0 hides the counter and shows the add icon, while a count of 3
        // shows the counter and hides the add icon.
        if( powerup.InstanceCount <= 0 )
        {
            HideInstanceCounter();
            ShowAddIcon();
        }
        else
        {
            ShowInstanceCounter();
            HideAddIcon();
        }
    }
    public void FakeChargeConsumed()
    {
        // Runs the charge-consumed path directly, without a BuffPowerup raising the event.
        OnChargeConsumed(powerup);
    }
    private void OnChargeConsumed( Powerup powerup )
    {
        // BoosterCountdown must be assigned. If it has no countdown controller, the charge is not
        // used and no redraw happens.
        BoosterCountdownController countdownController = BoosterCountdown.GetComponent<BoosterCountdownController>();

        if ( countdownController != null )
        {
            countdownController.UseCharge();
            UpdateView();
        }
    }


    public virtual void OnPowerupBegin( Powerup powerup )
    {
        // The state comes from IsConsumed: consumed powerups cannot be tapped, while others stay
        // tappable so they can be cancelled.
        ShowPulse();

        // Since we may remove our InstanceCounter, we need to do the same to the icon
        if( this.powerup.IsConsumed() )    
        {
            SetState( PowerupIconGameState.ACTIVE_NON_CLICKABLE );
        }
        else
        {
            SetState( PowerupIconGameState.ACTIVE_CLICKABLE );
        }

        // Redraws even when SetState has already redrawn, so the view is refreshed even if the
        // state did not change.
        UpdateView();
        
        // Buff or charged powerups also show and reset the countdown and restart the IN tweeners.
        // Each tweener is found by its id string in generatedTweeners.
        if( this.powerup is com.pellano.slingo.data.powerups.BuffPowerup || this.powerup.Charges > 0 )
        {
        	BoosterCountdown.SetActive(true);
            BoosterCountdown.GetComponent<BoosterCountdownController>().Reset();

            Holoville.HOTween.Tweener BgIconTweenIN = bgIconTween.generatedTweeners.Find(t => t.id == "BgIcon_BoosterCountdown_IN");
            BgIconTweenIN.Restart();

            HOTweenComponent BoosterCountdownParent = BoosterCountdown.transform.FindChild("BoosterCountdownParent").GetComponent<HOTweenComponent>();
            
            Holoville.HOTween.Tweener BoosterCountdownParentIN = BoosterCountdownParent.generatedTweeners.Find(t => t.id == "BoosterCountdownParent_IN");
            BoosterCountdownParentIN.Restart();
        }
 	}
    
    public virtual void OnPowerupEnd( Powerup powerup )
    {
        HidePulse();
        
        // Mirrors the begin handler: the OUT tween plays and the countdown is hidden, with null
        // checks on both.
        if( this.powerup is com.pellano.slingo.data.powerups.BuffPowerup || this.powerup.Charges > 0 )
        {

        	if( bgIconTween != null )
        	{
	            Holoville.HOTween.Tweener BgIconTweenOUT = bgIconTween.generatedTweeners.Find(t => t.id == "BgIcon_BoosterCountdown_OUT");
	            BgIconTweenOUT.Restart();
            }
            if( BoosterCountdown != null )
            {
                BoosterCountdown.SetActive( false );
            }
        }
            
        // The state is worked out first, then counter visibility, both from the powerup's current
        // data.
        DetermineIconState();
        DetermineInstanceCounterVisibility();
    }
    
    public virtual void OnPowerupCancel( Powerup powerup )
    {
        // Only BuffPowerup hides the countdown here, and no OUT tween is played, unlike in
        // OnPowerupEnd.
        if( this.powerup is com.pellano.slingo.data.powerups.BuffPowerup )
        {
            BoosterCountdown.SetActive( false );
        }

        HidePulse();
        
        DetermineIconState();
        DetermineInstanceCounterVisibility();
    }
    
    public virtual void DetermineIconState()
    {
        // Checks the powerup in this order: active, then no instances, then usable. For example,
        // an inactive purchasable powerup with 0 instances goes IDLE and shows the plus icon,
        // while an inactive one with 2 instances that is not usable goes DISABLED.
        if( powerup.isActive() )
        {
            if( powerup.IsConsumed() ) // When a consumed powerup is active, it remains locked and becomes un-clickable
            {
                SetState( PowerupIconGameState.ACTIVE_NON_CLICKABLE );
            }
            else if( powerup.IsConsumable() ) // When a non-consumed powerup is active, it has to have a tap-fulfillment process and can also be tapped to cancel
            {
                SetState( PowerupIconGameState.ACTIVE_CLICKABLE );
            }
            else // When a powerup is not consumable, it is active and its icon must be greyed out
            {
                SetState(PowerupIconGameState.ACTIVE_NON_CLICKABLE_DISABLED);
            }
        }
        else if( powerup.InstanceCount == 0 ) // This powerup is not active and has no instances
        {
            if( powerup.IsPurchasable() )
            {
                // Player currently has no instances left, but is able to purchase more from the store
                // Powerup will show a plus icon to allow player to go to the Store
                SetState( PowerupIconGameState.IDLE );
            }
            else
            {
                SetState(PowerupIconGameState.DISABLED);
            }
        }
        else if( powerup.IsUseable() ) // This powerup is not active and has some instances, check additional conditions to determine state
        {
            SetState( PowerupIconGameState.IDLE );
        }
        else // Powerup is not active, has some instances, but currently not available to be activated
        {
            SetState( PowerupIconGameState.DISABLED );
        }
    }

    public bool IsUnlockModeActive()
    {
        return unlockModeActive;
    }
    
    public void SetUnlockModeActive( bool active )
    {
        // Switching unlock mode on clears locked, forces IDLE and redraws. Switching it off only
        // hides the pulse and leaves locked and the state as they are.
        unlockModeActive = active;
        if( active == true )
        {
            PlayTouchParticleEffect();
            ShowPulse();
            locked = false;
            SetState( PowerupIconGameState.IDLE );
            // SetState may skip the redraw if the icon is already IDLE, so this call makes sure
            // the cleared lock is shown.
            UpdateView();
        }
        else
        {
            HidePulse();
        }
    }

    public void SetToForeground(bool foreground)
    {
        if (foreground)
            pupUIPanel.depth = foregroundDepth;
        else
            pupUIPanel.depth = originalDepth;
    }

    public void PlayEnterTween()
    {
        // The scale is reset first so the tween always starts from nothing. It then grows to 1
        // over 0.25 s with an OutBack overshoot.
        AnimParent.localScale = Vector3.zero;
        
        AnimParent.DOScale(1, 0.25f).SetEase( DG.Tweening.Ease.OutBack );
    }
    
    public void PlayExitTween()
    {
        // Scale the AnimParent rather than the transform this component is attached to,
        // since this component may sit on the parent Powerups/Icon transform
        if( AnimParent != null )
            AnimParent.DOScale(0, 0.25f).SetEase( DG.Tweening.Ease.InBack );
    }

    /// <summary>
    /// When gameplay ends, the override greys the icon and blocks taps until
    /// SetDisabledOverrideActive(false) is called.
    /// </summary>
    protected virtual void OnGameplayOver(IEvent evt)
    {
        SetDisabledOverrideActive(true);
    }

    #endregion
}
