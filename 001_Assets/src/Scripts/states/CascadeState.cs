/*
 * Holds the game still while a completed slingo animates. Entering blocks input and waits for
 * SLINGO_ANIM_DONE, which re-checks daubable cells and moves to the post-daub state. Exit unblocks
 * input and detaches the listener.
 */
using TelmeVan.Core;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.engine.game;

using UnityEngine;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;

    public class CascadeState : BaseState {
        /// <summary>
        /// One blocker per state instance; Enter enables it and Exit disables it, so the two calls
        /// must stay paired.
        /// </summary>
        InputBlockerController inputBlockerController = new InputBlockerController();

        public CascadeState() {
        }


        #region BaseState Implementation
        public override void Enter() {
            inputBlockerController.EnableInputBlocker();

            EventDispatcher.AddListener(SlingoEventType.SLINGO_ANIM_DONE, OnSlingoAnimDone);
        }

        public override void Exit() {
            inputBlockerController.DisableInputBlocker();
            EventDispatcher.RemoveListener(SlingoEventType.SLINGO_ANIM_DONE, OnSlingoAnimDone);
        }
        #endregion

        public void OnSlingoAnimDone(IEvent e) {
            // the slingo's cells hold new numbers: the reels left may daub them; the post-daub state carries on
            UIManager.instance.reelSetController.ReevaluateDaubable();
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.POST_DAUB_STATE));
        }


    } // class
} // namespace com.pellano.slingo.states
