/*
 * Powerup that highlights the reels for a joker on the spin after it begins. Begin shows the
 * highlight and subscribes to spin button clicks and spin ends. The click consumes the instance,
 * and the next spin end calls End, which removes the highlight and both listeners. Cancel also
 * removes them, and Destroy drops the listeners.
 */
namespace com.pellano.slingo.data.powerups
{
	using System;
	using UnityEngine;
	using com.pellano.slingo.events;
	using Holoville.HOTween;
	
	[Serializable]
	public class NextSpinJoker : Powerup
	{
		public NextSpinJoker()
		{

		}

		public override PowerupType Type
		{
			get { return PowerupType.PUP_NEXT_SPIN_JOKER; }
		}	
		
		private void AddEventListeners()
		{
			EventDispatcher.AddListener(SlingoEventType.SPIN_END, OnSpinEnd);
			EventDispatcher.AddListener(SlingoEventType.SPIN_BUTTON_CLICK, OnSpinButtonClick);
		}
		
		private void RemoveEventListeners()
		{
			EventDispatcher.RemoveListener(SlingoEventType.SPIN_END, OnSpinEnd);
			EventDispatcher.RemoveListener(SlingoEventType.SPIN_BUTTON_CLICK, OnSpinButtonClick);
		}
		
        override public void Begin()
        {
			base.Begin();
		
			UIManager.instance.reelSetController.PlayJokerPlusHighlight();
			
			AddEventListeners();
		}

		override public void End()
		{
			UIManager.instance.reelSetController.StopJokerPlusHighlight();
			
			RemoveEventListeners();
			
			base.End();
		}
		
		override public void Cancel()
		{
			UIManager.instance.reelSetController.StopJokerPlusHighlight();
			
			RemoveEventListeners();
			
			base.Cancel();
		}
		
		public override void Destroy()
		{
			RemoveEventListeners();

			base.Destroy();
		}
		
		protected void OnSpinButtonClick(IEvent e)
		{
			ConsumeInstance();
		}
		
		protected void OnSpinEnd(IEvent e)
		{
			// A spin end that comes before any click leaves consumed false, so the powerup stays
			// running.
			if(active && consumed)
			{
				End();
			}
		}
	}
}
