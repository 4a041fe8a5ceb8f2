using UnityEngine;

/// <summary>
/// Pop popup request.
/// </summary>
public class PopRequest : PopupManagerRequest
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PopRequest"/> class.
	/// </summary>
    public PopRequest(GameObject popup, bool destroyPopup)
    {
		// Both values are fixed at construction; the private setters keep a queued request from
		// changing afterwards.
		DestroyPopup = destroyPopup;
        Popup = popup;
    }

	/// <summary>
	/// Gets popup manager request type.
	/// </summary>
	/// <returns>The popup manager request type.</returns>
    public override PopupManagerRequestType GetPopupManagerRequestType()
    {
        // The request kind is reported through this override rather than read from the runtime
        // type.
        return PopupManagerRequestType.POP;
    }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="PopRequest"/> destroy popup.
	/// </summary>
	/// <value>
	/// <c>true</c> if destroy popup; otherwise, <c>false</c>.
	/// </value>
	public bool DestroyPopup { get; private set; }

    /// <summary>
    /// Gets the popup.
    /// </summary>
    /// <value>The popup.</value>
    public GameObject Popup { get; private set; }
}

/// <summary>
/// Pop all request.
/// </summary>
public class PopAllRequest : PopupManagerRequest
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PopAllRequest"/> class.
	/// </summary>
    public PopAllRequest(bool destroyPopups)
    {
        // Names no popup: it applies to every popup, with one destroy flag for all of them.
        DestroyPopups = destroyPopups;
    }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="PopRequest"/> destroy popup.
	/// </summary>
	/// <value>
	/// <c>true</c> if destroy popup; otherwise, <c>false</c>.
	/// </value>
	public bool DestroyPopups { get; private set; }

	/// <summary>
	/// Gets popup manager request type.
	/// </summary>
	/// <returns>The popup manager request type.</returns>
    public override PopupManagerRequestType GetPopupManagerRequestType()
    {
        return PopupManagerRequestType.POP_ALL;
    }
}
