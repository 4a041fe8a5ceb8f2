/*
 * A reel set controller whose override of ApplyReelEventBySymbol does nothing, so no per-symbol
 * reel event is applied.
 */
using UnityEngine;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;
using com.pellano.slingo.game;

namespace com.pellano.slingo.pve {
    public class PVEReelSetController : com.pellano.slingo.game.ReelSetController {
        public override void ApplyReelEventBySymbol(SymbolData sd, ReelItem currentReelItem)
        {
        }
    } // class

} // namespace com.pellano.slingo.pve
