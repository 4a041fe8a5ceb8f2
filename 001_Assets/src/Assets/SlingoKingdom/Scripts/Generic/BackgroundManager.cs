/*
 * Shows one scene-wide background sprite chosen by the current level's theme id. Awake keeps a
 * single instance and hides the sprite. Start waits frame by frame until the running game exposes
 * its level data, or uses a placeholder "castle" theme when no level or config is loaded. It then
 * applies the theme and sets the fade flags.
 */
using UnityEngine;
using DG.Tweening;
using com.pellano.slingo.data;
using System.Collections;

public class BackgroundManager : MonoBehaviour {		
	
	[HideInInspector]
	public bool WaitingForBackgroundFadeIn;
	public bool BackgroundScrimReady; // for color alpha fade animation
	
	// singleton
	[HideInInspector]
	public static BackgroundManager instance;
	
	public UISprite spriteBG;
	public UITexture scrimBG;
	
	private HOTweenComponent[] childHTCs = null;
	public string TweenID = "AnimationIn";


	void Awake() {
		if (instance != null) {
			// Any later copy removes itself, so the first one stays the shared instance.
			Destroy(this.gameObject);
			return ;
		}
		instance = this;
		childHTCs = GetComponentsInChildren<HOTweenComponent>();
		spriteBG.gameObject.SetActive(false);
	}
	
	private IEnumerator Start () {
		LevelData thisLevelData;
		if (DataManager.Instance.CurrentLevelId != null && DataManager.Instance.GetSlingoConfig() != null) {
			// Yields one frame at a time until both the game and its current game exist.
			while (SlingoKingdom.instance == null || SlingoKingdom.instance.currentGame == null) {
				yield return null;
			}
			thisLevelData = SlingoKingdom.instance.currentGame.gameData.LevelData;
		} else {
			thisLevelData = new LevelData();
			thisLevelData.themeId = "castle"; // fake level theme
		}
		
		InitializeBackground(thisLevelData);
		SetupForNoScrim();
	}
	
	public void InitializeBackground(LevelData levelData) {
		// check for Theme Level Atlas
		if (AtlasManager.instance.CurrentBackgroundAtlas != null) {
			if (spriteBG) {
				spriteBG.atlas = AtlasManager.instance.CurrentBackgroundAtlas.atlas;
				spriteBG.spriteName = levelData.themeId;
			}
		} 
		// prevent a flash when the theme is actually changing
		spriteBG.gameObject.SetActive(true);
	}
	
	private void SetupForNoScrim() {
		WaitingForBackgroundFadeIn = true;
		BackgroundScrimReady = false;
	}
	
	void OnDestroy() {
		childHTCs = null;
		if (instance == this) {
			instance = null;
		}
	}
}
