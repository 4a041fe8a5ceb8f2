/*
 * Defines the sound clip name constants and a family of audio operations that act on a
 * ConnectedAudioSource passed to the base constructor. Each operation reports its kind through
 * GetOpType and is driven by repeated Update calls. Update returns FINISHED when the operation is
 * done, or IN_PROGRESS when it must be called again. Play, stop and volume change complete in one
 * call, while the fade spreads a volume ramp over frames using Time.deltaTime.
 */
using UnityEngine;

/// <summary>
/// Clip name constants, grouped by prefix into mystery chest, matrix tile, WOW-moment and
/// voice-over cues, with single to quad variants for the slingo counts.
/// </summary>
public class Sound {
    public const string MYSTERY_BOX_APPEAR = "GSKMysteryChestAppear";

    public const string MYSTERY_BOX_COINS = "GSKMysteryChestCoins";

    public const string MYSTERY_BOX_SPINNERS = "GSKMysteryChestSpinners";

    public const string MYSTERY_BOX_EXIT = "GSKMysteryChestAway";

    public const string MATRIX_SINGLE_SLINGO = "GSKSlingoTileSingle";

    public const string MATRIX_DOUBLE_SLINGO = "GSKSlingoTileDouble";

    public const string MATRIX_TRIPLE_SLINGO = "GSKSlingoTileTriple";

    public const string MATRIX_QUAD_SLINGO = "GSKSlingoTileQuad";

    public const string WOW_SINGLE_SLINGO = "GSKSlingo1";

    public const string WOW_DOUBLE_SLINGO = "GSKSlingo2";

    public const string WOW_TRIPLE_SLINGO = "GSKSlingo3";

    public const string WOW_QUAD_SLINGO = "GSKSlingo4";

    public const string WOW_LETS_SPIN = "GSKMusicIngameIntro";

    public const string WOW_SLINGORAMA = "GSKEndgameMusIntro";

    public const string WOW_WIN = "GSKMusicIngameOutroWon";

    public const string WOW_LOSE = "GSKMusicIngameOutroLost";

    public const string WOW_PATTERN_COMPLETE = "GSKSlingo4";

    public const string WOW_FULL_CARD = "GSKFullCardText";

    public const string VO_DOUBLE_SLINGO = "GSKVODoubleSlingoJoker";

    public const string VO_TRIPLE_SLINGO = "GSKVOTripleSlingoJoker";

    public const string VO_QUAD_SLINGO = "GSKVOQuadSlingo";
}

/// <summary>
/// Starts playback in its one Update call and reports FINISHED at once.
/// </summary>
public class PlayOp : BaseAudioOp {
    public PlayOp(com.pellano.slingo.audio.ConnectedAudioSource source) : base(source) {
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.PLAY;
    }

    public override AudioOpResult Update() {
        source.InnerPlay();
        return AudioOpResult.FINISHED;
    }
}

public class StopOp : BaseAudioOp {
    /// <summary>
    /// Forwarded unchanged to InnerStop on the single Update call.
    /// </summary>
    private bool clearData = false;

    public StopOp(com.pellano.slingo.audio.ConnectedAudioSource source, bool clearData) : base(source) {
        this.clearData = clearData;
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.STOP;
    }

    public override AudioOpResult Update() {
        source.InnerStop(clearData);
        return AudioOpResult.FINISHED;
    }
}

public class FadeOp : BaseAudioOp {
    /// <summary>
    /// The fade's state, where currentTime adds up frame deltas across Update calls, so one FadeOp
    /// instance serves a single ramp and is not reset.
    /// </summary>
    private float end = 1.0f;
    private float duration = 1.0f;
    private float start = 0.0f;
    private float currentTime = 0.0f;


    public FadeOp(com.pellano.slingo.audio.ConnectedAudioSource source, float start, float end, float duration) : base(source) {
        this.start = start;
        this.end = end;
        this.duration = duration;
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.FADE;
    }

    public override AudioOpResult Update() {
        // The volume is set before time advances, so the first frame applies exactly start. For
        // example, start 0, end 1, duration 2 and currentTime 0.5 give 0 + 0.25 * 1 = 0.25. A
        // duration of zero or less skips this branch, so no division by zero happens and end is
        // applied on the first call.
        if (currentTime < duration) {
            source.SetVolume(start + (currentTime / duration) * (end - start));
            currentTime += Time.deltaTime;
            return AudioOpResult.IN_PROGRESS;
        } else {
            // Snaps to end, because the last interpolated step usually falls short of it.
            source.SetVolume(end);
            return AudioOpResult.FINISHED;
        }
    }
}

public class ChangeVolumeOp : BaseAudioOp {
    private float volume;

    public ChangeVolumeOp(com.pellano.slingo.audio.ConnectedAudioSource source, float volume) : base(source) {
        this.volume = volume;
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.CHANGE_VOLUME;
    }

    public override AudioOpResult Update() {
        // Applies the volume in one step with no ramp, unlike FadeOp.
        source.SetVolume(volume);
        return AudioOpResult.FINISHED;
    }
}
