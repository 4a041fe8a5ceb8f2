/*
 * Runs the offer of extra spins when the player's moves are used up. Enter attaches option and
 * game-over listeners, waits for wild animations to stop plus a one-second pause, then shows the
 * final spins popup with a title and points target based on the score. Choosing option A or B
 * builds a purchase action. With enough premium gold it runs at once; otherwise the spinner store
 * opens, and its purchase or cancel events decide the outcome. A completed purchase refills the
 * hopper, changes the music and goes to PreSpinState, while GAME_OVER goes to ResultState.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.game;
using TelmeVan.Core;

namespace com.pellano.slingo.states {
    using FiniteStateMachine = ElreviaStateMachine;
    using UnityEngine;
    using com.pellano.slingo.analytics;

    public class ExtraSpinsState : BaseState {
        /// <summary>
        /// The pending purchase is replaced on each option choice and disposed on Exit. Its
        /// completion handler is detached first so a disposed action no longer calls
        /// OnPurchaseComplete.
        /// </summary>
        private PurchaseFinalSpinsAction purchaseAction;
        private FinalSpinsPopup finalSpinsPopup;

        public ExtraSpinsState() {
        }


        #region BaseState Implementation
        public override void Enter() {

            EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_OPTION_A, OnExtraSpinsOptionA);
            EventDispatcher.AddListener(SlingoEventType.EXTRA_SPINS_OPTION_B, OnExtraSpinsOptionB);
            EventDispatcher.AddListener(SlingoEventType.GAME_OVER, OnGameOver);


            Coroutiner.StartCoroutine(AttemptToShowFinalSpinsDialog());

            EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_ENTER));
        }

        private IEnumerator AttemptToShowFinalSpinsDialog() {
            // Polls every 0.3 s, so the popup opens only once IsAnimating is false.
            while(WildAnimationController.IsAnimating == true) {
                yield return new WaitForSeconds(0.3f);
            }

            // A little added pause to give some drama to the board
            yield return new WaitForSeconds(1f);

            this.ShowFinalSpinsDialog();
        }

        private void ShowFinalSpinsDialog() {
            // show the Final Spins popup
            GameObject dialog = PopupManager.Instance.RequestPushDialog(DialogType.FINAL_SPINS);
            this.finalSpinsPopup = dialog.GetComponent<FinalSpinsPopup>();

            GameData gameData = SlingoKingdom.instance.currentGame.gameData;
            LevelData levelData = gameData.LevelData;

            // A star's score defaults to 0 when the level has fewer stars. Each star's objective
            // is cast to PointsObjectiveData, so any other objective type throws
            // InvalidCastException.
            int starCount = levelData.Stars.Count;
            int star1 = (starCount <= 0) ? 0 : ((PointsObjectiveData)levelData.Stars[0].Objective).Score;
            int star2 = (starCount <= 1) ? 0 : ((PointsObjectiveData)levelData.Stars[1].Objective).Score;
            int star3 = (starCount <= 2) ? 0 : ((PointsObjectiveData)levelData.Stars[2].Objective).Score;

            int score = gameData.GetCurrentScore();
            int pointsTogo = 0;

            if(SlingoKingdom.instance.IsChallenge) {
                var challenge = SlingoKingdom.instance.ActiveChallenge;
                // Leaderboard[0] is taken as the best score, and a tie counts as leading.
                // Otherwise the subtitle shows the gap: a best of 1200 and a score of 900 give
                // 300.
                var bestScore = challenge.Leaderboard[0];

                var playerIsLeader = (score >= bestScore.Score);
                if(playerIsLeader) {
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_challenge_leader"));
                    this.finalSpinsPopup.SetSubTitle(Localization.Get("final_spins_subtitle_challenge_leader"));
                }
                else {
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_challenge_not_leader"));
                    this.finalSpinsPopup.SetSubTitle(String.Format(Localization.Get("final_spins_subtitle_challenge_not_leader"), bestScore.Score - score));
                }
            }
            else {
                // Targets the first star not yet reached. With stars 1000/2000/3000 and a score of
                // 1500, pointsTogo is 500 toward star2; a score at or above star3 shows 0.
                if(score < star1) {
                    pointsTogo = star1 - score;
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_nearly_there"));
                }
                else if(score < star2) {
                    pointsTogo = star2 - score;
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_next_ringo"));
                }
                else if(score < star3) {
                    pointsTogo = star3 - score;
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_last_ringo"));
                }
                else {
                    pointsTogo = 0;
                    this.finalSpinsPopup.SetTitle(Localization.Get("final_spins_title_high_score"));
                }
                this.finalSpinsPopup.SetPointsToGo(pointsTogo);
            }
        }

        public override void Exit() {
            EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_OPTION_A, OnExtraSpinsOptionA);
            EventDispatcher.RemoveListener(SlingoEventType.EXTRA_SPINS_OPTION_B, OnExtraSpinsOptionB);
            EventDispatcher.RemoveListener(SlingoEventType.GAME_OVER, OnGameOver);
            // Store listeners may still be attached if the state is left while the store is open.
            this.RemoveSpinnerStoreListeners();

            this.finalSpinsPopup = null;

            if(this.purchaseAction != null) {
                this.purchaseAction.PurchaseActionCompleteEvent -= this.OnPurchaseComplete;
                this.purchaseAction.Dispose();
                this.purchaseAction = null;
            }
        }
        #endregion

        private void OnExtraSpinsOptionA(IEvent e) {
            this.ProcessExtraSpinsEvent(
                SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionA(),
                5
            );
        }

        private void OnExtraSpinsOptionB(IEvent e) {
            this.ProcessExtraSpinsEvent(
                SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionB(),
                10
            );
        }

        /// <summary>
        /// The option handlers pass the spins and cost (A costs 5, B costs 10). Any earlier action
        /// is detached and disposed first, so only one purchase is pending.
        /// </summary>
        private void ProcessExtraSpinsEvent(int spins, int cost) {
            if(this.purchaseAction != null) {
                this.purchaseAction.PurchaseActionCompleteEvent -= this.OnPurchaseComplete;
                this.purchaseAction.Dispose();
                this.purchaseAction = null;
            }

            this.purchaseAction = new PurchaseFinalSpinsAction();
            this.purchaseAction.Initialize(spins, cost);
            this.purchaseAction.PurchaseActionCompleteEvent += this.OnPurchaseComplete;

            // With enough gold the action runs now. Otherwise it is queued with PurchaseManager
            // and the store opens, and the queue is executed once a store purchase leaves enough
            // gold.
            if(DataManager.Instance.GetCurrentPlayer().PremiumGold >= cost) {

                DrareVanManager.Instance.CustomEvent(DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached, "Spinners", "KeepSpinning", spins.ToString(), null);

                // During a tutorial the action is bypassed: spins are added and gold deducted
                // directly, then completion is called by hand with the same spin count.
                if(!TutorialManager.Instance.IsTutorialConstructed) {
                    this.purchaseAction.Execute();
                }
                else {
                    SlingoKingdom.instance.currentGame.gameData.AddExtraSpins(spins, SpinType.EXTRA_PREMIUM);
                    DataManager.Instance.AddPremiumGold(-cost, "tutorial", null);
                    this.OnPurchaseComplete(spins);
                }
            }
            else {
                PurchaseManager.instance.AddPurchaseAction(this.purchaseAction);
                this.DisplaySpinnerStore();
            }
        }

        private void OnPurchaseComplete(int spins) {
            this.purchaseAction.PurchaseActionCompleteEvent -= this.OnPurchaseComplete;

            EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_EXIT));

            // Hopper fill and music run as coroutines on the UI manager rather than on this state,
            // so they go on after the state change below.
            UIManager.instance.StartCoroutine(this.FillBallHopper(spins));

            UIManager.instance.StartCoroutine(this.PlayExtraSpinsAudio());

            EventDispatcher.TriggerEvent(new ChangeGameStateEvent("PreSpinState"));
        }

        private void AddSpinnerStoreListeners() {
            EventDispatcher.AddListener(SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
            EventDispatcher.AddListener(SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
            EventDispatcher.AddListener(SlingoEventType.RESUME_COMPLETE, OnSpinnerStorePurchase);
        }

        private void RemoveSpinnerStoreListeners() {
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_CANCELLED, OnSpinnerStoreCancel);
            EventDispatcher.RemoveListener(SlingoEventType.PURCHASE_COMPLETE, OnSpinnerStorePurchase);
            EventDispatcher.RemoveListener(SlingoEventType.RESUME_COMPLETE, OnSpinnerStorePurchase);
        }

        private void DisplaySpinnerStore() {
            if(NetworkWrapper.Instance.IsOnline) {
                PopupManager.Instance.RequestPushDialog(DialogType.STORE);
                // Listeners are added only after the store dialog is pushed, and either outcome
                // handler removes them.
                this.AddSpinnerStoreListeners();
            }
            else {
                // Offline, no store listeners are added; the not-online dialog opens and the final
                // spins popup gets focus back.
                PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);

                if(!ObjectUtils.IsNull(this.finalSpinsPopup)) {
                    this.finalSpinsPopup.Focus();
                }
            }
        }

        private void OnSpinnerStoreCancel(IEvent evt) {
            this.RemoveSpinnerStoreListeners();
            // Cancelling clears the queued purchase actions, so a later store purchase does not
            // execute this one.
            PurchaseManager.instance.ClearPurchaseActions();

            if(!ObjectUtils.IsNull(this.finalSpinsPopup)) {
                this.finalSpinsPopup.Focus();
            }

        }

        private void OnSpinnerStorePurchase(IEvent evt) {
            this.RemoveSpinnerStoreListeners();
            int spins = this.purchaseAction.GetSpins();

            // Re-derives the cost from the spin count: option A's count means 5 gold and any other
            // count means 10. If the gold is still too low after a store purchase or resume, the
            // click clip plays and the store reopens, re-adding the listeners.
            if(DataManager.Instance.GetCurrentPlayer().PremiumGold >= (spins == SlingoKingdom.instance.currentGame.gameData.GetNumSpinsOptionA() ? 5 : 10)) {
                PurchaseManager.instance.ExecutePurchaseActionStack();
            }
            else {
                AudioManager.instance.Play("FENROTORPwrupNullClick");
                this.DisplaySpinnerStore();
            }
        }

        private IEnumerator FillBallHopper(int spins) {

            // SpawnBalls is started without waiting, so the fill sound plays 0.3 s into the
            // spawning.
            Coroutiner.StartCoroutine(UIManager.instance.hopperController.SpawnBalls(spins, HopperController.HopperBallType.FINAL_SPIN));

            yield return new WaitForSeconds(0.3f);

            // Exactly 4 spins plays the Fill4 clip; any other count plays the Fill10 clip.
            if(spins == 4) {
                AudioManager.instance.Play("FENROTORExtraSpinHopperFill4");
            }
            else {
                AudioManager.instance.Play("FENROTORExtraSpinHopperFill10");
            }
        }

        /// <summary>
        /// Sends EXTRA_SPINS_EXIT first, as the purchase path does, before switching to
        /// ResultState.
        /// </summary>
        private void OnGameOver(IEvent e) {
            EventDispatcher.TriggerEvent(new ExtraSpinsGenericEvent(SlingoEventType.EXTRA_SPINS_EXIT));
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent("ResultState"));
        }

        private IEnumerator PlayExtraSpinsAudio() {

            // Only play the transition sound and music if they aren't still playing
            // we don't want a jarring transition because someone spammed the shop button
            if(!AudioManager.instance.IsPlaying("FENROTORExtraSpinMusLoop1")) {

                yield return new WaitForSeconds(0.5f);

                // Stops the map's in-game loop, looked up through BaseState, before the transition
                // clip starts.
                AudioManager.instance.Stop(this.GetInGameMusicLoopId());
                AudioManager.instance.Play("FENROTORExtraSpinMusTransition");

                yield return new WaitForSeconds(1f);
                AudioManager.instance.Play("FENROTORExtraSpinMusLoop1");
            }
        }


    } // class
}
