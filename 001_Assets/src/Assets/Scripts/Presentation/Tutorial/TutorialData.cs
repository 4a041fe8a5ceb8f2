/*
 * Describes one tutorial script entry and maps type names to TutorialType; scripts are plain lists
 * searched by string id.
 */
using System.Collections.Generic;

using com.pellano.slingo.data;

public enum TutorialType {
    UNDEFINED = 0,
    NEXT = 1,
    SPIN = 2,
    DAUB = 3,
    END = 4,
    CLAIM = 5,
    FOUR_BALL = 6,
	BONUS_MODE = 7,
    PUP_SLINGO_VISION = 8
}

public class TutorialData {
    
    public string id;
    public TutorialType type;
    public string level;
    public bool checkpoint;
    public string frame;
    /// <summary>
    /// Number of sub-steps the entry spans; the constructor's step argument replaces this default.
    /// </summary>
    public int steps = 1;
    /// <summary>
    /// Filled by GameTutorial for SPIN entries from the level's scripted results.
    /// </summary>
    public SpinResultData spinResult;
    public TutorialData(string id, TutorialType type, int step, string level, bool checkpoint = false, string frame = "") {
        this.id = id;
        this.type = type;
        this.steps = step;
        this.level = level;
        this.checkpoint = checkpoint;
        this.frame = frame;
    }

    public static int FindTutorialIndexById(List<TutorialData> data, int id) {
        for (int i = 0; i < data.Count; i++) {
            // Ids are compared as text, so 3 matches "3", but no int can find "3A". With no match,
            // or an empty list, 0 is returned, which is the first index.
            if (data[i].id == id.ToString()) {
                return i;
            }
        }
        return 0;
    }

    public static TutorialType ParseTutorialType(string s) {
        // Matching is exact and case-sensitive; "4BALL" maps to FOUR_BALL, and anything else,
        // including null, maps to UNDEFINED.
        if (s == "NEXT") {
            return TutorialType.NEXT;
        } else if (s == "SPIN") {
            return TutorialType.SPIN;
        } else if (s == "DAUB") {
            return TutorialType.DAUB;
        } else if (s == "END") {
            return TutorialType.END;
        } else if (s == "CLAIM") {
            return TutorialType.CLAIM;
        } else if (s == "4BALL") {
            return TutorialType.FOUR_BALL;
		} else if (s == "BONUS_MODE") {
			return TutorialType.BONUS_MODE;
        } else if (s == "PUP_SLINGO_VISION") {
            return TutorialType.PUP_SLINGO_VISION;
        }
        return TutorialType.UNDEFINED;
    }
}
