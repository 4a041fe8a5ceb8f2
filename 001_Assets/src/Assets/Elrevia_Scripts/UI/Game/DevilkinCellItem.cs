/*
 * Drives the animations on one grid cell that hosts a devilkin: a pulsing border, random peek
 * animations whose clicks are passed on to listeners, a flip animation that holds back the new
 * cell data until it ends, and hit or splat animations on removal. AddDevilkin starts the cycle.
 * Update calls DevilkinPeek once the scheduled time passes, and each finished peek or flip
 * schedules the next one through TriggerDevilkinPeek. Each animation raises its sprite above the
 * cell's widgets and later restores the depth kept in the shared CellDepth field.
 */
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class DevilkinCellItem : MonoBehaviour {
	public UISprite DevilkinCellBorder;
	public List<Transform> flipAnimations;
	public List<UISpriteAnimation> peekAnimations;
	public List<UISpriteAnimation> hitAnimations;
	public UISpriteAnimation SplatAnimation;

	/// <summary>
	/// Null or empty means the cell has no devilkin, and peeks and removal are then skipped.
	/// </summary>
	protected string DevilkinId;
	/// <summary>
	/// Original sprite depth, saved before an animation is raised. Peek, flip and hit all share
	/// this one field, so each new animation overwrites it.
	/// </summary>
	protected int CellDepth;
	/// <summary>
	/// Time in realtimeSinceStartup seconds after which Update may start the next peek.
	/// </summary>
	protected float DevilkinPeekStart;
	/// <summary>
	/// These three fields hold the index into hitAnimations, peekAnimations or flipAnimations of
	/// the animation now showing; -1 means none of that kind is showing.
	/// </summary>
	protected int DevilkinHitId = -1;
	protected int DevilkinPeekId = -1;
	protected int DevilkinFlipId = -1;
	protected float DevilkinPeekDelay = 3f;
	protected float DevilkinPeekVariance = 0.75f;
	/// <summary>
	/// True once the scheduled peek has started or been cancelled; Update waits until
	/// TriggerDevilkinPeek clears it.
	/// </summary>
	protected bool DevilkinPeeked;
	/// <summary>
	/// Held during a flip so the new cell data is applied only when the flip animation ends.
	/// </summary>
	protected CellItem CellToChange;
	protected Cell CellData;
	protected bool FlipInProgress;
	private UIButton currentButton;
	private Tweener borderTween;
	/// <summary>
	/// Created on first use and shared by every instance.
	/// </summary>
	private static System.Random randomizer;
    private DevilkinClickedDelegate devilkinClicked;
    private DevilkinPeekCompleteDelegate devilkinPeekComplete;
    private DevilkinHitCompleteDelegate devilkinHitComplete;
    public delegate void DevilkinClickedDelegate(DevilkinCellItem cellItem);
    public delegate void DevilkinPeekCompleteDelegate(DevilkinCellItem cellItem);
    public delegate void DevilkinHitCompleteDelegate(DevilkinCellItem cellItem, KeyValuePair<DevilkinPest, Cell> devilkinMove);

    public event DevilkinClickedDelegate DevilkinClickedEvent {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.devilkinClicked = (DevilkinClickedDelegate)
                Delegate.Combine(this.devilkinClicked, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.devilkinClicked = (DevilkinClickedDelegate)
                Delegate.Remove(this.devilkinClicked, value);
		}
    }

    public event DevilkinPeekCompleteDelegate DevilkinPeekedEvent {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.devilkinPeekComplete = (DevilkinPeekCompleteDelegate)
                Delegate.Combine(this.devilkinPeekComplete, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.devilkinPeekComplete = (DevilkinPeekCompleteDelegate)
                Delegate.Remove(this.devilkinPeekComplete, value);
		}
    }

    public event DevilkinHitCompleteDelegate DevilkinHitEvent {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
			this.devilkinHitComplete = (DevilkinHitCompleteDelegate)
                Delegate.Combine(this.devilkinHitComplete, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove {
			this.devilkinHitComplete = (DevilkinHitCompleteDelegate)
                Delegate.Remove(this.devilkinHitComplete, value);
        }
    }

    /// <summary>
    /// Not set inside this class; DevilkinHitEvent passes it on unchanged when the hit animation
    /// ends.
    /// </summary>
    public KeyValuePair<DevilkinPest, Cell> UpcomingDevilkinMove { get; set; }

    private void Update() {
		// Starts a peek once the scheduled time has passed, unless a peek already ran for this
		// schedule or a flip animation is showing.
		if (!this.DevilkinPeeked && Time.realtimeSinceStartup > this.DevilkinPeekStart && this.DevilkinFlipId == -1) {
		    this.DevilkinPeek();
        }
    }

    private void OnDestroy() {
		// Unhooks the click handler and kills the endlessly looping border tween so that neither
		// outlives this object.
		if (this.currentButton != null) {
            EventDelegate.Remove(this.currentButton.onClick, 
                                 this.OnPeekClick);
			this.currentButton = null;
		}
		
		if (this.borderTween != null) {
			this.borderTween.Kill();
			this.borderTween = null;
		}
    }

	public void TriggerDevilkinPeek(float delayBetweenPeeks = 3f, float delayBetweenPeekVariance = 0.75f) {
		// While a flip is showing nothing is rescheduled, because the flip's completion schedules
		// the next peek itself.
		if (this.DevilkinFlipId == -1) {
			this.DevilkinPeekDelay = delayBetweenPeeks;
			this.DevilkinPeekVariance = delayBetweenPeekVariance;
			// Example: called at 100 s with the defaults, the next peek starts somewhere between
			// 103 and 103.75 s.
			this.DevilkinPeekStart = Time.realtimeSinceStartup + this.DevilkinPeekDelay + this.DevilkinPeekVariance * UnityEngine.Random.Range(0f, 1f);
			this.DevilkinPeeked = false;
		}
    }

	public void ShowCellFlipAnimation(int x, int y, CellItem cellToChange, Cell cellData) {
		// Maps the offsets x and y, each from -1 to 1, onto a 3-by-3 index: x = 0, y = 1 gives 3 +
		// 2 = 5, and x = -1, y = -1 gives 0.
		int num = ((x + 1) * 3) + (y + 1);
		if (num > -1 && num < this.flipAnimations.Count) {
			// Any showing peek is hidden so that it does not overlap the flip.
			this.HidePeekAnimation();
			this.DevilkinFlipId = num;
			Transform flipAnimation = this.flipAnimations[this.DevilkinFlipId];
			flipAnimation.gameObject.SetActive(true);
			UISpriteAnimation[] componentsInChildren = flipAnimation.GetComponentsInChildren<UISpriteAnimation>();
			for (int i = 0; i < componentsInChildren.Length; i++) {
				UISpriteAnimation component = componentsInChildren[i];
				UISprite sprite = component.GetComponent<UISprite>();
				// Only the first child's original depth is saved, and every child gets that depth
				// back when the flip ends.
				if (i == 0) {
					this.CellDepth = sprite.depth;
				}
				sprite.depth = NGUITools.CalculateNextDepth(base.gameObject);
				component.gameObject.SetActive(true);
				// Only the first child reports completion; the others just play alongside it.
				if (i == 0) {
					this.FlipInProgress = true;
					base.StartCoroutine(component.PlayWithCallback(new Action(this.OnSpriteFlipAnimComplete)));
					AudioManager.instance.Play("GSKDevilkinChangesNumber");
					this.CellToChange = cellToChange;
					this.CellData = cellData;
				} else {
					base.StartCoroutine(component.Play());
                }
			}
		} else {
			// Offsets that have no flip animation apply the new cell data at once.
			cellToChange.SetCell(cellData);
        }
    }

    private void DevilkinPeek() {
		// A running flip marks this peek as done and schedules the next one.
		if (this.FlipInProgress) {
			this.DevilkinPeeked = true;
			this.TriggerDevilkinPeek(3f, 0.75f);
        }

		if (this.peekAnimations != null && !string.IsNullOrEmpty(this.DevilkinId)) {
            this.HidePeekAnimation();
            // Picks a random peek; the call just above hides the previous one, so only one peek
            // shows at a time.
            this.DevilkinPeekId = RandomProvider.GetThreadRandom().Next() % this.peekAnimations.Count;

            UISpriteAnimation cellPeekAnim = this.peekAnimations[this.DevilkinPeekId];
			UISprite peekSprite = cellPeekAnim.GetComponent<UISprite>();
			this.CellDepth = peekSprite.depth;
			// CalculateNextDepth gives a depth above the widgets under this object, so the peek
			// draws on top.
			peekSprite.depth = NGUITools.CalculateNextDepth(base.gameObject);

			cellPeekAnim.gameObject.SetActive(true);
			// A peek that has a UIButton passes its clicks to DevilkinClickedEvent until the peek
			// is deactivated.
			UIButton component = cellPeekAnim.GetComponent<UIButton>();
			if (component != null) {
				this.currentButton = component;
				EventDelegate.Add(component.onClick, 
                                  new EventDelegate.Callback(OnPeekClick));
            }

			// Gives a one-in-three chance of playing the taunt sound.
			if (this.GetRandomizer().Next(3) == 0) {
				AudioManager.instance.Play("GSKDevilkinTaunts1");
            }
            base.StartCoroutine(cellPeekAnim.PlayWithCallback(OnDevilkinPeekComplete));
        }
		// Set even when no peek could play, so Update stops retrying until the next
		// TriggerDevilkinPeek.
		this.DevilkinPeeked = true;
    }

	private System.Random GetRandomizer() {
		if (randomizer == null) {
			randomizer = new System.Random();
        }
        return randomizer;
    }

	public string GetDevilkinId() {
		return this.DevilkinId;
    }

	public virtual void AddDevilkin(string id) {
		this.DevilkinId = id;

        if (peekAnimations != null) {
            DevilkinPeekId = RandomProvider.GetThreadRandom().Next() % peekAnimations.Count;
            UISpriteAnimation anim = peekAnimations[this.DevilkinPeekId];
            UISprite sprite = anim.GetComponent<UISprite>();

            anim.gameObject.SetActive(true);
            // Unlike DevilkinPeek, this first peek plays through autoPlay, with no completion
            // callback and no click hookup.
            anim.autoPlay = true;

            CellDepth = sprite.depth;
            sprite.depth = NGUITools.CalculateNextDepth(base.gameObject);
            AudioManager.instance.Play("GSKDevilkinAppears");

			if (DevilkinCellBorder != null) {
				DevilkinCellBorder.gameObject.SetActive(true);
				DevilkinCellBorder.alpha = 0f;
				// Fades the border alpha from 0 to 1 over 0.5 s and back again, looping forever
				// (-1 loops, yoyo) until the tween is killed.
				borderTween = HOTween.To(DevilkinCellBorder, 0.5f, new TweenParms().Prop("alpha", 1).Loops(-1, LoopType.Yoyo));
			}

            TriggerDevilkinPeek(3f, 0.75f);
        } else {
			Debug.LogError("Failed to setup in AddDevilkin()");
        }
    }

	/// <summary>
	/// With hitOnly, a random hit animation plays and its index is recorded so
	/// OnSpriteHitAnimComplete can restore it. Otherwise the splat plays and DevilkinHitId stays
	/// -1.
	/// </summary>
	private void AnimateDevilkinRemoval(bool hitOnly) {
		UISpriteAnimation sprite = null;
		if (hitOnly) {
			if (this.hitAnimations != null) {
				this.DevilkinHitId = RandomProvider.GetThreadRandom().Next() % this.hitAnimations.Count;
				sprite = this.hitAnimations[this.DevilkinHitId];
            }
        } else {
			sprite = this.SplatAnimation;
        }

		if (sprite != null) {
			UISprite spriteToAlter = sprite.GetComponent<UISprite>();
			this.CellDepth = spriteToAlter.depth;
			spriteToAlter.depth = NGUITools.CalculateNextDepth(base.gameObject);
			sprite.gameObject.SetActive(true);
			AudioManager.instance.Play("GSKDevilkinDies1");
			base.StartCoroutine(sprite.PlayWithCallback(this.OnSpriteHitAnimComplete));
        }
    }

	public void RemoveDevilkin(bool playAnim, bool hitOnly) {
		// Does nothing when the cell has no devilkin, so repeated calls have no further effect.
		if (!string.IsNullOrEmpty(this.DevilkinId)) {
			this.HidePeekAnimation();
			if (playAnim) {
				this.AnimateDevilkinRemoval(hitOnly);
            }

			if (this.DevilkinCellBorder != null) {
				// The looping pulse is killed before the fade-out so that two tweens are not
				// driving alpha at once.
				if (this.borderTween != null) {
					this.borderTween.Kill();
					this.borderTween = null;
				}
				HOTween.To(this.DevilkinCellBorder, 0.5f, "alpha", 0);
            }
			// Cleared here, before any hit animation ends, so later peeks and removals already see
			// no devilkin.
			this.DevilkinId = string.Empty;
		}
    }

	private void HidePeekAnimation() {
		// Setting DevilkinPeeked also stops Update from starting a new peek until one is
		// rescheduled.
		if (this.peekAnimations != null && this.DevilkinPeekId > -1) {
            this.DevilkinPeeked = true;
            this.DeactivatePeekAnimation();
		}
    }

	private void DeactivatePeekAnimation() {
		UISpriteAnimation cellPeekAnim = this.peekAnimations[this.DevilkinPeekId];
		cellPeekAnim.gameObject.SetActive(false);
        // Restores the depth that was saved when the peek was raised.
        cellPeekAnim.GetComponent<UISprite>().depth = CellDepth;

		if (this.currentButton != null) {
			EventDelegate.Remove(this.currentButton.onClick, new EventDelegate.Callback(this.OnPeekClick));
			this.currentButton = null;
        }
		this.DevilkinPeekId = -1;
    }

	private void OnDevilkinPeekComplete() {
		// If the peek was already hidden early, by a flip or a removal, no new peek is scheduled
		// and no event is raised.
		if (this.DevilkinPeekId > -1) {
			this.DeactivatePeekAnimation();
			this.TriggerDevilkinPeek(3f, 0.75f);
			if (this.devilkinPeekComplete != null) {
				this.devilkinPeekComplete(this);
            }
        }
    }

	private void OnPeekClick() {
		if (this.devilkinClicked != null) {
			this.devilkinClicked(this);
        }
    }

	private void OnSpriteFlipAnimComplete() {
		if (this.DevilkinFlipId > -1) {
			Transform flipAnimation = this.flipAnimations[this.DevilkinFlipId];
			UISpriteAnimation[] componentsInChildren = flipAnimation.GetComponentsInChildren<UISpriteAnimation>();
			int i = 0;
			int num2 = componentsInChildren.Length;
			while (i < num2) {
				UISpriteAnimation component = componentsInChildren[i];
				UISprite sprite = component.GetComponent<UISprite>();
				// Puts back the depth that ShowCellFlipAnimation saved from the first child.
				sprite.depth = CellDepth;
				i++;
			}
			flipAnimation.gameObject.SetActive(false);

			this.DevilkinFlipId = -1;
			// Applies the cell data that was held back while the flip played.
			this.CellToChange.SetCell(this.CellData);
			this.CellToChange = null;
			this.CellData = null;
			EventDispatcher.TriggerEvent(new CellFlipCompleteEvent());
        }
		// Cleared, and the next peek scheduled, even when no flip index was set.
		this.FlipInProgress = false;
		this.TriggerDevilkinPeek(3f, 0.75f);
    }

	private void OnSpriteHitAnimComplete() {
		// A splat leaves DevilkinHitId at -1, so only the hit event below fires.
		if (this.DevilkinHitId > -1) {
			UISpriteAnimation animation = this.hitAnimations[this.DevilkinHitId];
			animation.GetComponent<UISprite>().depth = CellDepth;
			animation.gameObject.SetActive(false);
			this.DevilkinHitId = -1;
        }
        DevilkinId = string.Empty;
        if (devilkinHitComplete != null) {
            devilkinHitComplete(this, UpcomingDevilkinMove);
        }
    }
}
