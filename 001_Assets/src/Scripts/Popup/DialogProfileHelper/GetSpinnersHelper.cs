/*
 * Handles the get-more-spinners dialog. Its confirm button plays a click, then pushes the STORE
 * dialog when NetworkWrapper reports online, or the NOT_ONLINE dialog otherwise. It then
 * unsubscribes, so the handler runs once per dialog.
 */
using UnityEngine;
using com.pellano.elrevia.analytics;
using System.Collections.Generic;

using DataDictionary = System.Collections.Generic.Dictionary<string, string>;

public class GetSpinnersHelper : AbstractDialogHelper {

    public GetSpinnersHelper()
        : base()
    {
        priority = 3;
    }

    protected override void AddEventListeners()
	{
		if(dialog != null)
        {
            GetSpinnersController confirmButton = dialog.GetComponent<GetSpinnersController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent += OnGetSpinnersDialogConfirm;
			}
		}
	}

	protected override void RemoveEventListeners()
	{	
		if(dialog != null)
		{
            GetSpinnersController confirmButton = dialog.GetComponent<GetSpinnersController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent -= OnGetSpinnersDialogConfirm;
			}
		}
	}
    private void OnGetSpinnersDialogConfirm(GameObject go)
    {
        AudioManager.instance.Play("GSKGenericClick");
         
        // If we clicked the shop button, automatically go to the store
        if (NetworkWrapper.Instance.IsOnline)
        {
            PopupManager.Instance.RequestPushDialog(DialogType.STORE);        
        }
        else
        {
            // DialogProfileFactory maps NOT_ONLINE to the error helper, so this notice opens with
            // error priority.
            PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
        }
        // This runs on both branches, so a second confirm click does nothing here.
        RemoveEventListeners();
    }
}
