/*
 * Drives an on-screen meter from a FrenzyMeterFacade taken from the game data. It tweens a fill
 * sprite's height toward the facade's fill percentage, and keeps a fluid sprite and a sparkle clip
 * region riding on top of the fill. When the facade's multiplier index changes, it plays level
 * tweens, orb fades and sounds. Start caches tweens and deactivates the object, and Initialize
 * must then be called to reactivate it, fetch the facade, register listeners and place dividers.
 * UpdateFrenzyMeter is the shared refresh used by Initialize, Reset and HitBarDrop. Pause events
 * are counted, and a low-FPS flag from DataManager holds back sparkles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Enums;
using Holoville.HOTween;
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;

public class FrenzyMeterController : GameElementController
{
        /// <summary>
        /// True once the multiplier index reaches the count of fill tweens; cleared when the index
        /// drops back while the full indicator is showing.
        /// </summary>
        public bool IsInFrenzyMode { get; private set; }
        /// <summary>
        /// Minimum real-time seconds between two starts of the increase flash, compared against
        /// Time.realtimeSinceStartup in UpdateFrenzyMeter.
        /// </summary>
        private const int INCREASE_ANIM_GAP = 5;
    
        public UISprite meterFill;
        public Transform meterFull;
        public UISprite meterFluid;
        public Transform meterIncrease;
        /// <summary>
        /// Indexed directly by multiplier index in UpdateFrenzyMeter, so it needs an entry for
        /// every index the facade can return. The last entry is the one that gets the rainbow
        /// rotation.
        /// </summary>
        public List<UISprite> orbs;
        public List<UISprite> flares;
        /// <summary>
        /// Group i plays only while i is at most the current multiplier index and the fill height
        /// is above zero.
        /// </summary>
        public List<FrenzyMeterSparkleController> sparkleGroups;

        public UISprite dividerPrefab;
        public UIPanel SparkleClipPanel;

        public int points;
        public HOTweenComponent FreezeTweens;
        private UISprite currentOrb;
        private UISprite previousOrb;

        private FrenzyMeterFacade meter;
        /// <summary>
        /// Multiplier index last shown on screen. UpdateFrenzyMeter plays transition tweens only
        /// when the freshly read index differs from it.
        /// </summary>
        private int lastThreshold;
        private int currentThreshold;

        /// <summary>
        /// Time.time after which HitBarDrop may deplete the meter again.
        /// </summary>
        private float nextDepleteTime;
        private float depletePeriod { get; set; }

        /// <summary>
        /// One tween per multiplier level below full. An index at or past Length is treated as the
        /// full state.
        /// </summary>
        private Tweener[] fillMeterTweens;
        private Tweener[] fluidMeterTweens;
        private Tweener meterIncreaseAnim;

        private GameObject freezeMeter;

        private Tweener TweenFreeze;
        private Tweener TweenUnfreeze;

        /// <summary>
        /// Starts at zero, so the first rise after more than five real seconds of play shows the
        /// flash.
        /// </summary>
        private float meterIncreaseStartTime;
        private int maxPoints;

        private float sparkleClipStartHeight;
        private float sparkleClipStartY;

        private bool lowFPSEventTriggered;
        private int pauseEventCount;

        protected override float ConstructDelay
        {
            get
            {
                return 0.7f;
            }
        }
    
        void Awake()
        {
            // Keeps the meter's panel hidden until PlayConstructAnim enables it.
            animator.GetComponentInParent<UIPanel>().enabled = false;
        }

    protected override void Start ()
    {
        base.Start();
        // The sprite's authored height is taken as the full-scale height, and the fill then starts
        // empty.
        meterHeight = meterFill.height;
        meterFill.height = 0;
        sparkleClipStartHeight = SparkleClipPanel.baseClipRegion.w;
        // Places the clip offset half the clip height below centre; OnMeterIncreaseAnim then
        // raises it by the fill height. Example: a clip height of 200 gives a start offset of
        // -100.
        sparkleClipStartY = -(sparkleClipStartHeight / 2f);
        SparkleClipPanel.clipOffset = new Vector2(0, sparkleClipStartY);
        
        HOTweenComponent increaseAnimComponent = meterIncrease.GetComponent<HOTweenComponent>();
        meterIncreaseAnim = increaseAnimComponent.generatedTweeners[0] as Tweener;
        meterIncreaseAnim.ApplyCallback(CallbackType.OnComplete, OnIncreaseAnimComplete);

        HOTweenComponent c1 = meterFill.GetComponent<HOTweenComponent>();
        fillMeterTweens = c1.generatedTweeners.ToArray();

        fillMeterTweens[0].Complete(); // hack to force update the tween target's current values

        HOTweenComponent c2 = meterFluid.GetComponent<HOTweenComponent>();
        fluidMeterTweens = c2.generatedTweeners.ToArray();

        fluidMeterTweens[0].Complete(); // hack to force update the tween target's current values

        TweenFreeze = FreezeTweens.generatedTweeners.Find(t => t.id == "AlphaIn");
        TweenUnfreeze = FreezeTweens.generatedTweeners.Find(t => t.id == "AlphaOut");
        freezeMeter = FreezeTweens.transform.parent.gameObject;
        freezeMeter.SetActive(false);
        meterFull.gameObject.SetActive(false);
        
        // Left inactive until Initialize. Because OnEnable and OnDisable add and remove the
        // GAME_COMPLETE listener, that listener is only live while the object is active.
        gameObject.SetActive(false);
        lowFPSEventTriggered = false;
        DataManager.Instance.LowFPSEvent += OnLowFPSEvent;
        DataManager.Instance.RestoredFPSEvent += OnRestoredFPSEvent;
    }

    private int meterHeight;
    public Animator animator;

    public void Initialize(SlingoGame game)
    {
        gameObject.SetActive(true);
        // Must run before PauseFrenzyMeter, FreezeFrenzyMeter or ResetDepleteTimer, which use
        // meter without a null check.
        meter = game.gameData.GetFrenzyMeter();
        
        depletePeriod = 1f;
        nextDepleteTime = 0f;
        currentThreshold = 0;
        lastThreshold = 0;

        EventDispatcher.AddListener (SlingoEventType.SPIN_LOAD, OnSpinLoad);
        EventDispatcher.AddListener (SlingoEventType.DAUB_FINISHED, OnDaubFinished);
        EventDispatcher.AddListener (SlingoEventType.GAME_PAUSE, OnGamePause);
        EventDispatcher.AddListener (SlingoEventType.GAME_UNPAUSE, OnGameUnpause);

        int[] thresholds = meter.GetMultiplierThresholdPoints();
        // The last threshold is the meter's full value, so the facade must return at least one
        // threshold.
        maxPoints = thresholds[thresholds.Length - 1];
        
        // Add the dividers
        for (int i = 0; i < thresholds.Length - 1; i++)
        {
            // Each divider sits above the prefab's y by its threshold's share of the meter height.
            // Example: thresholds [100, 200, 400], height 300 and prefab y 10 give dividers at 85
            // and 160, with none for the top value.
            int yPos = Mathf.FloorToInt(dividerPrefab.transform.localPosition.y + ((float)thresholds[i] / (float)maxPoints) * meterHeight);
            UISprite divider = (UISprite)Instantiate(dividerPrefab);
            divider.transform.parent = dividerPrefab.transform.parent;
            divider.transform.localScale = Vector3.one;
            divider.transform.localPosition = new Vector2(dividerPrefab.transform.localPosition.x, yPos);
            // A zero angle yields the identity rotation.
            divider.transform.localRotation = Quaternion.AngleAxis(0, new Vector3(0, 0, 0));
        }
        
        // Hides the template so only the placed copies show.
        dividerPrefab.gameObject.SetActive(false);
        for (int i = 0; i < sparkleGroups.Count; i++)
        {
            sparkleGroups[i].InitSparkles();
        }

        UpdateFrenzyMeter(false);
    }

    protected override IEnumerator PlayConstructAnim()
    {
        yield return new WaitForSeconds(ConstructDelay);
        
        if (animator != null)
        {
            animator.GetComponentInParent<UIPanel>().enabled = true;
            animator.enabled = true;
            animator.SetTrigger("TriggerConstruct");
            // Waits until the construct state finishes, then turns the animator off until it is
            // needed again.
            yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.FrenzyMeter"));
            animator.enabled = false;
        }
    }

    private IEnumerator DeconstructAnims()
    {
        if(animator != null)
        {
            animator.enabled = true;
            animator.SetTrigger("TriggerDeconstruct");
            yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.FrenzyMeterReverse"));
            animator.enabled = false;
        }
        yield break;
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener (SlingoEventType.SPIN_LOAD, OnSpinLoad);
        EventDispatcher.RemoveListener (SlingoEventType.DAUB_FINISHED, OnDaubFinished);
        EventDispatcher.RemoveListener (SlingoEventType.GAME_PAUSE, OnGamePause);
        EventDispatcher.RemoveListener (SlingoEventType.GAME_UNPAUSE, OnGameUnpause);
        DataManager.Instance.LowFPSEvent -= OnLowFPSEvent;
        DataManager.Instance.RestoredFPSEvent -= OnRestoredFPSEvent;
    }

    void OnEnable ()
    {
        EventDispatcher.AddListener (SlingoEventType.GAME_COMPLETE, OnGameComplete);
    }

    void OnDisable ()
    {
        EventDispatcher.RemoveListener (SlingoEventType.GAME_COMPLETE, OnGameComplete);
    }

    void OnGameComplete(IEvent e)
    {
        // Plays the reverse (deconstruct) animation when the game ends.
        StartCoroutine(DeconstructAnims());
    }

    public void Reset(SlingoGame game)
    {
        meter = game.gameData.GetFrenzyMeter();
        depletePeriod = 1f;
        nextDepleteTime = 0f;
        // Keeps the previously read index as the old level, so UpdateFrenzyMeter can animate from
        // it to the new game's index.
        lastThreshold = currentThreshold;
        currentThreshold = 0;
        
        UpdateFrenzyMeter(false);
    }
    
    public void PauseFrenzyMeter (bool paused)
    {
        meter.PauseMeter (paused);
    }
    
    public void FreezeFrenzyMeter (bool freeze)
    {
        // The overlay is always shown here; on unfreeze it is hidden only after the AlphaOut tween
        // completes in WaitForUnfreeze.
        freezeMeter.SetActive(true);

        if (freeze)
        {
            TweenFreeze.Restart();
        }
        else
        {
            StartCoroutine(WaitForUnfreeze());
        }

        meter.FreezeMeter (freeze);
    }

    /// <summary>
    /// resets the replenish timer for the frenzy meter to be delayed replenish amount from depleting NOW
    /// </summary>
    public void ResetDepleteTimer()
    {
        // Example: at Time.time 10, with a period of 1 and a delay of 3, the next depletion is
        // allowed at 14.
        nextDepleteTime = Time.time + depletePeriod + meter.GetDepleteDelay ();
    }

    /// <summary>
    /// Call this when hitting the whammy hit bar.  It will deplete the meter for this hit if not already depleting
    /// from a previous hit at this time.
    /// </summary>
    public void HitBarDrop()
    {
        if (Time.time > nextDepleteTime)
        {
            meter.DepleteMeter();
            // Advances from the previous deadline rather than from now; ResetDepleteTimer is what
            // bases the deadline on the current time.
            nextDepleteTime += depletePeriod;
            UpdateFrenzyMeter(false);
        }
    }

    void OnMeterIncreaseAnim()
    {
        // Runs on each update of the height tween, keeping the sparkle clip and the fluid surface
        // level with the top of the fill.
        SparkleClipPanel.clipOffset = new Vector2(0, sparkleClipStartY + meterFill.height);
        meterFluid.transform.localPosition = new Vector3(meterFluid.transform.localPosition.x, meterFill.transform.localPosition.y + meterFill.height, meterFluid.transform.localPosition.z);
    }

    public void UpdateFrenzyMeter(bool isAnimate = false)
    {
        
        if (meter != null)
        {
            currentThreshold = meter.GetMultiplierIndex();
            int currentHeight = meterFill.height;
            // A height of 2 is treated as empty for the comparison below.
            if (currentHeight == 2)
            {
                currentHeight = 0;
            }
            int endHeight = Mathf.FloorToInt(meterHeight * meter.GetFillPercentage ());
            if (endHeight != currentHeight)
            {
                // A full meter height takes ten seconds, and the sign is dropped below. Example:
                // height 300 moving from 60 to 150 gives 90/300*10 = 3 seconds.
                float duration = (1f * (endHeight - currentHeight) / meterHeight * 10f);
                if (duration < 0)
                {
                    duration = -duration;
                }
                HOTween.To(meterFill, duration, "height", endHeight)
                    .ApplyCallback(CallbackType.OnUpdate, OnMeterIncreaseAnim);
                if (endHeight > currentHeight)
                {
                    // The flash restarts only when more than five real seconds have passed since
                    // its last start.
                    if (Time.realtimeSinceStartup - meterIncreaseStartTime > INCREASE_ANIM_GAP)
                    {
                        meterIncrease.gameObject.SetActive(true);
                        meterIncreaseAnim.GoToAndPlay(0);
                        meterIncreaseStartTime = Time.realtimeSinceStartup;
                    }
                    // Sends the surge and settle state names to this object and its children;
                    // DontRequireReceiver avoids an error when no child handles it.
                    BroadcastMessage("OnChangeState", new string[]{FrenzyMeterFillState.FRENZY_METER_SURGE.ToString(), FrenzyMeterFillState.FRENZY_METER_SETTLE.ToString()}, SendMessageOptions.DontRequireReceiver);
                }
                else if (endHeight < currentHeight)
                {
                    BroadcastMessage("OnChangeState", new string[]{FrenzyMeterFillState.FRENZY_METER_DROP.ToString(), FrenzyMeterFillState.FRENZY_METER_DROP_SETTLE.ToString()}, SendMessageOptions.DontRequireReceiver);
                }
            }
            // Runs on every refresh and reads the current, not the target, fill height.
            PlaySparkles();
        }
        if (currentThreshold != lastThreshold)
        {
            // An index below the fill tween count is a normal level; otherwise the meter enters
            // the full state.
            if (currentThreshold < fillMeterTweens.Length)
            {
                if (meterFill.alpha == 0)
                {
                    meterFill.alpha = 1;
                }
                if (meterFluid.alpha == 0)
                {
                    meterFluid.alpha = 1;
                }
                fillMeterTweens[currentThreshold].GoToAndPlay(0);
                fluidMeterTweens[currentThreshold].GoToAndPlay(0);

                if (!meterFill.gameObject.activeSelf)
                {
                    meterFill.gameObject.SetActive(true);
                }
                if (!meterFluid.gameObject.activeSelf)
                {
                    meterFluid.gameObject.SetActive(true);
                }
                // Leaving the full state hides its indicator, pauses its tween and clears the
                // flag. Otherwise a rise plays the level sound with the index appended, e.g. index
                // 2 gives "GSKBonusMultiplier2".
                if (meterFull.gameObject.activeSelf)
                {
                    meterFull.gameObject.SetActive(false);
                    (meterFull.GetComponent<HOTweenComponent>().generatedTweeners[0] as Tweener).Pause();
                    IsInFrenzyMode = false;
                }
                else if (currentThreshold > 0 && currentThreshold > lastThreshold)
                {
                    AudioManager.instance.Play("GSKBonusMultiplier" + currentThreshold);
                }
            }
            else
            {
                meterFull.gameObject.SetActive(true);
                (meterFull.GetComponent<HOTweenComponent>().generatedTweeners[0] as Tweener).GoToAndPlay(0);
                AudioManager.instance.Play("GSKBonusMultiplierMax");
                IsInFrenzyMode = true;
            }
            // Fades the old orb out and the new one in; each orb needs tweens with ids AlphaOut
            // and AlphaIn.
            UISprite lastOrb = orbs[lastThreshold];
            UISprite newOrb = orbs[currentThreshold];
            HOTweenComponent lastOrbComponent = lastOrb.GetComponent<HOTweenComponent>();
            HOTweenComponent newOrbComponent = newOrb.GetComponent<HOTweenComponent>();
            (lastOrbComponent.generatedTweeners.Find(x => x.id == "AlphaOut")).GoToAndPlay(0);
            (newOrbComponent.generatedTweeners.Find(x => x.id == "AlphaIn")).GoToAndPlay(0);
            // The top orb's rainbow rotation is paused when leaving the top level, and started
            // along with all flare tweens when reaching it.
            if (lastThreshold == orbs.Count - 1)
            {
                (lastOrbComponent.generatedTweeners.Find(x => x.id == "RainbowRotation")).Pause();
            }
            else if (currentThreshold == orbs.Count - 1)
            {
                (newOrbComponent.generatedTweeners.Find(x => x.id == "RainbowRotation")).GoToAndPlay(0);
                foreach (UISprite flare in flares)
                {
                    flare.gameObject.SetActive(true);
                    List<Tweener> tweens = flare.GetComponent<HOTweenComponent>().generatedTweeners;
                    foreach (Tweener tween in tweens)
                    {
                        tween.GoToAndPlay(0);
                    }
                }
            }
            // Recording the shown index stops repeated calls at the same level from replaying the
            // transitions.
            lastThreshold = currentThreshold;
        }
    }

    public void OnSpinLoad(IEvent e)
    {

    }

    public void OnDaubFinished(IEvent e)
    {
    }

    public void OnGamePause(IEvent e)
    {
                // guard this against multiple pause events that would be issued because of frenzy mode
        pauseEventCount++;
        // Every pause event pauses the facade and stops the sparkles, even when the meter is
        // already paused.
        PauseFrenzyMeter(true);
        StopSparkles();
    }

    public void OnGameUnpause(IEvent e)
    {
        pauseEventCount--;
        // The meter resumes only once every pause has been matched by an unpause.
        if (pauseEventCount <= 0)
        {
                        // reset the timer for decay
            ResetDepleteTimer();
            PauseFrenzyMeter(false);
        }
    }

    public void PlaySparkles()
    {
        // While the low-FPS flag is set this does nothing, so the groups stay stopped by
        // OnLowFPSEvent.
        if(!lowFPSEventTriggered)
        { 
            for (int i = 0; i < sparkleGroups.Count; i++)
            {
                if(i <= currentThreshold && meterFill.height > 0)
                    sparkleGroups[i].PlaySparkles();
                else
                    sparkleGroups[i].StopSparkles();
            }
        }
    }

    public void StopSparkles()
    {
        for (int i = 0; i < sparkleGroups.Count; i++)
        {
            sparkleGroups[i].StopSparkles();
        }
    }

    ~FrenzyMeterController()
    {
        EventDispatcher.RemoveListener (SlingoEventType.SPIN_LOAD, OnSpinLoad);
        EventDispatcher.RemoveListener (SlingoEventType.DAUB_FINISHED, OnDaubFinished);
        EventDispatcher.RemoveListener (SlingoEventType.GAME_PAUSE, OnGamePause);
        EventDispatcher.RemoveListener (SlingoEventType.GAME_UNPAUSE, OnGameUnpause);
    }
    
    private IEnumerator WaitForFreeze(string animName)
    {
        yield return StartCoroutine(animator.WaitAnimatorFinish(animName));
        animator.enabled = false;
    }

    void OnIncreaseAnimComplete(TweenEvent evt)
    {
        // Registered in Start as the increase tween's completion callback; hides the flash.
        meterIncrease.gameObject.SetActive(false);
    }

    IEnumerator WaitForUnfreeze()
    {
        TweenUnfreeze.Restart();
        // Waits for the fade-out before the overlay is hidden.
        yield return StartCoroutine(TweenUnfreeze.WaitForCompletion());
        freezeMeter.SetActive(false);
    }
    void OnLowFPSEvent()
    {
        // Stops all sparkles and blocks PlaySparkles until the frame rate is restored.
        lowFPSEventTriggered = true;
        StopSparkles();
    }
    void OnRestoredFPSEvent()
    {
        lowFPSEventTriggered = false;
        // Works out again which sparkle groups should be running for the current level.
        PlaySparkles();
    }
}
