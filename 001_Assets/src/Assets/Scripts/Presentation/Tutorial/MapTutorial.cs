/*
 * Runs the map tutorial from a fixed six-entry script built in code and saves progress only at
 * checkpoint entries. PlayNextTutorial closes any open entry and takes the next index from the
 * in-memory position or from the saved stat. It shows the entry only when it is the first one or
 * belongs to the level the player last played. Clicking at entry index 1 credits coins, and ending
 * checkpoint "7" takes the same amount back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.player;

public class MapTutorial : TutorialBase {

	// Use this for initialization
	void Start () {
		player = DataManager.Instance.GetCurrentPlayer();
	}

    void OnDestroy() {
    }

    public override bool ConstructTutorialData(GameData g) {
        // Only entries "1" and "7" are checkpoints, and their numeric ids are what EndTutorial
        // saves, so the stat this class writes parses as an int.
        tutorialScript = new List<TutorialData>();
        tutorialScript.Add(new TutorialData("1", TutorialType.NEXT, 1, "L0", true, "Step1"));
        tutorialScript.Add(new TutorialData("2", TutorialType.NEXT, 1, "L3", false, "Step2"));
        tutorialScript.Add(new TutorialData("3", TutorialType.NEXT, 1, "L3", false, "Step3"));
        tutorialScript.Add(new TutorialData("3A", TutorialType.NEXT, 1, "L3", false, "Step3A"));
        tutorialScript.Add(new TutorialData("5", TutorialType.NEXT, 1, "L3", false, "Step4"));
		tutorialScript.Add(new TutorialData("7", TutorialType.NEXT, 1, "L3", true, "Step5"));

        // Same matching rule as the game tutorial: each frame maps to the first child controller
        // whose name ends with the frame's first occurrence.
        for (int i = 0; i < tutorialScript.Count; i++) {
            TutorialData t = tutorialScript[i];
            for (int q = 0; q < stepPrefabs.Count; q++) {
                TutorialStepController step = stepPrefabs[q];
                int result = step.gameObject.name.IndexOf(t.frame); 
                if (result != -1) {
                    string pass = step.gameObject.name.Substring(result);
                    if (pass == t.frame) {
                        stepReference.Add(t.frame, step);
                        break;
                    }
                }
            }
        }
        return true;
    }

    public override void EndTutorial() {
        // Non-checkpoint entries are only hidden and save nothing. Checkpoints save their id
        // through the base, and entry "7" first removes the coins credited at index 1.
        if (currentTutorial.checkpoint) {
			if (currentTutorial.id == "7") {
				DataManager.Instance.AddCoins (-tutorialReward, string.Empty, null);
			}
            base.EndTutorial();
        }
        else {
            HideTutorial();
        }
    }

	/// <summary>
	/// Coins credited when entry index 1 is clicked; this stays 0 on an instance that never
	/// credited, and the deduction then removes nothing.
	/// </summary>
	private int tutorialReward = 0;
    public override bool PlayNextTutorial() {
        // Closing the open entry first lets a checkpoint save its id before the next index is read
        // from the stat.
        if (IsTutorialOn) EndTutorial();

        int outOfIndex = GetNextTutorialIndex();

        // The analytics event carries the index just chosen, but it is sent before currentTutorial
        // is updated.
        TutorialBI(currentTutorialIndex, tutorialStep, "Map");

        if (outOfIndex < tutorialScript.Count) {
            currentTutorial = tutorialScript[currentTutorialIndex];
            // The first entry shows on any level; the others show only on their own level, so
            // entry "2" needs LastPlayedLevelId "L3". An entry that is not shown still becomes
            // currentTutorial.
            if ((currentTutorialIndex == 0) || (currentTutorial.level == player.LastPlayedLevelId)) {
                ShowTutorial();
                return true;
            }
        }
        return false;
    }

    public override void ShowTutorial() {
        TutorialStepController t = null;
        if (stepReference.TryGetValue(currentTutorial.frame, out t)) {
            if (currentTutorial.frame == "Step1") {

                for (int i = 0; i < t.actionButtons.Count; i++) {
                    UIButton button = t.actionButtons[ i ];
                    // Each action button's parent must hold a child named MapNodeAnimationParent
                    // with an Animator, which receives the Select trigger.
                    Animator anim = button.transform.parent.Find("MapNodeAnimationParent").GetComponent<Animator>();
                    anim.SetTrigger("Select");
                }
            }
            t.ConstructTutorial();
        }
    }

    public override void ResetTutorialStep() {
        base.ResetTutorialStep();
        // Also clears the MapFUXState player stat.
        player.SetStat("MapFUXState", null);
    }

    private int GetNextTutorialIndex() {
        int resetValue = 0;
        int storedValue = 0;

        // Within a run, a non-checkpoint entry past the first simply moves on by one; otherwise
        // the position comes from the saved stat.
        if ((currentTutorial != null) && !currentTutorial.checkpoint && (currentTutorialIndex >= 1)) {
            currentTutorialIndex += 1;
            return currentTutorialIndex;
        }
        string stat = GetStat();
        if (stat == null) {
			currentTutorialIndex = 0;
			// With no saved stat, a player currently on L4 starts at entry index 1 instead of 0.
			if (player.CurrentLevelId == "L4") {
				currentTutorialIndex = 1;
			}
        }
        else {
            // The saved id is looked up and the entry after it is used. Stat "1" gives index 0, so
            // play resumes at 1; stat "7" gives 5, so the index becomes 6, past the end, and
            // nothing is shown. An id not in the script also resolves to 0, giving index 1.
            storedValue = int.Parse(stat);
            resetValue = TutorialData.FindTutorialIndexById(tutorialScript, storedValue);
            currentTutorialIndex = resetValue + 1;
        }
        return currentTutorialIndex;
    }

    protected override int GetTutorialBILevel() {
        int value = base.GetTutorialBILevel();
        // Map levels are reported one higher: entry level "L3" becomes 4 and "L0" becomes 1.
        value++;
        return value;
    }

    public override void SetStat(string value) {
        player.SetStat(PlayerStatCodes.TUTORIAL_MAP, value);
    }

    public override string GetStat() {
        return player.GetStat(PlayerStatCodes.TUTORIAL_MAP);
    }

    public override void OnActionClicked() {
        if (currentTutorial.frame == "Step1") {
            // The first entry's action also requests the sign-in dialog with "L2".
            PopupManager.Instance.RequestPushDialog(DialogType.SIGNIN, "L2");
        }
		// The reward is the cost of the second default spin store item, if the store has at least
		// two, plus the cost of the first power-up store item whose description parses to the
		// vision power-up type. The sum is truncated to whole coins. Enum.Parse throws for any
		// description checked before the match that is not a PowerupType name.
		if (currentTutorialIndex == 1) {
			float amount = 0;
			Store store = PurchaseManager.instance.GetStoreById("spin_store_default");
			PurchaseItem[] items = store.GetItems();
			if (items.Length >= 2) {
				amount += items [1].cost;
			}
			store = PurchaseManager.instance.GetStoreById("power_up_store_default");
			items = store.GetItems();
			foreach (PurchaseItem p in items) {
				if ((PowerupType)Enum.Parse(typeof(PowerupType), p.description) == PowerupType.PUP_SLINGO_VISION) {
					amount += p.cost;
					break;
				}
			}
			tutorialReward = (int)amount;
			DataManager.Instance.AddCoins (tutorialReward, string.Empty, null);
		}
        base.OnActionClicked();
    }
}
