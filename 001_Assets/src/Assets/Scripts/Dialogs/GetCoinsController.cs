/*
 * Popup of type GET_MORE_COINS that fills its title, caption and button text from localization
 * keys in Start and hooks up its single action button there. A click raises ConfirmClickedEvent
 * with the dialog's own GameObject for any subscriber, then runs the Dismiss coroutine. OnDestroy
 * unhooks the button handler that Start added.
 */
using UnityEngine;

using com.pellano.slingo.data;
using com.pellano.slingo.events;

public class GetCoinsController : BasePopup
{
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    public UIButton actionButton;
    
    // ConfirmClickedEvent is triggered when the player confirms the dialog
    public event ConfirmClickedDelegate ConfirmClickedEvent;
    public delegate void ConfirmClickedDelegate(GameObject go);
    
    void Awake()
    {
        PopupType = DialogType.GET_MORE_COINS;
    }
    
    void Start()
    {
        title.text = Localization.Localize( "more_coin_dialog_title" );
        caption.text = Localization.Localize( "more_coin_dialog_caption" );
        buttonLabel.text = Localization.Localize( "more_coin_dialog_button_label" );

        EventDelegate.Add( actionButton.onClick, OnActionButtonClicked );
    }

	void OnDestroy()
	{
        EventDelegate.Remove( actionButton.onClick, OnActionButtonClicked );
	}

	void OnActionButtonClicked()
	{
	    if(ConfirmClickedEvent != null)
		{
			ConfirmClickedEvent( this.gameObject );
		}
	    StartCoroutine(Dismiss());
	}
}
