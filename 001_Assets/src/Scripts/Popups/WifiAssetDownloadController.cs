/*
 * Holds three popup classes. WifiAssetDownloadController marks itself as the WIFI_ASSET_DOWNLOAD
 * popup and picks its title and caption keys from a stored connection state. The two helper
 * classes both have priority 7 and start a Facebook login on a connect click. They differ only in
 * the controller component whose ConnectClickedEvent they subscribe to.
 */
using UnityEngine;

public class WifiAssetDownloadController : BasePopup
{
    /// <summary>
    /// Selects the text set used by LocalizeText.
    /// </summary>
    public enum ConnectionState
    {
        DEFAULT,
        OFFLINE,
        NO_WIFI
    }

    public UILabel title;

    public UILabel caption;

    public ConnectionState WifiState
    {
        get;
        set;
    }

    private void Awake()
    {
        PopupType = DialogType.WIFI_ASSET_DOWNLOAD;
    }

    public void Configure(ConnectionState state)
    {
        // The state is stored before the parameterless Configure runs, so any text set from it
        // reads the new value.
        WifiState = state;
        Configure();
    }

    protected override void LocalizeText()
    {
        // DEFAULT has no case, so both labels keep their existing text.
        switch (WifiState)
        {
            case ConnectionState.NO_WIFI:
                title.text = Localization.Get("wifi_connect_dialog_title");
                caption.text = Localization.Get("wifi_connect_dialog_caption");
                break;

            case ConnectionState.OFFLINE:
                title.text = Localization.Get("no_wifi_dialog_title");
                caption.text = Localization.Get("no_wifi_dialog_caption");
                break;
        }
    }
}

/// <summary>
/// Subscribes through SocialNetworkConnectController; the handler ignores the GameObject it
/// receives.
/// </summary>
public class ConnectToFacebookHelper : AbstractDialogHelper
{
    public ConnectToFacebookHelper()
    {
        priority = 7;
    }       
    
    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<SocialNetworkConnectController>();
            if (popup != null)
            {
                popup.ConnectClickedEvent += OnConnectClick;
            }
        }
    }       
    
    protected override void RemoveEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<SocialNetworkConnectController>();
            if (popup != null)
            {
                popup.ConnectClickedEvent -= OnConnectClick;
            }
        }
    }
    
    private void OnConnectClick(GameObject go)
    {
        NetworkWrapper.Instance.CommenceFacebookLogin();
    }
}

/// <summary>
/// Same behaviour as ConnectToFacebookHelper, but bound to ConnectToFacebookToSaveDialogController.
/// </summary>
public class ConnectToFacebookToSaveHelper : AbstractDialogHelper
{
    public ConnectToFacebookToSaveHelper()
    {
        priority = 7;
    }       
    
    protected override void AddEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<ConnectToFacebookToSaveDialogController>();
            if (popup != null)
            {
                popup.ConnectClickedEvent += OnConnectClick;
            }
        }
    }       
    
    protected override void RemoveEventListeners()
    {
        if (dialog != null)
        {
            var popup = dialog.GetComponent<ConnectToFacebookToSaveDialogController>();
            if (popup != null)
            {
                popup.ConnectClickedEvent -= OnConnectClick;
            }
        }
    }
    
    private void OnConnectClick(GameObject go)
    {
        NetworkWrapper.Instance.CommenceFacebookLogin();
    }
}
