/*
 * Builds and steps through the in-game tutorial for the early levels, taking its script, starting
 * board and scripted spin results from the current level's config. ConstructTutorialData must run
 * first: it gives each SPIN entry a spin result and maps each entry's frame to a child step
 * controller. PlayNextTutorial then walks the script and counts the sub-steps of each entry.
 * EndTutorial writes a per-level stat so the tutorial is not built again for that level.
 */
using System;
using System.Collections.Generic;

using com.pellano.slingo.data;
using com.pellano.slingo.analytics;

public class GameTutorial : TutorialBase {
    public static int MAX_TUTORIAL_LEVEL = 4; // L4 = 4
    public const int TUTORIAL_SLINGO_POWERUP_ID = 1;
    public const int TUTORIAL_EXTRA_SPINS_ID = 2;

    private SlingoConfig config;

	// Use this for initialization
	void Start () {
        // Player and config are cached here; while config is still null, ConstructTutorialData
        // returns false.
        player = DataManager.Instance.GetCurrentPlayer();
        config = DataManager.Instance.GetSlingoConfig();
	}

    public override bool ConstructTutorialData(GameData g) {
        // The level number is the id with all leading 'L' characters trimmed: "L3" gives 3 and
        // passes against 4, while "L12" gives 12 and fails. A null stat means this level's
        // tutorial has not been finished yet.
        if (g != null && config != null && 
            Convert.ToInt32(DataManager.Instance.CurrentLevelId.TrimStart(new char[] { 'L' })) <= MAX_TUTORIAL_LEVEL) {
            if (GetStat() == null) {
                LevelData l = (LevelData)config.Levels[DataManager.Instance.CurrentLevelId];
                tutorialScript = l.Tutorials;
                // The tutorial board is copied into the game even when the level has no script and
                // false is returned just below.
                g.matrix.cellSet = l.TutorialMatrix.DeepClone();
                if (tutorialScript == null) {
                    return false;
                }
                // Base spin results come first and gold ones are appended after them, so SPIN
                // entries take the base results in order and then the gold ones. On levels other
                // than L4, the game's starting spins equal the number of base results.
                List<SpinResultData> spinData = new List<SpinResultData>(l.TutorialSpinResults);
				if (DataManager.Instance.CurrentLevelId == "L4") {
				} else {
					g.NumStartingSpins = spinData.Count;
				}
                if (l.TutorialGoldSpinResults != null) {
                    spinData.AddRange(l.TutorialGoldSpinResults);
                }
                int spinIndex = 0;
                for (int i = 0; i < tutorialScript.Count; i++) {
                    TutorialData t = tutorialScript[i];
                    if (t.type == TutorialType.SPIN) {
                        // spinIndex moves on only for SPIN entries, so the results are used in
                        // script order.
                        t.spinResult = spinData[spinIndex++];
                    }
                    for (int q = 0; q < stepPrefabs.Count; q++) {
                        TutorialStepController step = stepPrefabs[q];
                        // A prefab matches when the frame's first occurrence in its name runs to
                        // the end of the name. "TutStep6" matches frame "Step6", but "Step61" does
                        // not, since the text from the match is "Step61". Dictionary.Add throws if
                        // two entries share a frame.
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
        }
        return false;
    }

    public override bool PlayNextTutorial() {
        if (IsTutorialConstructed && tutorialScript != null) {
			// Checked before reading: past the end, an error event is logged and the tutorial is
			// ended through the manager.
			if (currentTutorialIndex >= tutorialScript.Count) {
				DrareVanManager.Instance.ErrorEvent("Tutorial_NF");
                TutorialManager.Instance.EndTutorial();
				return false;
			}
            currentTutorial = tutorialScript[currentTutorialIndex];

            // tutorialStep counts the sub-steps shown for the current entry; when it reaches the
            // entry's steps, the entry is hidden and the next one starts at zero. With steps 3 the
            // calls go: show (true), false, false, then advance and show the next entry.
            if (tutorialStep == currentTutorial.steps) {
                currentTutorialIndex++;
                tutorialStep = 0;
                HideTutorial();
            }

			// Checked again because the advance above can move past the last entry.
			if (currentTutorialIndex >= tutorialScript.Count) {
				DrareVanManager.Instance.ErrorEvent("Tutorial_NF");
				TutorialManager.Instance.EndTutorial();
				return false;
			}

            currentTutorial = tutorialScript[currentTutorialIndex];

			if (currentTutorial == null) {
				TutorialManager.Instance.EndTutorial();
				return false;
			}

            TutorialBI(currentTutorialIndex, tutorialStep);

            // A fresh entry is shown and true is returned; its later sub-steps only count up and
            // return false.
            if (tutorialStep == 0) {
                tutorialStep++;
                ShowTutorial();
            }
            else if (tutorialStep < currentTutorial.steps) {
                tutorialStep++;
                return false;
            }
            return true;
        }
        return false;
    }

    public override void EndTutorial() {
        HideTutorial();
        // Any non-null value makes ConstructTutorialData skip this level from then on.
        SetStat("1");
    }

    public override void SetStat(string value) {
        // The stat key is per level: the tutorial code followed by the current level id.
        player.SetStat(PlayerStatCodes.TUTORIAL_GAME+DataManager.Instance.CurrentLevelId, value);
    }


    public override string GetStat() {
		return player.GetStat(PlayerStatCodes.TUTORIAL_GAME + DataManager.Instance.CurrentLevelId);
    }

    

    public override void OnActionClicked() {
        // Clicking the action on frame "Step61" credits 4 premium gold before the base class ends
        // or advances the tutorial.
        if (currentTutorial.frame == "Step61") {
            AudioManager.instance.Play("GSKGameplayTutorialClaimGoldBalls");
			DataManager.Instance.AddPremiumGold(4, "tutorial", null);
        }
        base.OnActionClicked();
    }
   
}
