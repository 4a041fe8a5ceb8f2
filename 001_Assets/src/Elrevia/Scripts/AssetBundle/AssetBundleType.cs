/// <summary>
/// Kinds of asset bundle told apart: atlas bundles and audio bundles.
/// </summary>
public enum AssetBundleType {
	ATLAS,
	AUDIO
}
