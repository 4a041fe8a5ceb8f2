/// <summary>When a sound or an atlas is loaded besides its own scene.</summary>
public enum LoadMode {
	Always
}
