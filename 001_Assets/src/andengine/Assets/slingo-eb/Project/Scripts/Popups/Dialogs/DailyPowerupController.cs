using UnityEngine;
using System.Collections;

public class DailyPowerupController : BasePopup
{
    /// <summary>
    /// Prefab path of this dialog
    /// </summary>
    public static string prefabPath = "Prefabs/Popups/DailyFireworksPowerup";

    /// <summary>
    /// Localization text keys 
    /// </summary>
    internal class Localizations
    {
        public static readonly string TITLE = "daily_powerup_title";
        public static readonly string MESSAGE_1 = "daily_powerup_message_1";
        public static readonly string MESSAGE_1_MAX = "daily_powerup_message_1_max";
        public static readonly string MESSAGE_ROCKET = "daily_powerup_message_rocket";
        public static readonly string MESSAGE_ROCKETS = "daily_powerup_message_rockets";
        public static readonly string MESSAGE_2 = "daily_powerup_message_2";
        public static readonly string MESSAGE_2_MAX = "daily_powerup_message_2_max";
    }

    /// <summary>
    /// Reference to Action button
    /// </summary>
    public UIButton ActionButton;

    /// <summary>
    ///  Reference to Title Text Label
    /// </summary>
    public UILabel TitleText;

    /// <summary>
    /// Reference to Message Labels
    /// </summary>
    public UILabel Message1;
    public UILabel MessageRockets;
    public UILabel Message2;

    /// <summary>
    /// Fireworks crate sprite loader
    /// </summary>
    public SpriteLoader FireworksCrate;

    /// <summary>
    /// Animator to use when configuring the day highlights
    /// </summary>
    public Animator DayHighlights;
    
    /// <summary>
    /// References to day objects
    /// </summary>
    public GameObject[] Days;

    /// <summary>
    /// Delay in seconds to start the day highlights animation
    /// </summary>
    public float HighlightDelay = 1.0f;

    /// <summary>
    /// Current day represented
    /// </summary>
    private int CurrentDay;

    private void Awake()
    {
        PopupType = DialogType.DAILY_POWERUP;
    }
    
    void Start()
    {
        // The close-button listener is added only when ActionButton is assigned.
        if (ActionButton != null)
        {
            EventDelegate.Add(ActionButton.onClick, OnClose);
            EventDelegate.Add(closeButton.onClick, OnClose);
        }

        FireworksCrate.OnChangeState(PowerupType.PUP_FIREWORKS_BOX.ToString());
        // Start reads CurrentDay, so Configure(day) has to run before Start; otherwise day 0 is
        // animated.
        StartCoroutine(PlayDayHighlight(CurrentDay));
    }

    /// <summary>
    /// Configures the dialog
    /// </summary>
    /// <param name="day">Day New day</param>
    public void Configure(int day)
    {
        CurrentDay = day;

        Localize();

        // day is 1-based, and 0 or below maps to index 0. Day 3 gives index 2, so Days[0..2] are
        // shown and the rest hidden.
        int index = 0;
        if (day > 0)
            index = day - 1;

        // If day is greater than Days.Length, no day object is touched and the earlier states
        // remain.
        if (Days != null && Days.Length > 0 && index < Days.Length)
        {
            for (int i = 0; i < Days.Length; i++)
            {
                if (i <= index)
                    Days[i].SetActive(true);
                else
                    Days[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Localize the text
    /// </summary>
    private void Localize()
    {
        TitleText.text = Localization.Get(Localizations.TITLE);

        // set the rockets message to singular or plural
        if (CurrentDay == 1)
            MessageRockets.text = string.Format(Localization.Get(Localizations.MESSAGE_ROCKET), CurrentDay);
        else
            MessageRockets.text = string.Format(Localization.Get(Localizations.MESSAGE_ROCKETS), CurrentDay);

        // set the message for check back everyday or to inform them they have reached the max
        if (CurrentDay < 5)
        {
            Message2.text = Localization.Get(Localizations.MESSAGE_2);
            Message1.text = Localization.Get(Localizations.MESSAGE_1);
        }
        else
        {
            Message2.text = Localization.Get(Localizations.MESSAGE_2_MAX);
            Message1.text = Localization.Get(Localizations.MESSAGE_1_MAX);
        }
    }

    /// <summary>
    /// Coroutine to trigger the day highlight animation after waiting HighlightDelay in seconds
    /// </summary>
    private IEnumerator PlayDayHighlight(int day)
    {
        yield return new WaitForSeconds(HighlightDelay);
        //change this to change highline animation
        DayHighlights.SetInteger("Day", day);
        // The Day parameter is set one frame before the Play trigger fires. Keep this order when
        // changing the animation.
        yield return null;

        DayHighlights.SetTrigger("Play");
        yield return null;
    }
}
