/*
 * Handles the play click on the level start popup. With hearts left or a hearts happy hour
 * promotion running, it may switch to the level. With no hearts, it pushes the heart store and
 * fills it from the default heart store. It then subscribes to that popup's purchase-complete
 * event, whose handler only unsubscribes.
 */
using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using System;





public class SignInHelper : AbstractDialogHelper {
    
    public SignInHelper()
        : base()
    {
        
    }

    //When we start a level, check if we have Any hearts, if not, then we show the heart panel to get more
    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            LevelPopup play = dialog.GetComponent<LevelPopup>();
            if (play != null)
            {
                play.PlayClickedEvent += OnStartLevelPlay;
            }
        }
    }

    protected override void RemoveEventListeners()
    {
        if (dialog != null)
        {
            LevelPopup play = dialog.GetComponent<LevelPopup>();
            if (play != null)
            {
                play.PlayClickedEvent -= OnStartLevelPlay;
            }
        }
    }

    private LevelData levelData;
    
    private StoreHeartRefillPopup popup;

    private void OnStartLevelPlay(LevelData ld)
    {
        levelData = ld;

        DataManager data = DataManager.Instance;
        Player player = data.GetCurrentPlayer();

        if(player.Hearts > 0 || PromotionModule.IsPromotionActive(PromotionType.HEARTS_HAPPY_HOUR))
        {
            // The level is loaded here only while the TUTORIAL_MAP stat is below 7 and the level's
            // index is below 3; this handler does not switch to any other level.
            if (Convert.ToInt32(player.GetStat(PlayerStatCodes.TUTORIAL_MAP)) < 7 && data.GetLevelIndexById(ld.levelId) < 3)
            {
                LoadingManager.SwitchToLevel(ld.levelId);
            }
        }
        else
        {
            GameObject panel = PopupManager.Instance.RequestPushDialog(DialogType.HEART_STORE);

            // popup is kept in a field so that OnHeartStorePurchase can unsubscribe from the same
            // instance.
            popup = panel.GetComponent<StoreHeartRefillPopup>();
            if (popup != null)
            {
                Store heartStore = PurchaseManager.instance.GetStoreById("heart_store_default");
                popup.SetPurchaseItems(heartStore.GetItems());
                popup.PurchaseCompleteEvent += OnHeartStorePurchase;
            }
        }
    }

    private void OnHeartStorePurchase() 
    {
        popup.PurchaseCompleteEvent -= OnHeartStorePurchase;        
    }
}
