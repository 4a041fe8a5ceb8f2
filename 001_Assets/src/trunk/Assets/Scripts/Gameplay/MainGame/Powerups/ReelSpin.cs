/*
 * Buff powerup with three charges that records which reels should spin again. Begin adds listeners
 * for used reels and spin clicks. A used reel showing a number or any joker symbol sets IsRespin
 * and adds its index, and the next spin click clears both. End and Destroy remove the listeners,
 * and the powerup can be enabled only in PreSpinState.
 */
using System.Collections.Generic;
using com.pellano.slingo.events;

namespace com.pellano.slingo.data.powerups {
    [System.Serializable]
    public class ReelSpin : BuffPowerup {
        public bool IsRespin { get; private set; }

        public override PowerupType Type { get { return PowerupType.PUP_REEL_SPIN; } }

        public override int InitialCharges { get { return 3; } }

        /// <summary>
        /// Indices in the order reels were used; the same reel can appear more than once. Set to
        /// null by Destroy.
        /// </summary>
        private List<int> reelIndicesToRespin;

        public ReelSpin()
            : base() {
            this.reelIndicesToRespin = new List<int>();
            this.IsRespin = false;
        }

        public override void Begin() {
            base.Begin();
            EventDispatcher.AddListener(SlingoEventType.REEL_USED, OnReelUsed);
            EventDispatcher.AddListener(SlingoEventType.SPIN_BUTTON_CLICK, OnSpinClick);
        }

        public override void End() {
            EventDispatcher.RemoveListener(SlingoEventType.REEL_USED, OnReelUsed);
            EventDispatcher.RemoveListener(SlingoEventType.SPIN_BUTTON_CLICK, OnSpinClick);
            base.End();
        }

        public override void Destroy() {
            EventDispatcher.RemoveListener(SlingoEventType.REEL_USED, OnReelUsed);
            EventDispatcher.RemoveListener(SlingoEventType.SPIN_BUTTON_CLICK, OnSpinClick);
            this.reelIndicesToRespin.Clear();
            this.reelIndicesToRespin = null;
            base.Destroy();
        }

        #region Virtual Methods

        protected override bool AdditionalQualificationsForEnableMet() {
            bool met = false;
            // Exact match on the state id string; in any other state the powerup cannot be
            // enabled.
            if (SlingoKingdom.instance.GameStateMachine.CurrentStateId == "PreSpinState") {
                met = true;
            }
            return met;
        }

        #endregion

        #region Event Listeners

        private void OnSpinClick(com.pellano.slingo.events.IEvent evt) {
            this.ClearRespinStatus();
        }

        private void OnReelUsed(com.pellano.slingo.events.IEvent evt) {
            ReelUsedEvent ev = evt as ReelUsedEvent;
            if (ev != null) {
                ReelItem reelItem = ev.ReelItem;
                if (reelItem != null) {
                    switch (reelItem.Symbol.symbolType) {
                        case SymbolType.SYM_NUMBER:
                        case SymbolType.SYM_JOKER:
                        case SymbolType.SYM_SUPER_JOKER:
                        case SymbolType.SYM_NEXT_SPIN_JOKER:
                        case SymbolType.SYM_FRIENDLY_JOKER:
                            this.IsRespin = true;
                            this.reelIndicesToRespin.Add(reelItem.ReelIndex);
                            break;
                        // Reels with any other symbol type leave the respin status unchanged.
                        default:
                            break;
                    }
                }
            }
        }

        #endregion

        public void ClearRespinStatus() {
            this.IsRespin = false;
            // Checked because Destroy sets the list to null.
            if (this.reelIndicesToRespin != null) {
                this.reelIndicesToRespin.Clear();
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so the next spin click empties what the caller
        /// holds; after Destroy it returns null.
        /// </summary>
        public List<int> GetReelIndicesToRespin() {
            return this.reelIndicesToRespin;
        }
    }
}
