/*
 * A powerup that lasts a set number of charges. Begin refills RemainingCharges from InitialCharges
 * and subscribes to two dispatcher events. The first natural exit from the daub state, or the
 * first charge event while not yet consumed, spends the powerup instance through ConsumeInstance.
 * After that, each charge event calls ConsumeCharge, which decrements, notifies
 * ChargeConsumedEvent subscribers and ends the powerup at zero. End and Cancel drop the charge
 * listener, while Destroy drops both listeners and clears the subscribers.
 */
using System;
using com.pellano.slingo.events;
using com.pellano.slingo.utils;

namespace com.pellano.slingo.data.powerups
{
	[Serializable]
	public abstract class BuffPowerup : Powerup
	{
		public class ChargesEventArg : EventArgs
		{
			public int Remainder { get; set; }
			public ChargesEventArg(int remainder)
			{
				Remainder = remainder;
			}
		}

		/// <summary>
		/// Charges tick on spin-button clicks, and Begin, End, Cancel and Destroy all use this
		/// property, so each listener add is matched by a remove.
		/// </summary>
		public SlingoEventType ChargeConsumedEventType
		{
			get
			{
				return SlingoEventType.SPIN_BUTTON_CLICK;
			}
		}

		public int RemainingCharges { get; protected set; }
		public abstract int InitialCharges { get; }
		public event PowerupDelegate ChargeConsumedEvent;

		public BuffPowerup()
		{
			RemainingCharges = InitialCharges;
		}

		public override void Begin()
		{
			RemainingCharges = InitialCharges;
			base.Begin();

			EventDispatcher.AddListener(SlingoEventType.EXIT_DAUB_STATE_NATURAL, OnExitDaubStateNatural);
			EventDispatcher.AddListener(ChargeConsumedEventType, OnChargeConsumeEvent);
		}

		public void ConsumeCharge()
		{
			// Example: with InitialCharges 3, three calls leave 0 and the third also calls End.
			// Subscribers are notified before End, so they see the final remainder of 0.
			RemainingCharges--;
			ChargeConsumedEvent(this);

			if (RemainingCharges <= 0)
			{
				End();
			}
		}

		private void OnExitDaubStateNatural(IEvent e)
		{
			// The listener removes itself on the first natural daub exit, so later exits cannot
			// consume again.
			EventDispatcher.RemoveListener(SlingoEventType.EXIT_DAUB_STATE_NATURAL, OnExitDaubStateNatural);
			if (active && !consumed)
			{
				ConsumeInstance();
			}
		}

		private void OnChargeConsumeEvent(IEvent e)
		{
			if (active)
			{
				// The first click on an unconsumed powerup only spends the instance; charges drop
				// from the next click on.
				if (consumed)
					ConsumeCharge();
				else
					ConsumeInstance();
			}
		}

		public override void Cancel()
		{
			EventDispatcher.RemoveListener(ChargeConsumedEventType, OnChargeConsumeEvent);
			base.Cancel();
		}

		public override void End()
		{
			EventDispatcher.RemoveListener(ChargeConsumedEventType, OnChargeConsumeEvent);
			base.End();
		}

		public override void Destroy()
		{
			EventDispatcher.RemoveListener(SlingoEventType.EXIT_DAUB_STATE_NATURAL, OnExitDaubStateNatural);
			EventDispatcher.RemoveListener(ChargeConsumedEventType, OnChargeConsumeEvent);
			ChargeConsumedEvent = null;
			base.Destroy();
		}

		public void Reset()
		{
			RemainingCharges = InitialCharges;
		}
	}
}
