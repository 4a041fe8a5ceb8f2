/*
 * Common base for the game's states: Enter and Exit are empty hooks that subclasses override. It
 * also gives subclasses a lookup of the in-game music loop id for the map of the current level.
 */
using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.data;
using TelmeVan.Core;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;

	public class BaseState : IState {
        public BaseState() {
        }


        #region IState implementation

        public virtual void Enter() {
        }

        public virtual void Exit() {
        }

        #endregion

        /// <summary>
        /// Picks the loop id by map: maps 2 to 7 each have their own id. Any other map id, and the
        /// case where no SlingoKingdom instance exists, fall back to the default loop id.
        /// </summary>
        protected string GetInGameMusicLoopId() {
            if(SlingoKingdom.instance == null) {
                return "FENROTORMusicIngameLoop1";
            }

            int mapId = DataManager.Instance.GetMapIdForLevel(SlingoKingdom.instance.currentLevelId);
            string loopId;
            switch(mapId) {
                case 7:
                    loopId = "FENROTORMusicIngameMap7Loop1";
                    break;

                case 6:
                    loopId = "FENROTORMusicIngameMap6Loop1";
                    break;

                case 5:
                    loopId = "FENROTORMusicIngameMap5Loop1";
                    break;

                case 4:
                    loopId = "FENROTORMusicIngameMap4Loop1";
                    break;

                case 3:
                    loopId = "FENROTORMusicIngameMap3Loop1";
                    break;

                case 2:
                    loopId = "FENROTORMusicIngameMap2Loop1";
                    break;

                default:
                    loopId = "FENROTORMusicIngameLoop1";
                    break;
            }

            return loopId;
        }


	} // class
} // namespace
