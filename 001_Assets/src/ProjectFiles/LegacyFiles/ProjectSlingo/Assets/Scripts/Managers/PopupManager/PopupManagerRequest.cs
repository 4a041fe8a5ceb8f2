/// <summary>
/// Base of the queued popup requests; each subclass reports its kind through the single abstract
/// method.
/// </summary>
public abstract class PopupManagerRequest {
	public abstract PopupManagerRequestType GetPopupManagerRequestType();
}
