/// <summary>The game's scenes; ToString() is the scene name.</summary>
public enum SceneMode {
	NONE,
	NotSet,
	TitleScreenMode,
	LoadingMode,
	MapMode,
	MapMode2,
	MapMode3,
	MapMode4,
	MapMode5,
	MapMode6,
	MapMode7,
	ClassicMode
}
