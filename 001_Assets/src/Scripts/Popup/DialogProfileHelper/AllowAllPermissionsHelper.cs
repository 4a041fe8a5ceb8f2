/*
 * Hooks the confirm button of the Facebook permissions dialog. On a click it unsubscribes and
 * dispatches a RequestPermissionsEvent asking for user_friends.
 */
using UnityEngine;

using com.pellano.slingo.events;




public class AllowAllPermissionsHelper : AbstractDialogHelper {

    public AllowAllPermissionsHelper()
        : base()
    {
    
    }
    
    protected override void AddEventListeners()
	{
		if(dialog != null)
		{
			FacebookPermissionsController confirmButton = dialog.GetComponent<FacebookPermissionsController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent += OnClickedEvent;
			}
		}
	}

	protected override void RemoveEventListeners()
	{	
		if(dialog != null)
		{
			FacebookPermissionsController confirmButton = dialog.GetComponent<FacebookPermissionsController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent -= OnClickedEvent;
			}
		}
	}

	private void OnClickedEvent(GameObject go)
	{
        // Unsubscribing first means later clicks on the same dialog no longer reach this handler,
        // so the request goes out once.
        RemoveEventListeners();
        
        EventDispatcher.TriggerEvent(new RequestPermissionsEvent("user_friends"));
    }
}
