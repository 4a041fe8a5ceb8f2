/*
 * Drives the on-screen icon for one powerup slot. It shows the stock count, blanks the count and
 * blocks clicks while locked, and raises ClickEvent for subscribers. Whenever stock goes from zero
 * to a positive amount after the first assignment, it plays a sound and a particle-and-scale
 * burst. Subclasses fill in UpdateView, GetPowerupTypeId and the Awake/Start hooks; the base class
 * calls UpdateView after each state change.
 */
using System;
using com.pellano.slingo.data;
using DG.Tweening;
using UnityEngine;

public class PowerupIcon : MonoBehaviour 
{
	public PowerupType PowerupType;

	public delegate void PowerupIconDelegate(PowerupIcon powerupIcon);

	public UISprite AddIcon;

	public UILabel instanceLabel;

	public GameObject ActivePulseAnim;
	public GameObject FeaturedRibbon;
	public Transform AllBackings;
	public UISprite PowerupSprite;
	public ParticleSystem ParticleBurst;
	public GameObject Pointer;
	public GameObject IdleParticles;
	public Transform AnimParent;
	public UISprite BackingStandard;
	public UISprite BackingFree;
	public UISprite BackingPremium;

	protected PowerupBgStateType _powerupBgState;

	protected bool locked;

	protected bool hidden;

	public bool Featured { get; protected set; }

	protected bool BurstIsPlaying;

	protected bool StockInitialized;

	/// <summary>
	/// Backing value for Stock; it holds ForceQuantity instead of the assigned value whenever
	/// ForceQuantity is not -1.
	/// </summary>
	protected int stock;
	public int Stock
	{
		get
		{
			return stock;
		}

		set
		{
			// The change test compares the old stock with the incoming value, not the forced one.
			// For example, going from stock 0 to a value of 3 after initialisation sets the label
			// to "3" and plays the sound and burst. A stock of 0 leaves the label text unchanged.
			bool stockChange = stock == 0 && value > 0;
			stock = ForceQuantity != -1 ? ForceQuantity : value;
			if (stock > 0)
			{
				SetInstanceLabel(stock.ToString());
			}

			UpdateView();

			// StockInitialized is still false on the first assignment, so loading an initial stock
			// never plays the burst.
			if (stockChange && StockInitialized)
			{
				AudioManager.instance.Play("GSKConversionClick");
				PlayBurstSequence();
			}

			StockInitialized = true;
		}
	}

	public bool PointerActive
	{
		get
		{
			return Pointer.activeSelf;
		}

		set
		{
			Pointer.SetActive(value);
		}
	}

	/// <summary>
	/// -1 means no override; any other value replaces every assignment to Stock.
	/// </summary>
	protected int ForceQuantity = -1;

	public event PowerupIconDelegate ClickEvent;

	//
	// init
	//
	public virtual void Initialize(Powerup pup)
	{
		// clear burst
		if (ParticleBurst != null)
		{
			ParticleBurst.gameObject.SetActive(false);
		}

		// hide our pulse animation
		ActivePulseAnim.SetActive(false);

		PointerActive = false;
	}

	//
	// MonoBehaviour overrides
	//
	private void Awake()
	{
		OnAwake();
	}

	protected virtual void OnAwake()
	{
	}

	private void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
	}

	private void OnDestroy()
	{
	}

	public virtual void Destroy()
	{
		instanceLabel = null;
	}

	protected virtual string GetPowerupTypeId()
	{
		string id = "none";
		return id;
	}


	//
	// updating UI
	//
	public virtual void UpdateView()
	{
	}

	protected void SetInstanceLabel(string text)
	{
		// A locked icon always shows an empty count, whatever text is passed in.
		if (locked)
		{
			text = String.Empty;
		}

		if (instanceLabel != null)
		{
			instanceLabel.text = text;
		}
	}

	//
	// state handling
	//
	public void Lock(bool isLock = true)
	{
		locked = isLock;
		UpdateView();
	}

	public void Hide()
	{
		hidden = true;
		UpdateView();
	}

	//
	// input handling
	//
	protected virtual bool AreClicksAllowed()
	{
		bool clicksAllowed = true;

		if (locked)
		{
			clicksAllowed = false;
		}

		return clicksAllowed;
	}

	protected virtual void OnClick()
	{
		if (AreClicksAllowed())
		{
			TriggerClickEvent();
		}
	}

	//
	// Trigger connected up classes
	//
	protected virtual void TriggerClickEvent(bool playSound = true)
	{
		// The click sound plays only when something is subscribed, so an unwired icon stays
		// silent.
		if (ClickEvent != null)
		{
			if (playSound)
			{
				AudioManager.instance.Play("GSKPwrupNullClick");
			}

			ClickEvent(this);
		}
	}

	//
	// Powerup Premium style
	//
	public virtual void SetFeatured(bool featured)
	{
		Featured = featured;
		UpdateView();
	}

	/// <summary>
	/// The BurstIsPlaying flag stops a second sequence from starting while it is set. After a 0.1 s
	/// delay the particles fire. Then the backings and the sprite scale to 1.3 over 0.3 s and yoyo
	/// back, which takes about 0.7 s in all before OnBurstSequenceComplete runs.
	/// </summary>
	protected void PlayBurstSequence()
	{
		if (!BurstIsPlaying)
		{
			BurstIsPlaying = true;

			var seq = DOTween.Sequence();
			seq.PrependInterval(.1f).AppendCallback(PlayParticleBurst).Append(AllBackings.DOScale(1.3f, .3f).SetEase(Ease.InBack).SetLoops(2, LoopType.Yoyo)).Join(PowerupSprite.transform.DOScale(1.3f, .3f).SetEase(Ease.InBack).SetLoops(2, LoopType.Yoyo)).OnComplete(OnBurstSequenceComplete);
		}
	}

	private void PlayParticleBurst()
	{
		// Stopping before playing restarts the burst from the beginning if it was still emitting.
		ParticleBurst.gameObject.SetActive(true);
		ParticleBurst.Stop();
		ParticleBurst.Play();
	}

	protected virtual void OnBurstSequenceComplete()
	{
	}

	//
	// Display Powerup
	//
	protected void SetSprite(PowerupType powerupType, int powerupTypeModifier = 0)
	{
		PowerupSprite.spriteName = PowerupUtils.GetSpriteName(powerupType, powerupTypeModifier);
	}

	//
	// powerup active vfx
	//
	protected void HidePulse()
	{
		if (ActivePulseAnim != null)
		{
			ActivePulseAnim.gameObject.SetActive(false);
		}
	}

	protected void ShowPulse()
	{
		if (ActivePulseAnim != null)
		{
			ActivePulseAnim.gameObject.SetActive(true);
		}
	}
}
