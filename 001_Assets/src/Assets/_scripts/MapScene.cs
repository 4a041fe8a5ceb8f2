/// <summary>The map scenes by map index - 1; ToString() is the SceneMode name.</summary>
public enum MapScene {
	MapMode,
	MapMode2,
	MapMode3,
	MapMode4,
	MapMode5,
	MapMode6,
	MapMode7
}
