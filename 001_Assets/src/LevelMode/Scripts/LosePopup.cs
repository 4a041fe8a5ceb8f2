/*
 * Shows the level-failed popup. When level data is present, Configure fills the title, hearts and
 * objective labels from localized text, shows the first star's points target and wires the replay
 * button. Start loads ads and panels and plays a sound, and the leaderboard is filled only after
 * the fade-in. Both replay and quit run Dismiss first, which fades out, reports a UI event when
 * online and dispatches the finished event. Replay then also asks the popup manager for the
 * sign-in dialog with the level id.
 */
using com.pellano.slingo.analytics;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.events;
using System.Collections;
using UnityEngine;

public class LosePopup : BaseLevelPopup
{
    public const string prefabPath = "Prefabs/Popups/LosePopup";
    public UILabel heartsLabel;
    public UILabel titleLabel;
    public UIButton replayButton;
    public ObjectiveEntryController objectiveController;

    protected override void Configure()
    {
        base.Configure();
        if (levelData == null)
        {
            Debug.Log("Could not find level ID in configuration file.");
        }
        else
        {
            EnableLeaderboard(true);
            titleLabel.text = Localization.Localize("level_lose_dialog_title");
            heartsLabel.text = Localization.Localize("level_lose_heart_message");
            // The first star's objective is cast to a points objective, so any other objective
            // type throws here.
            int score = ((PointsObjectiveData)levelData.Stars[0].Objective).Score;
            string objectiveText = string.Format(Localization.Localize("level_start_dialog_subtitle"), score);
            this.objectiveController.Configure(false, objectiveText);
            EventDelegate.Add(replayButton.onClick, OnReplay);
        }
    }

    private void Start()
    {
        ShowAdMobAds();
        FetchPanels();
        AudioManager.instance.Play("GSKLose");
    }

    private IEnumerator DismissAndPlay()
    {
        // The sign-in dialog is requested only after the whole fade-out and finished event have
        // run.
        yield return StartCoroutine(Dismiss());
        PopupManager.Instance.RequestPushDialog(DialogType.SIGNIN, levelId);
    }

    private IEnumerator DismissAndQuit()
    {
        yield return StartCoroutine(Dismiss());
    }

    protected override IEnumerator Dismiss()
    {
        yield return StartCoroutine(Fade(1f, 0f));
        if (NetworkWrapper.Instance.IsOnline)
        {
            DrareVanManager.Instance.UiEvent("level_fail_dismiss");
        }
        DispatchFinishedEvent();
    }

    public void OnReplay()
    {
        StartCoroutine(DismissAndPlay());
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    protected override void OnFadeInComplete()
    {
        leaderboardData = DataManager.Instance.GetLevelOriginalLeaderboard();
        ConfigureLeaderboard();
    }
}
