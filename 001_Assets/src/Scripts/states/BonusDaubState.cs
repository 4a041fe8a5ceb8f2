/*
 * Runs the daub step of the bonus round after each bonus spin. On entering, a coroutine walks the
 * board column by column, tries to daub each cell not yet bonus-daubed with that column's symbol
 * from the latest spin, and counts the daubed cells. When the daubed count plus void cells covers
 * the board, or no spins remain, leftover balls are exploded for points and the machine moves to
 * ResultState. Otherwise it returns to BonusSpinState for another spin. Exit detaches the explode
 * listener.
 */
using System.Collections;
using System.Collections.Generic;

using com.pellano.slingo.events;
using TelmeVan.Core;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;
    using SlingoGame = com.pellano.slingo.engine.game.SlingoGame;
    using Cell = com.pellano.slingo.engine.game.Cell;
    using SpinResultData = com.pellano.slingo.data.SpinResultData;
    using SymbolData = com.pellano.slingo.data.SymbolData;
    using UnityEngine;

    public class BonusDaubState : BaseState {
        private string daubSoundPrefix = "FENROTORSquareSelect";
        private int maxDaubCount = 6;

        public BonusDaubState() {
        }

        #region BaseState implementation

        public override void Enter() {
            // The coroutine runs on the UI manager because this state is a plain object, not a
            // MonoBehaviour.
            UIManager.instance.StartCoroutine(this.CheckDaubs());
        }

        #endregion


        /// <summary>
        /// Awards the configured per-ball explode points for each BALL_EXPLODED event. The listener
        /// is attached only in the end-of-round branch of CheckDaubs.
        /// </summary>
        private void OnBallExploded(IEvent evt) {

            SlingoGame game = SlingoKingdom.instance.currentGame;

            int score = game.gameData.Scores.BallExplodePoints;
            game.gameData.AddScore(score, false, false);
        }

        private IEnumerator CheckDaubs() {

            int column;
            int row;
            int cellsDaubed = 0;

            SlingoGame currentGame = SlingoKingdom.instance.currentGame;
            int cols = currentGame.matrix.matrixData.numCols;
            int rows = currentGame.matrix.matrixData.numRows;

            var spins = currentGame.gameData.spins;
            // The last entry in spins is the spin just made; its reel results are indexed by
            // column, one symbol per column.
            var spinResult = spins[spins.Count - 1];

            var diceResults = spinResult.getReelResults();

            for(column = 0; column < cols; column++) {
                SymbolType diceResult = diceResults[column].symbolType;
                bool columnDaub = false;

                for(row = 0; row < rows; row++) {
                    Vector2 gridPosition = new Vector2(column, row);

                    MatrixController mtxController = UIManager.instance.matrixController;
                    CellItem cellItem = mtxController.GetCellItemFromGridPosition(gridPosition);

                    // Cells already bonus-daubed still count, so cellsDaubed ends as the number of
                    // daubed cells on the whole board, not just this pass's new daubs.
                    if(cellItem.IsBonusDaubed) {
                        cellsDaubed++;
                    }
                    else {
                        Cell cell = mtxController.GetCellFromGridPosition(gridPosition);

                        bool cellDaubed = mtxController.AttemptAndApplyBonusDaub(cell, diceResult);

                        if(cellDaubed) {
                            cellsDaubed++;
                            columnDaub = true;

                            int count = currentGame.gameData.BonusSpinsCount;

                            // The clip index is capped at 5: bonus spin counts 1 to 5 pick
                            // matching clips, and any later spin reuses clip 5.
                            if(count > 5) {
                                count = 5;
                            }

                            AudioManager.instance.Play("FENROTOREndgameDaub" + count);
                        }
                    }

                    if(columnDaub) {
                        yield return new WaitForSeconds(0.2f);
                    }

                }
            }

            // check if we need to explode any balls
            if(cellsDaubed + currentGame.matrix.matrixData.VoidCells.Count >= (cols * rows) || currentGame.gameData.GetRemainingSpinsCount() <= 0) {

                // board is totally daubed or no more balls, so we need to explode whatever balls are in the tube
                if(currentGame.gameData.GetRemainingSpinsCount() > 0) {

                    HopperController hopCtrl = UIManager.instance.hopperController;
                    int scorePerExplodedBall = currentGame.gameData.Scores.BallExplodePoints;

                    // Registered just before the explosions so that each ball's event adds
                    // BallExplodePoints; Exit removes it.
                    EventDispatcher.AddListener(SlingoEventType.BALL_EXPLODED, OnBallExploded);

                    // Yielding on the nested coroutine holds back the state change until the
                    // hopper coroutine finishes.
                    yield return UIManager.instance.StartCoroutine(hopCtrl.ExplodeRemainingBalls(scorePerExplodedBall));
                }

                AudioManager.instance.Stop("FENROTOREndgameMusLoop");
                AudioManager.instance.Play("FENROTOREndgameMusOutro");

                // Game over duh
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent("ResultState"));

            }
            else {
                // Continue the loop, looks like we got more balls to spin
                EventDispatcher.TriggerEvent(new ChangeGameStateEvent("BonusSpinState"));
            }
            yield break;
        }

        /// <summary>
        /// The explode listener is added inside CheckDaubs rather than Enter, so this is where it
        /// is detached when the state ends.
        /// </summary>
        public override void Exit() {
            EventDispatcher.RemoveListener(SlingoEventType.BALL_EXPLODED, OnBallExploded);
        }

        /// <summary>
        /// Plays the prefixed clip numbered daubCount+1, then advances daubCount with a cap of
        /// maxDaubCount (6). Ids therefore run 1 to 7, then stay at 7.
        /// </summary>
        private void PlayDaubSound() {
            string id = daubSoundPrefix + (daubCount + 1);
            AudioManager.instance.Play(id);
            daubCount++;
            if(daubCount > maxDaubCount) {
                daubCount = maxDaubCount;
            }
        }


        private int daubCount { get; set; }
    } // class

} // namespace com.pellano.slingo.states
