/*
 * Maps a DialogType to a DialogProfile by pairing the type with a new helper that wires up that
 * dialog's buttons and events. Each call builds a fresh helper, so no helper state carries over
 * between dialogs. Some types share a helper class. A type not listed in the switch still gets a
 * profile, with a null helper.
 */
using UnityEngine;
using com.pellano.slingo.events;


class DialogProfileFactory 
{
    public DialogProfileFactory() {}

    /// <summary>
    /// The method is static, so no factory instance is needed to get a profile.
    /// </summary>
    public static DialogProfile GetDialogProfile(DialogType type)
    {        
        IDialogProfileHelper helper = null;
        switch (type)
        {
            case DialogType.HEART_STORE:
                helper = new HeartStoreHelper();
                break;
            case DialogType.SIGNIN:
                helper = new SignInHelper();
                break;
            case DialogType.GET_MORE_COINS:
                helper = new GetCoinsHelper();
                break;
            case DialogType.GET_MORE_SPINNERS:
                helper = new GetSpinnersHelper();
                break;
            case DialogType.COIN_STORE:
                helper = new CoinStoreHelper();
                break;
            case DialogType.STORE:
                helper = new SpinnerStoreHelper();
                break;
            case DialogType.CONNECT_TO_FACEBOOK:
                helper = new ConnectToFacebookHelper();
                break;
            case DialogType.CONNECT_TO_FACEBOOK_TO_SAVE:
                helper = new ConnectToFacebookToSaveHelper();
                break;
            case DialogType.CONFIRM_QUIT:
                helper = new ConfirmQuitHelper();
                break;
            case DialogType.WIFI_ASSET_DOWNLOAD:
                helper = new WifiAssetDownloadHelper();
                break;
            case DialogType.ACTIVITY_INDICATOR:
                helper = new ActivityIndicatorHelper();
                break;
            case DialogType.CUSTOM_MESSAGE:
                helper = new CustomMessageHelper();
                break;
            case DialogType.FACEBOOK_PERMISSIONS:
                helper = new AllowAllPermissionsHelper();
                break;
            case DialogType.INBOX_PERMISSIONS:
                helper = new InboxPermissionsHelper();
                break;
            // NOT_ONLINE and ERROR both use the error helper, so an offline notice takes the error
            // helper's priority.
            case DialogType.NOT_ONLINE:
            case DialogType.ERROR:
                helper = new ErrorDialogueHelper();
                break;
            case DialogType.HEARTS_HAPPY_HOUR:
                helper = new HeartsHappyHourHelper();
                break;
            case DialogType.FINAL_SPINS:
                helper = new FinalSpinsHelper();
                break;
            case DialogType.CLAIM_REWARD:
                helper = new ClaimRewardHelper();
                break;
            // PUP_STORE and POWERUP_PURCHASING share one helper, which looks for a
            // PowerupPurchasePopup on the dialog.
            case DialogType.PUP_STORE:
            case DialogType.POWERUP_PURCHASING:
                helper = new PowerupPurchaseHelper();
                break;
        }
        return new DialogProfile(type, helper);
    }
}
