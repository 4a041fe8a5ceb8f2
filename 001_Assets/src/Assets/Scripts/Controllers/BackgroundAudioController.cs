/*
 * Picks background audio for the current scene and plays it once the audio manager is ready. Start
 * waits frame by frame until AudioManager.instance exists, then waits for its initialization, then
 * builds the ids and plays them. OnDestroy stops the same ids. Outside a level (no SlingoKingdom
 * instance) the map id picks a single loop. Inside a level the theme id forms both a loop name and
 * a one-shot name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundAudioController : MonoBehaviour
{

	private const string mapMusicLoop = "MapMusicLoop";
	private const string mapMusicLoop2 = "MapMusicLoop2";
	private const string mapMusicLoop3 = "MapMusicLoop3";
	private const string mapMusicLoop4 = "MapMusicLoop4";
	private const string mapMusicLoop5 = "MapMusicLoop5";
	private const string mapMusicLoop6 = "MapMusicLoop6";
	private const string mapMusicLoop7 = "MapMusicLoop7";

	/// <summary>
	/// Filled by BuildSoundIds; Play and Stop walk the same list.
	/// </summary>
	private List<string> musicIds = new List<string> ();
	/// <summary>
	/// Null means there is no one-shot; Play and Stop both check it.
	/// </summary>
	private string fxId;

	IEnumerator Start()
	{	
		while (AudioManager.instance == null)
		{
			yield return null;
		}
		
		yield return StartCoroutine(AudioManager.instance.WaitInitialized());

		BuildSoundIds ();
		
		Play ();
	}
	
	void OnDestroy()
	{
		// If the object is destroyed before Start finishes, the list is empty and fxId is null, so
		// no AudioManager call is made.
		Stop ();
	}
	
	void BuildSoundIds()
	{
		if (SlingoKingdom.instance == null)
		{
			// We're in a world map, not a level
			int mapId = MapManager.instance.MapId;
			// Map ids 2 to 7 pick their numbered loop; any other id, such as 1, 0 or 8, falls to
			// the default loop.
			switch (mapId)
			{
			case 7:
				musicIds.Add (mapMusicLoop7);
				break;
			case 6:
				musicIds.Add (mapMusicLoop6);
				break;
			case 5:
				musicIds.Add (mapMusicLoop5);
				break;
			case 4:
				musicIds.Add (mapMusicLoop4);
				break;
			case 3:
				musicIds.Add (mapMusicLoop3);
				break;
			case 2:
				musicIds.Add (mapMusicLoop2);
				break;
			default:
				musicIds.Add (mapMusicLoop);
				break;
			}

			fxId = null;
		}
		else
		{
			// We're in a level
			com.pellano.slingo.data.LevelData levelData = SlingoKingdom.instance.currentGame.gameData.LevelData;
			string theme = levelData.themeId;
			// For theme "X" this gives the loop "XAmbientLoop" and the one-shot
			// "XAmbientOneShot1".
			musicIds.Add(theme + "AmbientLoop");
			fxId = theme + "AmbientOneShot1";
		}
	}
	
	void Play()
	{
		foreach (string musicId in musicIds)
		{
			AudioManager.instance.Play(musicId);
		}
		if (fxId != null)
		{
			AudioManager.instance.PlayOneShotSound(fxId);
		}
	}
	
	void Stop()
	{
		foreach (string musicId in musicIds)
		{
			AudioManager.instance.Stop(musicId);
		}
		if (fxId != null)
		{
			AudioManager.instance.StopOneShotSound();
		}
	}
}
