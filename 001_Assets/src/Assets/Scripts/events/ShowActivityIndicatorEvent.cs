/*
 * Tagged SHOW_ACTIVITY_INDICATOR, it carries optional label text, null by default, and
 * ShowLabelTextAfterSeconds, which defaults to zero.
 */
namespace com.pellano.slingo.events
{
	public class ShowActivityIndicatorEvent : BaseEvent
	{
		public ShowActivityIndicatorEvent(string labelText = null, int showTextAfterSecs = 0)
		{
			type = SlingoEventType.SHOW_ACTIVITY_INDICATOR;
            LabelText = labelText;
		    ShowLabelTextAfterSeconds = showTextAfterSecs;

		}
		public string LabelText { get; protected set; }

	    public int ShowLabelTextAfterSeconds;
	}
}
