/*
 * Hooks the inbox permissions dialog's confirm button. A click unsubscribes and dispatches a
 * RequestPermissionsEvent for user_friends, the same request the Facebook permissions helper
 * sends.
 */
using UnityEngine;

using com.pellano.slingo.events;

public class InboxPermissionsHelper : AbstractDialogHelper {

    public InboxPermissionsHelper()
        : base()
    {
    
    }
    
    protected override void AddEventListeners()
	{
		if(dialog != null)
		{
			InboxPermissionsController confirmButton = dialog.GetComponent<InboxPermissionsController>();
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
			InboxPermissionsController confirmButton = dialog.GetComponent<InboxPermissionsController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent -= OnClickedEvent;
			}
		}
	}

	private void OnClickedEvent(GameObject go)
	{
        // Listeners are removed before dispatching, so repeat clicks on the same dialog don't send
        // the request again.
        RemoveEventListeners();
        
        EventDispatcher.TriggerEvent(new RequestPermissionsEvent("user_friends"));
    }
}
