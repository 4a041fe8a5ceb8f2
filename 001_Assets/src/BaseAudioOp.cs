/*
 * Audio work is split into small steps that a caller polls: each Update call advances a step and
 * reports IN_PROGRESS or FINISHED, so the current op can be updated each frame and the next one
 * started once it finishes. FetchOp always finishes in one call and records an error text on the
 * sound data when no clip is found. DelayOp counts frame time down from its delay.
 */
using UnityEngine;
using com.pellano.slingo.audio;

// The operations a ConnectedAudioSource queues and runs one after another, each frame (see AudioOp.cs).

public enum AudioOpType {
    FETCH,
    DELAY,
    CHANGE_VOLUME,
    PLAY,
    FADE,
    STOP
}

public enum AudioOpResult {
    IN_PROGRESS,
    FINISHED
}

public interface IAudioOp {
    AudioOpResult Update();
}

public abstract class BaseAudioOp : IAudioOp {
    protected ConnectedAudioSource source;

    public BaseAudioOp(ConnectedAudioSource source) {
        this.source = source;
    }

    public abstract AudioOpType GetOpType();

    public abstract AudioOpResult Update();
}

/// <summary>Loads the source's clip (Resources, "Audio/" + file) the first time the sound plays.</summary>
public class FetchOp : BaseAudioOp {
    public FetchOp(ConnectedAudioSource source) : base(source) {
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.FETCH;
    }

    public override AudioOpResult Update() {
        SoundData soundData = source.soundData;
        soundData.audioClip = Resources.Load<AudioClip>(soundData.file);
        if (soundData.audioClip == null) {
            soundData.error = "Audio clip not found: " + soundData.file;
        }
        return AudioOpResult.FINISHED;
    }
}

public class DelayOp : BaseAudioOp {
    private float remaining;

    public DelayOp(ConnectedAudioSource source, float delay) : base(source) {
        remaining = delay;
    }

    public override AudioOpType GetOpType() {
        return AudioOpType.DELAY;
    }

    public override AudioOpResult Update() {
        remaining -= Time.deltaTime;
        // With a 0.5 s delay and 0.016 s frames, the 31st call leaves 0.004 and stays in progress,
        // and the 32nd reaches -0.012 and finishes. A zero or negative delay finishes on the first
        // call.
        return remaining > 0f ? AudioOpResult.IN_PROGRESS : AudioOpResult.FINISHED;
    }
}
