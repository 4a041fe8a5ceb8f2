// Stand-in for the Unity engine: AudioSource/AudioClip/AudioListener, ParticleSystem and Handheld.
// No sound, no particles, no movie: playing states run on the simulated clock.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>A blank clip (missing art) lasts 1 s.</summary>
		public float length { get; internal set; } = 1f;
	}

	/// <summary>Plays its clip silently: isPlaying holds until the clip's length passes (unscaled time, as audio);
	/// a looping clip keeps playing until stopped.</summary>
	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float startedAt, pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying { get { return playing && !paused && clip != null && (loop || Time.unscaledTime - startedAt < clip.length); } }

		/// <summary>Plays from the start; on a paused source it resumes, as Unity documents.</summary>
		public void Play()
		{
			if (paused) { paused = false; startedAt += Time.unscaledTime - pausedAt; return; }
			playing = clip != null;
			startedAt = Time.unscaledTime;
		}
		public void Stop() { playing = paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
	}

	public class AudioListener : Behaviour { }

	/// <summary>Plays for its duration (stand-in defaults: 1 s, not looping); no particle is simulated.</summary>
	public class ParticleSystem : Component
	{
		bool playing, emissionEnabled = true;
		float startedAt;

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public Color startColor { get; set; } = Color.white;
		public float duration { get; private set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }

		/// <summary>Plays this system and the ones under it.</summary>
		public void Play()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) { p.playing = true; p.startedAt = Time.time; }
		}
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }
		/// <summary>Emits particles at once (none are simulated here).</summary>
		public void Emit(int count) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>No movie is bundled here: answers false (not played).</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
	}
}
