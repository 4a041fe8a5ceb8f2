/// <summary>
/// The build targets this enum lists; iOS is its single member.
/// </summary>
public enum ElreviaBuildTarget {
	iOS
}
