/// <summary>
/// Where art is loaded from; Resources is the one source listed.
/// </summary>
public enum ArtSourceType {
	Resources
}
