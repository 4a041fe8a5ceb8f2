/*
 * Handles the get-more-coins dialog. Initialize logs a screen analytics event with the player's
 * highest level reached. The confirm button plays a click, logs a button event and pushes the coin
 * store dialog when the default coin store exists. Listeners are removed after every confirm,
 * whether or not the store was found.
 */
using UnityEngine;
using com.pellano.slingo.analytics;

public class GetCoinsHelper : AbstractDialogHelper {

    public GetCoinsHelper()
        : base()
    {
        priority = 3;
    }

    public override void Initialize(Object prefab, GameObject go)
    {
        base.Initialize(prefab, go);
        
        DrareVanManager.Instance.CustomEvent(DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached,
            "Coins", "GetMore", "Screen", null);
    }

    protected override void AddEventListeners()
	{
		if(dialog != null)
		{
            GetCoinsController confirmButton = dialog.GetComponent<GetCoinsController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent += OnGetCoinsDialogConfirm;
			}
		}
	}

	protected override void RemoveEventListeners()
	{	
		if(dialog != null)
		{
			GetCoinsController confirmButton = dialog.GetComponent<GetCoinsController>();
			if(confirmButton != null)
			{
				confirmButton.ConfirmClickedEvent -= OnGetCoinsDialogConfirm;
			}
		}
	}

    private void OnGetCoinsDialogConfirm(GameObject go)
    {
        AudioManager.instance.Play("GSKGenericClick");

        Store coinStore = PurchaseManager.instance.GetStoreById("coin_store_default");

        // If there is no coin_store_default store, both the analytics event and the push are
        // skipped, and the click sound is the only effect.
        if (coinStore != null)
        {
            DrareVanManager.Instance.CustomEvent(DataManager.Instance.GetCurrentPlayer().MaximumLevelIdReached,
                "Coins", "GetMore", "ButtonClick", null);

            GameObject popup = PopupManager.Instance.RequestPushDialog(DialogType.COIN_STORE);
        }
        RemoveEventListeners();
    }
}
