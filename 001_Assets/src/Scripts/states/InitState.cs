using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo.events;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.states {

    /// <summary>
    /// Builds the level: initialises the view controllers, creates the level's powerups, plays the construct
    /// animations, begins the equipped pre-game powerups one after the other, starts the devil's board of a race level
    /// (PVEManager), then hands over to PreSpinState.
    /// </summary>
    public class InitState : BaseState {
        private const int EXTRA_SPINS_PER_BALL_PACK = 4;
        private const int PVE_LEVEL_TYPE = 2;
        private const string PVE_PREFAB_PATH = "Prefabs/PVE/PVERace";

        public InitState() {
        }

        #region BaseState Implementation

        public override void Enter() {
            UIManager.instance.StartCoroutine(this.Initialize());
        }

        #endregion

        private IEnumerator Initialize() {
            // every game element's Start (some deactivate themselves) must have run before it is initialised
            yield return null;

            SlingoKingdom kingdom = SlingoKingdom.instance;
            SlingoGame game = kingdom.currentGame;
            UIManager ui = UIManager.instance;

            ui.matrixController.Initialize(game);
            ui.reelSetController.Initialize(game, ui.matrixController);
            ui.frenzyMeterController.Initialize(game);
            List<int> ballPacks = kingdom.currentPlayer.GetBallPacksEquipped();
            ui.hopperController.Initialize(ballPacks != null ? ballPacks.Count * EXTRA_SPINS_PER_BALL_PACK : 0);

            List<Powerup> powerups = new List<Powerup>();
            foreach(Powerup levelPowerup in game.gameData.powerups) {
                powerups.Add(kingdom.powerupManager.CreatePowerup(levelPowerup.Type));
            }
            ui.powerupController.Initialize(powerups);
            kingdom.powerupManager.UpdateInstanceCountsFromInventory();

            AudioManager.instance.Play(this.GetInGameMusicLoopId());
            EventDispatcher.TriggerEvent(new GameConstructAnimStartEvent());

            while(!ui.hopperController.hopperIsConstructed) {
                yield return null;
            }
            EventDispatcher.TriggerEvent(new WildAnimationEvent(WildAnimationType.LETS_SPIN));

            foreach(Powerup powerup in powerups) {
                if(powerup.IsPreGameBegin() && kingdom.currentPlayer.IsPowerupEquipped(powerup.Type)) {
                    bool done = false;
                    Powerup.PowerupDelegate onDone = p => done = true;
                    powerup.DonePreGameBeginEvent += onDone;
                    powerup.Begin();
                    while(!done) {
                        yield return null;
                    }
                    powerup.DonePreGameBeginEvent -= onDone;
                }
            }

            // a race level: the devil plays its own board beside the player's
            if(game.gameData.LevelData.levelType == PVE_LEVEL_TYPE) {
                NGUITools.AddChild(ui.gameObject, (GameObject)Resources.Load(PVE_PREFAB_PATH));
                yield return null;
                PVEManager.Instance.Initialize();
            }

            // a level with a tutorial shows its first step before the first spin
            if(TutorialManager.Instance.IsTutorialConstructed) {
                TutorialManager.Instance.PlayNextTutorial();
            }

            // a pre-game powerup (fireworks) may already have moved the game on
            if(kingdom.GameStateMachine.CurrentStateId == GameState.INIT_STATE) {
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent(GameState.PRE_SPIN_STATE));
            }
        }
    } // class
} // namespace com.pellano.slingo.states
