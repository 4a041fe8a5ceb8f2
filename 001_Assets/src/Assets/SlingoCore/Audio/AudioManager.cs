/*
 * Reads the XML sound list once into a table of SoundData keyed by id. The first Play of an id
 * creates a named child source for it, and later plays reuse that source. Mute state is a set of
 * sound types, applied to the child sources each frame. Play finds nothing until Initialize has
 * filled the table, and coroutines can wait for that with WaitInitialized.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using com.pellano.slingo.audio;

/// <summary>
/// Plays the game's sounds by id. The sound list (Resources/Audio/SoundList.xml) names every sound; each id plays
/// on its own ConnectedAudioSource, one-shot groups on the OneShotController. Clips load when first played.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private const string soundListPath = "Audio/SoundList";

	public static AudioManager instance;

	public System.Random random = new System.Random();

	private readonly Dictionary<string, SoundData> sounds = new Dictionary<string, SoundData>();
	private readonly Dictionary<string, ConnectedAudioSource> sources = new Dictionary<string, ConnectedAudioSource>();
	private readonly HashSet<SoundType> mutedTypes = new HashSet<SoundType>();
	private OneShotController oneShotController;
	private bool isInitialized;

	private void Awake() {
		// A second AudioManager destroys its own GameObject before claiming instance, so the first
		// one, kept across scene loads, stays in place.
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		oneShotController = gameObject.AddComponent<OneShotController>();
	}

	private void Update() {
		// sources (the one-shot source too) get their AudioSource in Start, so the mute state is applied here
		foreach (ConnectedAudioSource source in GetComponentsInChildren<ConnectedAudioSource>()) {
			// Sources are skipped until both their AudioSource and their SoundData are set. A
			// MuteSounds change reaches every ready source by the next frame.
			if (source.audioSource != null && source.soundData != null) {
				source.SetMute(mutedTypes.Contains(source.soundData.type));
			}
		}
	}

	/// <summary>
	/// All parsing runs synchronously on the first call, and the coroutine ends in one step. Later
	/// calls do nothing.
	/// </summary>
	public IEnumerator Initialize() {
		if (!isInitialized) {
			TextAsset soundList = Resources.Load<TextAsset>(soundListPath);
			XmlDocument document = new XmlDocument();
			document.LoadXml(soundList.text);
			foreach (XmlNode node in document.DocumentElement.SelectNodes("sound")) {
				SoundData soundData = new SoundData(node);
				// Entries without an id are dropped. If an id repeats, the later entry replaces
				// the earlier one.
				if (soundData.id != null) {
					sounds[soundData.id] = soundData;
				}
			}
			isInitialized = true;
		}
		yield break;
	}

	public IEnumerator WaitInitialized() {
		while (!isInitialized) {
			yield return null;
		}
	}

	public bool IsInitialized() {
		return isInitialized;
	}

	/// <summary>
	/// Returns null for an unknown id, and Play turns that into a warning.
	/// </summary>
	public SoundData GetSoundDataById(string id) {
		SoundData soundData;
		sounds.TryGetValue(id, out soundData);
		return soundData;
	}

	public void Play(string id) {
		SoundData soundData = GetSoundDataById(id);
		if (soundData == null) {
			Debug.LogWarning("AudioManager: no sound " + id);
			return;
		}
		ConnectedAudioSource source;
		if (!sources.TryGetValue(id, out source)) {
			GameObject go = new GameObject(id);
			go.transform.parent = transform;
			source = go.AddComponent<ConnectedAudioSource>();
			sources[id] = source;
		}
		source.Play(soundData);
	}

	public void Stop(string id) {
		ConnectedAudioSource source;
		if (sources.TryGetValue(id, out source)) {
			// Only ids that have been played at least once have a source. For any other id, Stop
			// does nothing and IsPlaying returns false.
			source.Stop(false);
		}
	}

	public bool IsPlaying(string id) {
		ConnectedAudioSource source;
		return sources.TryGetValue(id, out source) && source.audioSource != null && source.IsPlaying();
	}

	public void MuteSounds(SoundType type, bool mute) {
		if (mute) {
			mutedTypes.Add(type);
		} else {
			mutedTypes.Remove(type);
		}
	}

	public void PlayOneShotSound(string id) {
		oneShotController.Play(id);
	}

	public void StopOneShotSound() {
		oneShotController.Stop();
	}
}
