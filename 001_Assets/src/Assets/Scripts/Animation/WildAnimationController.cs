/*
 * Queues wild-animation events raised through EventDispatcher and plays them one at a time under
 * this object. The head of wildAnimationEvents stays in the list while it plays. playNextAnimation
 * either runs a matching WowMomentData's animators or instantiates the matching WildAnimationData
 * prefab and starts its Animator, Animation or UISpriteAnimation, counting each started piece in
 * animationsCount. Each finished piece calls OnAnimationComplete, which on the last one runs the
 * event's callback, removes the head, fades any points display, destroys the instance and starts
 * the next event. The static IsAnimating is set true when an event starts and false when the queue
 * drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;

/// <summary>
/// This sets up the wild card animations.  This proccesses the wild animationEvents
/// given by the boardcontroller.
/// </summary>
public class WildAnimationController : MonoBehaviour
{

	/// <summary>
	/// Static, so shared by every instance; set true when an event starts playing and set false
	/// only in donePlayingAnimations.
	/// </summary>
	public static bool IsAnimating { get; private set; } /** if the boardController should freeze controllers because we are wild animating **/
	
	/// <summary>
	/// Searched by type in playNextAnimation, and the first entry whose type matches the event is
	/// used.
	/// </summary>
	public List<WildAnimationData> wildAnimSets;   /** the list of wild animations we can choose from **/
	/// <summary>
	/// Shows the daub points or reward value; the daub score is shown at most once per queue run,
	/// guarded by hasShownWowPoints.
	/// </summary>
	public WowPointsController wowPoints; 			/** the wow points prefab **/
    /// <summary>
    /// Checked before wildAnimSets: a type found here is played through PlayWowMoment and no prefab
    /// is instantiated.
    /// </summary>
    public List<WowMomentData> WowMomentEntries;
    /// <summary>
    /// Text is rewritten by PlayWowMoment for animators named Points or LoseLevel.
    /// </summary>
    public UILabel ScoreLabel;

	/// <summary>
	/// Index 0 is the event now playing, and it is removed only in OnAnimationComplete, so Count ==
	/// 1 right after an Add means nothing was playing.
	/// </summary>
	private List<WildAnimationEvent> wildAnimationEvents = null; /** the event list of pending animations **/
	private GameObject curItem;  							/** the current displayed animation **/
	private WildAnimationEvent curEvent; 					/** the current displayed event **/
	/// <summary>
	/// Number of completion callbacks still outstanding for curEvent; reset to zero for each event
	/// and decremented in OnAnimationComplete.
	/// </summary>
	private int animationsCount = 0;
	/// <summary>
	/// Set once points or a reward are shown and cleared only when the queue empties, so later
	/// events in the same run skip the daub-score display.
	/// </summary>
	private bool hasShownWowPoints = false;
    
    /// <summary>
    /// Sound ids played in array order for each animation type, in addition to any soundId carried
    /// by the event; unlisted types get no mapped sound.
    /// </summary>
    private Dictionary<WildAnimationType, string[]> SoundMap = new Dictionary<WildAnimationType, string[]>()
    {
        { WildAnimationType.SINGLE_SLINGO, new string[] { "GSKSlingo1" } },
        { WildAnimationType.DOUBLE_SLINGO, new string[] { "GSKSlingo2", "GSKVODoubleSlingoJoker" } },
        { WildAnimationType.TRIPLE_SLINGO, new string[] { "GSKSlingo3", "GSKVOTripleSlingoJoker" } },
        { WildAnimationType.QUAD_SLINGO, new string[] { "GSKSlingo4", "GSKVOQuadSlingo" } },
        { WildAnimationType.WIN_MOMENT, new string[] { "GSKMusicIngameOutroWon" } },
        { WildAnimationType.LOSE_MOMENT, new string[] { "GSKMusicIngameOutroLost" } },
        { WildAnimationType.PATTERN_COMPLETE, new string[] { "GSKSlingo4" } },
        { WildAnimationType.FULL_CARD, new string[] { "GSKFullCardText" } },
        { WildAnimationType.SLINGORAMA, new string[] { "GSKEndgameMusIntro" } },
        { WildAnimationType.BOUNCE_SINGLE_SLINGO, new string[] { "GSKSlingo1" } },
        { WildAnimationType.BOUNCE_DOUBLE_SLINGO, new string[] { "GSKSlingo2" , "GSKVODoubleSlingoJoker" } },
        { WildAnimationType.BOUNCE_TRIPLE_SLINGO, new string[] { "GSKSlingo3", "GSKVOTripleSlingoJoker" } },
        { WildAnimationType.BOUNCE_QUAD_SLINGO, new string[] { "GSKSlingo4", "GSKVOQuadSlingo" } },
        { WildAnimationType.LETS_SPIN, new string[] { "GSKMusicIngameIntro" } }
    };

	/// <summary>
	/// Initialize all variables and register the WildAnimationEvent listener.
	/// </summary>
	private void Start()
	{
		hasShownWowPoints = false;
		// Removed again in OnDestroy.
		EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.WILD_ANIMATION, OnAnimation);
		wildAnimationEvents = new List<WildAnimationEvent>();
		IsAnimating = false;

		// Parses the tweak text as an integer, casts it to WildAnimationType and fires it through
		// the dispatcher, so it passes through the same queue; text that does not parse is
		// ignored.
		TelmeVan.Development.MCM.Tweaks.RegisterTweakTrigger("playWowMoment", v => {
			int wowVal;
			if(int.TryParse(v, out wowVal)) {
				EventDispatcher.TriggerEvent(new WildAnimationEvent((WildAnimationType)wowVal));
			}
		});
	}

	/// <summary>
	/// Called during eventDispatcher.triggerEvent(SlingoEventType.WILD_ANIMATION)
	/// This builds up the wildAnimationEvent queue, and when the queue is
	/// empty it starts playing the animations in the queue.
	/// </summary>
	private void OnAnimation(IEvent e) {
        // Events of any other type are ignored.
        WildAnimationEvent ev = e as WildAnimationEvent;
		if (ev != null) {
			WildAnimationType type = ev.animationType;

			int numEvents = wildAnimationEvents.Count;
			// unique becomes true when an event of the same type is already queued or playing, and
			// such an event is dropped. Example: with [DOUBLE_SLINGO] queued, an incoming
			// DOUBLE_SLINGO is discarded and an incoming FULL_CARD is appended.
			bool unique = false;
			
            for (int i = 0; i < numEvents; i++)
            {
                if (wildAnimationEvents[i].animationType == type)
                {
                    unique = true;
					break;
                }
            }

			if(!unique){
				wildAnimationEvents.Add(ev);
				// Only the first event into an empty queue starts playback; later ones wait until
				// OnAnimationComplete reaches them.
				if (wildAnimationEvents.Count == 1) {
					playNextAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Play the next animation in the wildAnimationQueue
	/// Destroy any animations and events that are no longer relevant
	/// 
	/// If the wild animation contains a sprite (WildCard Select state)
	/// run the animation on the child
	/// 
	/// If the wild animation contains animation controller, fire the default
	/// state of that animation controller.
	/// </summary>
    private void playNextAnimation()
    {
        if (wildAnimationEvents.Count > 0)
        {
            IsAnimating = true;
            // The head is read but not removed; animationsCount starts at zero and each started
            // animation adds one.
            curEvent = wildAnimationEvents[0];
            animationsCount = 0;

            WowMomentData wowMomentData = WowMomentEntries.Find(wowMoment => wowMoment.Type == curEvent.animationType);

            if (wowMomentData != null)
            {
                // A wow moment counts as one piece because PlayWowMoment calls back once, when its
                // animator count reaches zero.
                animationsCount++;
                
                PlayWowMoment(wowMomentData, OnAnimationComplete);

            }
            else
            {
                WildAnimationData wd = wildAnimSets.Find(wild => wild.type == curEvent.animationType);


                if (wd != null)
                {
                    // The instance is parented under this controller and placed at the event's
                    // position and scale.
                    curItem = Instantiate(wd.prefab) as GameObject;
                    curItem.transform.parent = transform;
                    curItem.transform.position = curEvent.position;
                    curItem.transform.localScale = curEvent.scale;
                    SpriteLoader ss = curItem.GetComponentInChildren(typeof(SpriteLoader)) as SpriteLoader;
                    
                    // With a SpriteLoader in the prefab, the state is only broadcast and no
                    // completion callback is counted.
                    if (ss != null) {
                        curItem.BroadcastMessage("OnChangeState", curEvent.animationType.ToString(), SendMessageOptions.DontRequireReceiver);
                    }else {
                        PrefabInstantiator instantiator = curItem.GetComponentInChildren(typeof(PrefabInstantiator)) as PrefabInstantiator;
                        // A PrefabInstantiator child has its instance's SpriteLoader switched to
                        // the event's sprite name.
                        if (instantiator != null && !string.IsNullOrEmpty(curEvent.spriteName))
                        {
                            ss = instantiator.Instance.GetComponent(typeof(SpriteLoader)) as SpriteLoader;
                            ss.OnChangeState(curEvent.spriteName);
                        }

                        // Only one of Animator or Animation is used, Animator first. A
                        // UISpriteAnimation is counted in addition, so a prefab with an Animator
                        // and a UISpriteAnimation needs two callbacks before the event completes.
                        if ( curItem.GetComponentInChildren(typeof(Animator)) != null ) {
                            animationsCount++;
                            Animator anim = curItem.GetComponentInChildren(typeof(Animator)) as Animator;

                            if (anim != null && wd.sequence != null)
                            {
                                // With ignoreTrigger, the sequence plays without the Play trigger.
                                if(curEvent.ignoreTrigger)
                                {
                                    anim.PlayAnimator(wd.sequence, OnAnimationComplete);
                                }
                                else
                                {
                                    anim.PlayAnimator(wd.sequence, "Play", OnAnimationComplete);
                                }
                            }
                        } else if ( curItem.GetComponentInChildren(typeof(Animation)) != null ) {
                            animationsCount++;
                            Animation anim = curItem.GetComponentInChildren(typeof(Animation)) as Animation;
                            anim.PlayAnimation(OnAnimationComplete);
                        }
                        
                        UISpriteAnimation anim2 = curItem.GetComponentInChildren(typeof(UISpriteAnimation)) as UISpriteAnimation;
                        
                        if (anim2 != null) {
                            animationsCount++;
                            StartCoroutine(anim2.PlayWithCallback(OnAnimationComplete));
                        }
                    }
                    // Shows the last daub's points and bonus only once per queue run, and skips
                    // them when no daub result exists.
                    if (wd.showScore && !hasShownWowPoints)
                    {
                        DaubResult lastDaub = UIManager.instance.matrixController.LastDaubResult;

                        if (lastDaub != null)
                        {
                            hasShownWowPoints = true;
                            wowPoints.SetPointsLabels(lastDaub.PointsForDaub.ToString("N0"), lastDaub.BonusPoints.ToString("N0"));
                            wowPoints.PlayConstruct();
                        }
                    }
                    // A positive reward replaces the points text, because SetRewardLabel clears
                    // it. Example: rewardValue 50 shows +50.
                    if (curEvent.rewardValue > 0)
                    {
                        hasShownWowPoints = true;
                        wowPoints.SetRewardLabel("+" + curEvent.rewardValue);
                        wowPoints.PlayRewardConstruct();
                    }
                }
            }

            // The event's own sound and all mapped sounds for its type both play. For example,
            // DOUBLE_SLINGO plays GSKSlingo2, then GSKVODoubleSlingoJoker.
            if (!string.IsNullOrEmpty(curEvent.soundId))
            {
                AudioManager.instance.Play(curEvent.soundId);
            }

            if (SoundMap.ContainsKey(curEvent.animationType))
            {
                foreach (var soundId in SoundMap[curEvent.animationType])
                {
                    AudioManager.instance.Play(soundId);
                }
            }

            // With no wow moment and no prefab for this type, nothing will call back, so the event
            // is completed at once to keep the queue moving.
            if (wowMomentData == null && curItem == null)
            {
                OnAnimationComplete();
            }
		} else {
			donePlayingAnimations();
		}
	}

	/// <summary>
	/// called as a callback for all animations
	/// </summary>
	void OnAnimationComplete() 
	{
		// Each finished piece decrements the count. The <= test also covers the direct call from
		// playNextAnimation, where the count goes from 0 to -1.
		animationsCount--;
		if (animationsCount <= 0 ) {
			if (curEvent != null && curEvent.callback != null) {
				// The callback runs before the event leaves the queue.
				curEvent.callback();
			}
			curEvent = null;
			if (wildAnimationEvents.Count > 0) { wildAnimationEvents.RemoveAt(0); }
			
			// hasShownWowPoints is cleared only after the last event, but the points display fades
			// out after every event once it has been shown.
			if(hasShownWowPoints){
				if(wildAnimationEvents.Count == 0){
					hasShownWowPoints = false;
				}
				wowPoints.PlayDeconstruct();
			}
			Destroy(curItem);
			curItem = null;

			// Runs on its own; the next animation starts without waiting for the unload.
			StartCoroutine(FlushResources());
			if (wildAnimationEvents.Count > 0) {
				playNextAnimation();
			} else {
				donePlayingAnimations();
			}
		}
	}
	
	/// <summary>
	/// After the end of the frame, starts Resources.UnloadUnusedAssets and yields each frame until
	/// the operation reports done.
	/// </summary>
	private IEnumerator FlushResources() {
		// Wait just to be safe.
		yield return new WaitForEndOfFrame();
		var unload = Resources.UnloadUnusedAssets(); 
        
		while (!unload.isDone)
		{ 
            
			// Busy wait until unload of unused resources is complete
			yield return null; 
		}
	}
	

	/// <summary>
	/// Stop Animating.
	/// </summary>
	private void donePlayingAnimations() {
		IsAnimating = false;
	}

	/// <summary>
	/// Raises the destroy event.
	/// Event remove listeners.
	/// </summary>
	void OnDestroy() {
		EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.WILD_ANIMATION, OnAnimation);
	}

    /// <summary>
    /// Plays every animator in the entry at once, deactivates each one as its default play
    /// finishes, and calls onComplete when the countdown reaches zero. Returns true in every case.
    /// </summary>
    public bool PlayWowMoment(WowMomentData wowMomentData, Action onComplete)
    {
        // Counts down in the per-animator callbacks, and onComplete fires at the moment it reaches
        // zero.
        int animationCount = wowMomentData.Animators.Count;

        foreach (var currentAnimator in wowMomentData.Animators)
        {
            if (currentAnimator.name == "Points")
            {
                DaubResult lastDaub = UIManager.instance.matrixController.LastDaubResult;

                if (lastDaub != null)
                {
                    // Shows the sum of daub and bonus points with thousands grouping. For example,
                    // 1200 and 300 give +1,500 under a culture that groups digits with commas.
                    ScoreLabel.text = "+" + (lastDaub.PointsForDaub + lastDaub.BonusPoints).ToString("N0");
                }
            }

            if (currentAnimator.name == "LoseLevel" && ScoreLabel != null)
            {
                SlingoGame slingoGame = SlingoKingdom.instance.currentGame;                
                int[] starPointThresholds = slingoGame.gameData.GetStarPointThresholds();
                // The first star threshold, or 0 when there are none, is the score placed into the
                // localized lose message.
                int starScoreCutoff = (starPointThresholds.Length > 0) ? starPointThresholds[0] : 0;
                ScoreLabel.text = string.Format(Localization.Get("level_lose_devil_message"), starScoreCutoff);
            }
            currentAnimator.PlayDefault(() =>
            {
                currentAnimator.gameObject.SetActive(false);
                animationCount--;

                if (animationCount == 0 && onComplete != null)
                {
                    onComplete();
                }
            });

        }
        return true;
    }
}
