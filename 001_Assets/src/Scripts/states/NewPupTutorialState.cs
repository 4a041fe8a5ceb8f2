/*
 * A game state that pushes the powerup tutorial popup on Enter and moves to PRE_SPIN_STATE once
 * that same popup is popped. Exit drops the listener and the popup reference.
 */
using UnityEngine;

using com.pellano.slingo.events;

namespace com.pellano.slingo.states {

    /// <summary>
    /// Shows the new powerup tutorial popup, then goes on to the next spin when it is closed.
    /// </summary>
    public class NewPupTutorialState : BaseState {
        private GameObject tutorialPopup;

        public NewPupTutorialState() {
        }

        #region BaseState Implementation

        public override void Enter() {
            // Listens before the push, and the handler compares against tutorialPopup, which is
            // set on the next line.
            EventDispatcher.AddListener(SlingoEventType.POPUP_POP, OnPopupPop);

            this.tutorialPopup = PopupManager.Instance.RequestPush(JokerPlusTutorialController.PrefabPath, true);
            JokerPlusTutorialController tutorial = this.tutorialPopup.GetComponent<JokerPlusTutorialController>();
            tutorial.Configure();
            tutorial.AnimateClaimSequence();
        }

        public override void Exit() {
            EventDispatcher.RemoveListener(SlingoEventType.POPUP_POP, OnPopupPop);
            this.tutorialPopup = null;
        }

        #endregion

        private void OnPopupPop(IEvent e) {
            // Pops of any other popup are ignored, so only closing this tutorial advances the
            // game.
            if(((PopupPopEvent)e).Popup.gameObject == this.tutorialPopup) {
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.PRE_SPIN_STATE));
            }
        }
    } // class
} // namespace com.pellano.slingo.states
