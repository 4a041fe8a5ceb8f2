/*
 * Tagged POPUP_COUNT_CHANGE, it carries a popup count in a public, mutable field.
 */
namespace com.pellano.slingo.events
{
	public class PopupCountChangeEvent : BaseEvent
	{
		public int popupCount;

     	public PopupCountChangeEvent(int count) {
			this.type = SlingoEventType.POPUP_COUNT_CHANGE;
	    	this.popupCount = count;
		}
	}
}
