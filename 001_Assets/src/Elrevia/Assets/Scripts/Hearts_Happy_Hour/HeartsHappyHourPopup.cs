/*
 * Promotion popup with two text layouts, switched by SetFormat: a start layout with a
 * minutes-remaining line, and an end layout. Awake selects the start layout, routes both the
 * action and close buttons to OnClose, and fills every label from the keys in Localizations.
 * Callers then pick a format and, for the start layout, the minutes to show.
 */
using System.Collections.Generic;

using UnityEngine;
using com.pellano.slingo.data;
using com.pellano.slingo.events;

public class HeartsHappyHourPopup : BasePopup
{
    public UIButton ActionButton;
    public GameObject TextStartContainer;
    public GameObject TextEndContainer;
    public UILabel TitleText;
    public UILabel Caption1Text;
    public UILabel TimeText;
    public UILabel Caption2Text;
    public UILabel ButtonText;
    public UILabel CaptionEndText;

    public enum Format
    {
        PROMO_START,
        PROMO_END
    };

    /// <summary>
    /// Localization keys for each label; the action button reuses the generic dialog button key.
    /// </summary>
    internal class Localizations
    {
		public static readonly string START_TITLE =				"hearts_happy_hour_start_title";
		public static readonly string END_TITLE =				"hearts_happy_hour_end_title";
        public static readonly string START_CAPTION_1 =			"hearts_happy_hour_caption_1";
		public static readonly string MINUTES =					"hearts_happy_hour_minutes";
        public static readonly string START_CAPTION_2 =			"hearts_happy_hour_caption_2";
        public static readonly string BUTTON =					"default_dialog_button_label";
        public static readonly string END_CAPTION =				"hearts_happy_hour_caption_end";
    }

    void Awake()
    {
		this.SetFormat( Format.PROMO_START );
		
        // Both handlers are added only when ActionButton is assigned, so without it the close
        // button gets no OnClose handler from here either.
        if(ActionButton != null)
        {
            EventDelegate.Add( ActionButton.onClick, OnClose );
            EventDelegate.Add( closeButton.onClick, OnClose );
        }

        this.TitleText.text =		Localization.Get( Localizations.START_TITLE );
        this.Caption1Text.text =	Localization.Get( Localizations.START_CAPTION_1 );
        this.Caption2Text.text =	Localization.Get( Localizations.START_CAPTION_2 );
        this.ButtonText.text =		Localization.Get( Localizations.BUTTON );
        this.CaptionEndText.text =	Localization.Get( Localizations.END_CAPTION );
	}
	
	public void SetMinutesRemaining(int minutesRemaining)
	{
	    this.TimeText.text =  minutesRemaining + " " + Localization.Get( Localizations.MINUTES );
	}
	
	/// <summary>
	/// The start layout resets TimeText to 60 minutes, so SetMinutesRemaining must be called after
	/// SetFormat(PROMO_START) to show any other value. The end layout only swaps the containers and
	/// the title, and leaves TimeText alone.
	/// </summary>
	public void SetFormat( Format format )
	{
		if ( format == Format.PROMO_START )
		{
			TextStartContainer.SetActive( true );
			TextEndContainer.SetActive( false );
			this.TitleText.text =	Localization.Get( Localizations.START_TITLE );
			this.TimeText.text =	"60 " + Localization.Get( Localizations.MINUTES );
		}
		else if ( format == Format.PROMO_END )
		{
			TextEndContainer.SetActive( true );
			TextStartContainer.SetActive( false );
			this.TitleText.text =	Localization.Get( Localizations.END_TITLE );
		}
	}

	void OnDestroy()
	{
        EventDelegate.Remove( ActionButton.onClick, OnClose );
        EventDelegate.Remove( closeButton.onClick, OnClose );

	}
}
