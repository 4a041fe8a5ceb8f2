
/*
 * Tagged POPUP_CLOSED, it carries a DialogType in DialogueType, a property that any caller can
 * still set.
 */
namespace com.pellano.slingo.events
{
    public class PopupClosedEvent : BaseEvent
    {    
		public PopupClosedEvent(DialogType dialogueType) {
			this.type = SlingoEventType.POPUP_CLOSED;
            DialogueType = dialogueType;
		}

        public DialogType DialogueType
        {
            get; set;
        }
    }
}
