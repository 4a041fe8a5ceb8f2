/// <summary>
/// Kinds of popup manager request: push a popup, pop one, or pop them all.
/// </summary>
public enum PopupManagerRequestType {
	PUSH,
	POP,
	POP_ALL
}
