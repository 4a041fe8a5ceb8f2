/*
 * A single shared instance forwards tutorial calls to whichever TutorialBase was last passed to
 * UpdateController. Most forwarding methods assume that tutorial is already set. The on and
 * constructed flags live in the tutorial object itself, so they are lost when it is replaced. Step
 * controllers raise show and hide events through this manager for other listeners.
 * TutorialComplete is derived from the player's furthest level, not from the tutorial object.
 */
using UnityEngine;
using DG.Tweening;

public sealed class TutorialManager
{
    /// <summary>
    /// Created eagerly at type load. The private constructor keeps this the only instance.
    /// </summary>
    private static readonly TutorialManager instance = new TutorialManager();

    public delegate void TutorialGameObjectShowEventHandler();
    public event TutorialGameObjectShowEventHandler TutorialGameObjectShowEvent;

    public delegate void TutorialGameObjectHideEventHandler();
    public event TutorialGameObjectHideEventHandler TutorialGameObjectHideEvent;

    private TutorialBase tutorial;

    /// <summary>
    /// Compared as an index. A furthest level at index 2 gives false, and index 3 or higher gives
    /// true.
    /// </summary>
    private static readonly int FINAL_TUTORIAL_LEVEL_INDEX = 3;

    private TutorialManager()
    {
    }

    public static TutorialManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool TutorialComplete
    {
        get
        {
            DataManager dataManager = DataManager.Instance;
            string maximumLevelId = dataManager.GetCurrentPlayer().MaximumLevelIdReached;
            // A player who has reached no level yet counts as not complete.
            if (string.IsNullOrEmpty(maximumLevelId))
            {
                return false;
            }

            int currentLevelIndex = dataManager.GetLevelIndexById(maximumLevelId);
            return currentLevelIndex >= FINAL_TUTORIAL_LEVEL_INDEX;
        }
    }

    public bool IsTutorialOn
    {
        get { return tutorial.IsTutorialOn; }
        // The setters do nothing when no tutorial is set, but the getters read it directly.
        set { if (!ObjectUtils.IsNull(tutorial)) tutorial.IsTutorialOn = value; }
    }

    public bool IsTutorialConstructed
    {
        get { return tutorial.IsTutorialConstructed; }
        set { if (!ObjectUtils.IsNull(tutorial)) tutorial.IsTutorialConstructed = value; }
    }

    /// <summary>
    /// Clears both flags on the new tutorial before building it with null game data. The
    /// constructed flag then reflects only that build's result.
    /// </summary>
    public void UpdateController(TutorialBase tutorial)
    {
        this.tutorial = tutorial;
        IsTutorialOn = false;
        IsTutorialConstructed = false;
        ConstructTutorialData(null);
    }

    public void ConstructTutorialData(com.pellano.slingo.data.GameData g)
    {
        // Cleared first, so it stays false when no tutorial is set.
        IsTutorialConstructed = false;
        if (tutorial != null)
        {
            this.IsTutorialConstructed = tutorial.ConstructTutorialData(g);
        }
    }

    public void PlayNextTutorial()
    {
        // The tutorial is marked on only when it reports that a step was played.
        if (tutorial.PlayNextTutorial())
        {
            IsTutorialOn = true;
        }
    }

    public void EndTutorial()
    {
        // The flags are cleared before the tutorial's own EndTutorial runs. The Adjust event is
        // sent only when the current step's level is "L4".
        IsTutorialOn = false;
        IsTutorialConstructed = false;
        if (!ObjectUtils.IsNull(tutorial, "tutorial"))
        {
            TutorialData finalTutorial = tutorial.GetCurrentTutorialData();
            if (!ObjectUtils.IsNull(finalTutorial, "data") && finalTutorial.level == "L4") {
                com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN");
                com.adjust.sdk.Adjust.trackEvent(adjustEvent);
            }
            tutorial.EndTutorial();
        }
    }

    public void ShowTutorial()
    {
        tutorial.ShowTutorial();
    }

    public void HideTutorial()
    {
        tutorial.HideTutorial();
    }

    public void ResetTutorial()
    {
        tutorial.ResetTutorialStep();
    }

    public void SetStat(string value)
    {
        tutorial.SetStat(value);
    }

    public string GetStat()
    {
        return tutorial.GetStat();
    }

    public TutorialData GetCurrentTutorial()
    {
        return tutorial.GetCurrentTutorialData();
    }

    public void ShowTutorialCheat(int id)
    {
        tutorial.ShowTutorialCheat(id);
    }

    /// <summary>
    /// The null check skips raising the event when there are no subscribers. TutorialStepController
    /// calls this when a step is constructed, and the hide version when it is deconstructed.
    /// </summary>
    public void TriggerTutorialGameObjectShowEvent()
    {
        if (TutorialGameObjectShowEvent != null)
        {
            TutorialGameObjectShowEvent();
        }
    }

    public void TriggerTutorialGameObjectHideEvent()
    {
        if (TutorialGameObjectHideEvent != null)
        {
            TutorialGameObjectHideEvent();
        }
    }

    public void OnActionClicked()
    {
        tutorial.OnActionClicked();
    }
}
