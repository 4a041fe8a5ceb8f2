/*
 * Defines the shared lifecycle and inventory rules for one powerup kind. Begin snapshots the
 * Slingo Vision and spin-button state, marks the powerup active and raises BeginEvent. It then
 * optionally plays an intro animation that calls back OnIntroAnimationComplete. End, Cancel and a
 * GAMEPLAY_OVER listener clear the active and consumed flags and raise their events.
 * ConsumeInstance reports one use to the player data, analytics and a local inventory event. The
 * IsUseable, IsPurchasable and IsConsumable checks combine these flags with the held count and
 * with whether a conflicting powerup is currently active.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public abstract class Powerup : System.ICloneable, IPowerup
{
	public abstract PowerupType Type { get; }

	public int TypeId { get; set; }

	public float Value { get; protected set; }

	/// <summary>
	/// Held inventory count, written through InstanceCount so that listeners hear of changes;
	/// ConsumeInstance reads it but never lowers it.
	/// </summary>
	protected int instanceCount;

	public int Charges { get; set; }

	protected bool active;

	protected bool consumed;

	public int TimesConsumed { get; protected set; }

	/// <summary>
	/// Powerup types that block this one while any of them is active; every check that uses the
	/// list asks the powerup manager about these types.
	/// </summary>
	protected List<PowerupType> contentiousPowerupTypes;

	protected bool wasSpinEnabledOnBegin;

	protected bool wasSlingoVisionActiveOnBegin;

	/// <summary>
	/// When true, End makes sure DonePreGameBegin has fired once before EndEvent is raised.
	/// </summary>
	protected bool preGameBegin = false;

	protected bool donePreGameBeginCalled;

	protected bool playIntro = true;

	public event PowerupDelegate BeginEvent;
	public event PowerupDelegate EndEvent;
	public event PowerupDelegate CancelEvent;
	public event PowerupDelegate InstanceConsumedEvent;
	public event PowerupDelegate DonePreGameBeginEvent;
	public event PowerupDelegate InstanceCountChangedEvent;

	public delegate void PowerupDelegate(Powerup powerup);

	/// <summary>
	/// Reads the abstract Type during construction and removes it from the list, so a blocker
	/// breaker or super joker is never blocked by its own type. The GAMEPLAY_OVER listener added
	/// here stays registered until Destroy is called.
	/// </summary>
	public Powerup()
	{
		TimesConsumed = 0;
		contentiousPowerupTypes = new List<PowerupType>();
		contentiousPowerupTypes.Add(PowerupType.PUP_BLOCKER_BREAKER);
		contentiousPowerupTypes.Add(PowerupType.PUP_SUPER_JOKER);
		if (contentiousPowerupTypes.Contains(Type))
		{
			ContentiousPowerupTypes.Remove(Type);
		}
		EventDispatcher.AddListener(SlingoEventType.GAMEPLAY_OVER, OnGameplayOver);
	}

	/// <summary>
	/// Undoes the constructor's listener registration and drops all event subscribers, so nothing
	/// keeps calling back into a discarded powerup.
	/// </summary>
	public virtual void Destroy()
	{
		EventDispatcher.RemoveListener(SlingoEventType.GAMEPLAY_OVER, OnGameplayOver);
		contentiousPowerupTypes.Clear();
		this.BeginEvent = null;
		this.EndEvent = null;
		this.CancelEvent = null;
		this.DonePreGameBeginEvent = null;
		this.InstanceConsumedEvent = null;
		this.InstanceCountChangedEvent = null;
	}

	protected virtual void saveSlingoGameState()
	{
		wasSlingoVisionActiveOnBegin = false;
		if (SlingoKingdom.instance.powerupManager.IsActivePowerup(PowerupType.PUP_SLINGO_VISION) || SlingoKingdom.instance.powerupManager.IsActivePowerup(PowerupType.PUP_PREMIUM_VISION))
		{
			wasSlingoVisionActiveOnBegin = true;
		}
		wasSpinEnabledOnBegin = UIManager.instance.spinBtn.IsEnabled;
	}

	protected virtual void RestoreSlingoGameState()
	{
		// Writes the snapshot straight back, so any Slingo Vision or spin-button change made while
		// this powerup ran is overwritten.
		UIManager.instance.matrixController.isSlingoVision = wasSlingoVisionActiveOnBegin;
		UIManager.instance.spinBtn.IsEnabled = wasSpinEnabledOnBegin;
	}

	public virtual void Begin()
	{
		// The snapshot is taken before BeginEvent handlers run, so it records the state from
		// before any handler changes it.
		saveSlingoGameState();
		active = true;
		consumed = false;
		donePreGameBeginCalled = false;

		if (BeginEvent != null)
		{
			BeginEvent(this);
		}
		
		if (playIntro)
		{
			EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.POWERUP_ACTIVATION, Vector3.zero, Vector3.one, OnIntroAnimationComplete, Type.ToString()));
		}
	}

	public virtual void OnIntroAnimationComplete()
	{
	}

	/// <summary>
	/// Only an active powerup is ended, so an idle one raises no EndEvent when gameplay finishes.
	/// </summary>
	protected virtual void OnGameplayOver(IEvent evt)
	{
		if (isActive())
		{
			End();
		}
	}

	protected virtual void DonePreGameBegin()
	{
		donePreGameBeginCalled = true;
		if (DonePreGameBeginEvent != null)
		{
			DonePreGameBeginEvent(this);
		}
	}

	public virtual void End()
	{
		// Keeps the pre-game signal from being skipped when End comes before the subclass has
		// called DonePreGameBegin itself.
		if (IsPreGameBegin() && !donePreGameBeginCalled)
		{
			DonePreGameBegin();
		}

		active = false;
		consumed = false;

		if (EndEvent != null)
		{
			EndEvent(this);
		}
	}

	/// <summary>
	/// Unlike End, this never raises DonePreGameBeginEvent, even for a pre-game powerup.
	/// </summary>
	public virtual void Cancel()
	{
		active = false;
		consumed = false;
		
		if (CancelEvent != null)
		{
			CancelEvent(this);
		}
	}	

	//
	// uses 1 instance and triggers powerup consumed event
	//
	public void ConsumeInstance()
	{
		// The counter rises on every call, but the player data, analytics, local event and
		// InstanceConsumedEvent fire only when instanceCount is above zero.
		TimesConsumed++;

		if (instanceCount > 0)
		{
			consumed = true;

			DataManager.Instance.GetCurrentPlayer().UsePowerup(TypeId);
			DrareVanManager.Instance.DispatchPowerupUsageEvent(Type.ToString(), 1);
			Dictionary<PowerupType, int> powerupUsed = new Dictionary<PowerupType, int>();
			powerupUsed[Type] = 1;
			ConsumeInventoryLocalEvent localEvent = new ConsumeInventoryLocalEvent(powerupUsed);
			EventDispatcher.TriggerEvent(localEvent);
			
			if (this.InstanceConsumedEvent != null)
			{
				this.InstanceConsumedEvent(this);
			}
		}
	}

	public int InstanceCount
	{
		get
		{
			return instanceCount;
		}

		set
		{
			// Raises the event only on a real change; for example, setting 2 when the count is
			// already 2 notifies no one.
			int lastInstanceCount = instanceCount;
			instanceCount = value;

			if (lastInstanceCount != instanceCount)
			{
				if (this.InstanceCountChangedEvent != null)
				{
					this.InstanceCountChangedEvent(this);
				}
			}
		}
	}

	public List<PowerupType> ContentiousPowerupTypes
	{
		get
		{
			return contentiousPowerupTypes;
		}
	}

	/// <summary>
	/// Differs from IsPurchasable only in needing a count above zero rather than exactly zero. For
	/// example, a PUP_SUPER_JOKER powerup keeps only PUP_BLOCKER_BREAKER in its list, so it is
	/// neither useable nor purchasable while a blocker breaker is active.
	/// </summary>
	public virtual bool IsUseable()
	{
		bool isUseable = false;
		bool active = isActive();
		if (!active && InstanceCount > 0 && AdditionalQualificationsForEnableMet() 
			&& SlingoKingdom.instance.powerupManager.AreAnyPowerupTypesActive(contentiousPowerupTypes) == false)
		{
			isUseable = true;
		}

		return isUseable;
	}

	public bool IsPurchasable()
	{
		bool isPurchasable = false;
		bool active = isActive();
		if (!active && InstanceCount == 0 && AdditionalQualificationsForEnableMet() 
			&& SlingoKingdom.instance.powerupManager.AreAnyPowerupTypesActive(contentiousPowerupTypes) == false)
		{
			isPurchasable = true;
		}
		return isPurchasable;
	}

	public bool IsConsumable()
	{
		bool isConsumable = false;
		// Looks only at the consumed flag and at conflicting types; the active flag and the held
		// count are not checked here.
		if (!IsConsumed() && SlingoKingdom.instance.powerupManager.AreAnyPowerupTypesActive(contentiousPowerupTypes) == false)
		{
			isConsumable = true;
		}
		return isConsumable;
	}

	/// <summary>
	/// Hook for subclasses to add conditions; both IsUseable and IsPurchasable require it to return
	/// true.
	/// </summary>
	protected virtual bool AdditionalQualificationsForEnableMet()
	{
		return true;
	}

	public bool isActive()
	{
		return active;
	}

	public bool IsConsumed()
	{
		return consumed;
	}

	private bool isCharged()
	{
		return Charges > 0;
	}

	//
	// clone
	//
	public object Clone()
	{
		return DeepClone();
	}

	/// <summary>
	/// MemberwiseClone copies the fields one by one, so the copy shares the same
	/// contentiousPowerupTypes list and the event subscribers held at the moment of cloning.
	/// </summary>
	public Powerup DeepClone()
	{
		return (Powerup)MemberwiseClone();
	}

	public bool IsPreGameBegin()
	{
		return preGameBegin;
	}
}
