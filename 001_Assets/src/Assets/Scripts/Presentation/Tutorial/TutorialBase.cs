/*
 * Shared base for tutorial controllers: it gathers the step controllers placed as direct children
 * and registers itself with the tutorial manager. It also provides defaults for showing, hiding,
 * saving progress and sending analytics, which subclasses override. Clicking an entry's action
 * either ends the tutorial at a checkpoint or asks the manager for the next entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.analytics;
using com.pellano.slingo.data;
using com.pellano.slingo.player;

public class TutorialBase : MonoBehaviour {
    public List<TutorialStepController> stepPrefabs;
    protected Dictionary<string, TutorialStepController> stepReference;
    protected Player player;
    protected List<TutorialData> tutorialScript;
    public bool IsTutorialOn { get; set; }
    public bool IsTutorialConstructed { get; set; }
    /// <summary>
    /// Changed only by IncrementTutorialStep and ResetTutorialStep; it is a separate counter from
    /// tutorialStep.
    /// </summary>
    protected int tutorialState;
    /// <summary>
    /// Sub-step counter within the current entry, advanced by GameTutorial.PlayNextTutorial.
    /// </summary>
    protected int tutorialStep;
    protected int currentTutorialIndex;
    protected TutorialData currentTutorial;

    void Awake() {
        // The list is rebuilt from direct children that carry a TutorialStepController, replacing
        // any list assigned in the inspector.
        stepPrefabs = new List<TutorialStepController>();
        stepReference = new Dictionary<string, TutorialStepController>();
        foreach (Transform t in transform) {
            TutorialStepController ts = t.GetComponent<TutorialStepController>();
            if (ts != null) {
                stepPrefabs.Add(ts);
            }
        }
        // Registration runs after both collections exist, so the manager gets a controller ready
        // for ConstructTutorialData.
        TutorialManager.Instance.UpdateController(this);
    }

    public virtual bool ConstructTutorialData(GameData g) { return false; }

    public virtual void StartTutorial() {
       
    }

    public virtual bool PlayNextTutorial() {
        return false;
    }

    public virtual void EndTutorial() {
        HideTutorial();
        if (currentTutorial != null) {
            // The entry's id is saved as the progress stat; nothing is saved when no entry is
            // current.
            SetStat(currentTutorial.id);
        }
    }

    public virtual void IncrementTutorialStep() {
        tutorialState++;
    }

    public virtual void ResetTutorialStep() {
        tutorialState = 0;
    }

    public virtual void TutorialBI(int step, int action, string levelPrefix = "" ) {

        int levelNumber = GetTutorialBILevel();
        // Fields are zero-padded but never cut. Level 4 with prefix "Map" gives "MapL004", step 3
        // gives "S03" and action 1 gives "A01", while level 1234 stays "L1234".
        string level = levelPrefix + "L" + levelNumber.ToString().PadLeft(3, '0');
        string stepString = "S" + step.ToString().PadLeft(2, '0');
        string actionString = "A" + action.ToString().PadLeft(2, '0');
        DrareVanManager.Instance.TutorialEvent("M001", level, stepString, actionString);
    }

    protected virtual int GetTutorialBILevel() {
        TutorialData data = GetCurrentTutorialData();
        int levelNumber = 0;
        string level = string.Empty;
        // Falls back to the player's highest reached level when there is no current entry or the
        // entry has no level.
        if (data == null || data.level==null) {
           level = DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached;
        } else {
            level = data.level;
        }
        try {
            // The first character is dropped, so "L12" gives 12. A null or non-numeric id throws,
            // which is caught, and 0 is returned.
            levelNumber = Convert.ToInt32(level.Substring(1));
        } catch (Exception) {
        }
        return levelNumber;
    }

    public virtual void ShowTutorial() {
        TutorialStepController t = null;
        if (stepReference.TryGetValue(currentTutorial.frame, out t)) {
            t.ConstructTutorial();
        }
    }

    public virtual void HideTutorial() {
        TutorialStepController t = null;
        if (currentTutorial != null) {
            if (stepReference.TryGetValue(currentTutorial.frame, out t)) {
                t.DeconstructTutorial();
            }
        }
    }

    public TutorialData GetCurrentTutorialData() {
        return this.currentTutorial;
    }

    public virtual void OnActionClicked() {
        
        // currentTutorial must be set before a click arrives.
        if (currentTutorial.checkpoint) {
            TutorialManager.Instance.EndTutorial();
        } else {
            TutorialManager.Instance.PlayNextTutorial();
        }
    }

    public virtual void SetStat(string value) {
        
    }

    public virtual string GetStat() {
        return null;
    }

    public void ShowTutorialCheat(int id) {
        // An unknown id falls back to index 0; that entry is shown and then PlayNextTutorial runs
        // on top of it.
        currentTutorialIndex = TutorialData.FindTutorialIndexById(tutorialScript, id);
        currentTutorial = tutorialScript[currentTutorialIndex];
        ShowTutorial();
        PlayNextTutorial();
    }
}
