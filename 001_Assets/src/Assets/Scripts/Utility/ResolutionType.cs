/// <summary>Art resolutions, lowest first (ResolutionChooser takes the minimum).</summary>
public enum ResolutionType {
    SD,
    HD,
    Retina
}
