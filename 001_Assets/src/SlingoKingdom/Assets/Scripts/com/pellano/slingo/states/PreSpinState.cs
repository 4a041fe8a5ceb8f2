/*
 * A game state that enables the spin button and listens for spin events while it is active. Enter
 * subscribes the three handlers and Exit disables the button and removes them, so they only run
 * between those two calls. A spin plays a click sound chosen by the extra-spin and frenzy status,
 * then requests a change to "SpinState".
 */
namespace com.pellano.slingo.states
{
    using UnityEngine;
    using com.pellano.slingo.events;

    public class PreSpinState : BaseState
    {
        public PreSpinState ()
        {

        }

        public override void Enter ()
        {
            EventDispatcher.AddListener (SlingoEventType.SPIN_LOAD, OnSpinLoad);
            EventDispatcher.AddListener (SlingoEventType.SPIN, OnSpin);
            EventDispatcher.AddListener (SlingoEventType.SPIN_BUTTON_CLICK, OnSpinButtonClick);

            UIManager.instance.spinBtn.IsEnabled = true;

            AudioManager.instance.Play("GSKSpinActivate");

            // Reset on every entry, so the count starts from zero each time this state becomes
            // active.
            SlingoKingdom.instance.currentGame.DaubCount = 0;
            
        }

        public override void Exit ()
        {
            UIManager.instance.spinBtn.IsEnabled = false;
            EventDispatcher.RemoveListener (SlingoEventType.SPIN_LOAD, OnSpinLoad);
            EventDispatcher.RemoveListener (SlingoEventType.SPIN, OnSpin);
            EventDispatcher.RemoveListener (SlingoEventType.SPIN_BUTTON_CLICK, OnSpinButtonClick);
        }

        private void OnSpinButtonClick(IEvent e)
        {
            SlingoKingdom.instance.currentGame.gameData.ExitDaubStateNaturalOccured = false;
        }
        

        public void OnSpin (IEvent e)
        {
            // Extra spins take precedence: with any left, the extra-spin sound plays whatever the
            // frenzy mode; otherwise frenzy mode picks the bonus sound over the normal one.
            if (!SlingoKingdom.instance.currentGame.gameData.HasExtraSpins ()) {
                if (!UIManager.instance.frenzyMeterController.IsInFrenzyMode) {
                    AudioManager.instance.Play ("GSKSpinClick");
                } else 
                {
                    AudioManager.instance.Play ("GSKBonusSpinClick");
                }
            } else 
            {
                AudioManager.instance.Play ("GSKExtraSpinSpinClick");
            }
				
            EventDispatcher.TriggerEvent (new com.pellano.slingo.events.ChangeGameStateEvent ("SpinState"));

        }

        public void OnSpinLoad (IEvent e)
        {
            UIManager.instance.hopperController.IsSpinBtnHasBall = true;
        }
    }
}
