/*
 * Runs the coin-flip wager minigame. Start loads the odds rules, fades the panel in and plays the
 * intro, and StartGame rolls the outcome and starts the matching coin animation. A coroutine then
 * waits for the animation's final state, after which ProcessWin or ProcessLose settles the bet.
 * The result paths and the skip path all end in Dismiss, which fades out, pops the popup and
 * announces the result with MinigameCompleteEvent. Tapping during the spin jumps the animator to a
 * faster ending, and consecutive losses raise the win chance up to a cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.analytics;

//Wrote for playing Coin Spin
public class DevilMinigameManager : StandardMiniGame
{
    // For fading in out by setting the global alpha on the panel this component is attached to
    private UIPanel panel;

    /// <summary>
    /// The callout created by ShowEndResultAnim, used both for results and for skips.
    /// </summary>
    private WinLossCallout endResultAnim;
    /// <summary>
    /// True from StartGame until a tap or the processed result clears it; Update only skips while
    /// it is set.
    /// </summary>
    private bool isSpinning;
    /// <summary>
    /// Set by EndGame so the delayed loop sound in PlayCoinSpinSound does not start after the game
    /// is over.
    /// </summary>
    private bool gameHasEnded;

    public Animator gameAnimator;
    public float fadeInOutTime = 0.5f;

    private MiniGameDevilCoinData devilRules;

    protected override string upsightGameCode { get { return "CoinMG"; } }

    public void Start()
    {
        // There is only one distinct minigame prefab, so the implementing classes declare which game is it.
        miniGameType = MiniGameType.COINS;

        gameHasEnded = false;

        // The mini game should always have some sort of config.
        MiniGameConfig miniGameConfig = SlingoKingdom.instance.currentGame.gameData.MiniGameConfig;
        // Without a config, or when the config holds no coin rules, devilRules stays null and the
        // default rules below are used.
        if (miniGameConfig != null)
            devilRules = (MiniGameDevilCoinData)miniGameConfig.GetMiniGameData(MiniGameType.COINS);
        // In case the server fails, there should be rules available here.
        if (devilRules == null)
            devilRules = new MiniGameDevilCoinData();

        StartCoroutine(Fade(0, 1));

        AddButtonEventListeners();

        //Play Intro Sounds
        AudioManager.instance.Play("GSKCoinSpinIntro");
        AudioManager.instance.Play("GSKCoinSpinIntroPoof");

        InitGame();
        StartCoroutine(PlayCoinSpinSound());
    }

    /// <summary>
    /// Starts the spin loop sound one second after Start, unless the game has ended by then.
    /// </summary>
    private IEnumerator PlayCoinSpinSound()
    {
        yield return new WaitForSeconds(1);

        if (!gameHasEnded)
            AudioManager.instance.Play("GSKCoinSpinLoop");
    }

    private void Update()
    {
        // Make it so the animations speed up if you click
        if (isSpinning)
        {
            // A new touch or a held mouse button triggers the skip only once, because isSpinning
            // is cleared first.
            if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButton(0))
            {
                isSpinning = false;

                SkipToEnd();
            }
        }
    }

    /// <summary>
    /// Swaps the slow result state for its "Expidited" twin; if the animator is in neither result
    /// state, nothing happens.
    /// </summary>
    private void SkipToEnd()
    {
        isSpinning = false;

        AnimatorStateInfo stateInfo = gameAnimator.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.IsName("SpinResultDevil"))
            gameAnimator.Play("SpinResultDevilExpidited");
        else if (stateInfo.IsName("SpinResultCherub"))
            gameAnimator.Play("SpinResultCherubExpidited");
    }

    /// <summary>
    /// When CheckSkipGame allows it, the callout shows zero earnings and -1000. After 1.5 seconds
    /// the coins are charged through the server, the currency and stats listeners are told, the
    /// economy event is logged, and the popup is dismissed. Nothing happens when the skip is
    /// refused.
    /// </summary>
    protected override IEnumerator ProcessSkip()
    {
        bool canSkip = CheckSkipGame();
        if (canSkip)
        {
            ShowEndResultAnim(0, -1000, MiniGameResult.SKIP);

            // Wait for end results to show
            yield return new WaitForSeconds(1.5f);

            Dictionary<string, int> currency = new Dictionary<string, int>()
            {
                { CurrencyType.COINS.ToString(), SKIP_COST }
            };

            NetworkWrapper.Instance.ReduceCurrency( currency, "minigame" );

            GameData slingoGameData = SlingoKingdom.instance.currentGame.gameData;
            EventDispatcher.TriggerEvent(new ImpliedCurrencyChangedEvent());
            EventDispatcher.TriggerEvent(new PlayerStatsChangedEvent(CollectRewardType.None, null));

            //ANALYTICS EVENT
            DrareVanManager.Instance.DispatchEconomyEvent(
                DrareVanManager.EconomyEventType.ECONOMY_TYPE_COINS,
                "minigame",
                -1000L,
                null
            );

            Dismiss();
        }
    }

    private void Dismiss()
    {
        // Reached from ApplyResults after a result and from ProcessSkip.
        StartCoroutine(InnerDismiss());
    }

    /// <summary>
    /// Stops the loop sound, waits a second for the callout, and fades out fully. Only then does it
    /// pop the popup and clear the matrix controller's minigame flag, before the completion event
    /// goes out.
    /// </summary>
    private IEnumerator InnerDismiss()
    {
        AudioManager.instance.Stop("GSKCoinSpinLoop");

        yield return new WaitForSeconds(1);

        yield return StartCoroutine(Fade(1, 0));

        PopupManager.Instance.RequestPop(gameObject, true);
        UIManager.instance.matrixController.IsPlayingMinigame = false;

        //Tell everybody Minigame is complete with bet and result value
        EventDispatcher.TriggerEvent(new MinigameCompleteEvent(miniGameType, pointsBet, result));
    }

    public override void StartGame() {

        base.StartGame();

        //Determine result percentage
        System.Random randomGenerator = RandomProvider.GetThreadRandom();
        // NextDouble gives a value from 0 up to but not including 1, so with odds of 0.45 any roll
        // of 0.45 or lower wins.
        float winPercentage = (float)randomGenerator.NextDouble();

        bool isWin = winPercentage <= GetCurrentWinningOdds(devilRules);

        //Stop Intro Sounds
        AudioManager.instance.Stop("GSKCoinSpinLoop");

        AudioManager.instance.Play("GSKCoinSpinDecel");

        //Play Animation ALMOST ending
        string animStateToCheck;
        // Each result starts its normal animation and sound; the expedited state name is what the
        // wait coroutine treats as the end.
        if (isWin) {
            gameAnimator.Play("SpinResultCherub");
            animStateToCheck = "SpinResultCherubExpidited";
            AudioManager.instance.Play("GSKCoinSpinWin");
        }
        else {
            gameAnimator.Play("SpinResultDevil");
            animStateToCheck = "SpinResultDevilExpidited";
            AudioManager.instance.Play("GSKCoinSpinLose");
        }

        isSpinning = true;

        // Listen to animator and play end game animations accordingly
        StartCoroutine(WaitForCoinSpinAnimToComplete(animStateToCheck));
    }

    /// <summary>
    /// Waits for the named state to finish, then settles by whichever expedited state the animator
    /// is in. If it is in neither, it starts itself again and keeps waiting.
    /// </summary>
    private IEnumerator WaitForCoinSpinAnimToComplete(string spinCompletionAnimStage)
    {
        yield return gameAnimator.WaitAnimatorFinish(spinCompletionAnimStage);

        AnimatorStateInfo stateInfo = gameAnimator.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("SpinResultDevilExpidited"))
            ProcessLose();
        else if (stateInfo.IsName("SpinResultCherubExpidited"))
            ProcessWin();
        else
            StartCoroutine(WaitForCoinSpinAnimToComplete(spinCompletionAnimStage));
    }

    public void ProcessWin()
    {
        WinGame();
        isSpinning = false;
        EndGame(MiniGameResult.WIN);

        SlingoKingdom.instance.currentGame.gameData.WonDevilCoinGame();
    }

    public void ProcessLose()
    {
        LoseGame();
        isSpinning = false;
        EndGame(MiniGameResult.LOSE);

        SlingoKingdom.instance.currentGame.gameData.LostDevilCoinGame();
    }

    /// <summary>
    /// A win adds the bet and a loss subtracts it, so a bet of 200 moves the score by +200 or -200.
    /// </summary>
    private void EndGame(MiniGameResult result)
    {
        int pointAddition = pointsBet;
        if (result == MiniGameResult.LOSE)
        {
            pointAddition = -pointsBet;
        }

        // earningsPercentage is truncated to an int for the callout.
        ShowEndResultAnim((int)earningsPercentage, pointAddition, result);

        ApplyResults(pointAddition);

        gameHasEnded = true;
    }

    /// <summary>
    /// Plays the exit animation and spawns the win/loss callout under the wild animation panel.
    /// localScale is set to one after reparenting, because assigning a parent keeps the world scale
    /// and would otherwise change the local one.
    /// </summary>
    private void ShowEndResultAnim(int earnings, int bet, MiniGameResult result)
    {
        // Start Exit animation
        gameAnimator.Play("ExitAndPoints");

        Transform wildAnimationPanel = UIManager.instance.wildAnimationPanel.transform;
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Minigames/MiniGameWinLossCallout"));
        endResultAnim = obj.GetComponent<WinLossCallout>();
        if (endResultAnim != null)
        {
            endResultAnim.transform.parent = wildAnimationPanel;
            endResultAnim.transform.localScale = Vector3.one;

            StartCoroutine( endResultAnim.Configure(earnings, bet, result, true) );
        }
    }

    /// <summary>
    /// Adds the signed amount to the total score, then starts Dismiss.
    /// </summary>
    private void ApplyResults(int bet)
    {
        //Add bet to TotalScore
        SlingoKingdom.instance.currentGame.gameData.AddScore(bet, false, false);

        Dismiss();
    }

    /// <summary>
    /// Lerps the panel alpha from start to end over fadeInOutTime, fetching the UIPanel on first
    /// use. With the default 0.5 seconds, a fade from 0 to 1 is at 0.5 after 0.25 seconds. Without
    /// a panel it stops at once; otherwise the last step snaps to the exact end value.
    /// </summary>
    private IEnumerator Fade(float start, float end)
    {
        if (panel == null)
        {
            panel = gameObject.GetComponent<UIPanel>();
        }

        float time = 0;
        while (time < fadeInOutTime)
        {
            float factor = time / fadeInOutTime;
            float newAlpha = Mathf.Lerp(start, end, factor);
            if (panel != null)
            {
                panel.alpha = newAlpha;
                time += Time.deltaTime;
                yield return null;
            }
            else
            {
                yield break;
            }
        }
        if (panel != null)
        {
            panel.alpha = end;
        }
    }
    
    /// <summary>
    /// Base odds plus a bonus for each consecutive loss, capped. For example, WinOdds 0.4,
    /// LosingModifier 0.05 and three losses give 0.55, which is lowered to MaxWinOdds if that is
    /// smaller.
    /// </summary>
    private float GetCurrentWinningOdds(MiniGameDevilCoinData devilRules)
    {
        return Math.Min(devilRules.WinOdds + (devilRules.LosingModifier * SlingoKingdom.instance.currentGame.gameData.GetConsecutiveDevilCoinGameLosses()), devilRules.MaxWinOdds);
    }
}
