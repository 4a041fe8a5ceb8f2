/*
 * Tagged CREATE_POPUP, it pairs a DialogType with an IPopupData payload. Both are set once through
 * private setters, and neither argument is checked for null.
 */
namespace com.pellano.slingo.events
{
    public class CreatePopupEvent : BaseEvent
    {

        public CreatePopupEvent(DialogType dialogType, IPopupData popupData)
        {
            type = SlingoEventType.CREATE_POPUP;
            this.DialogType = dialogType;
            PopupData = popupData;
        }
        public DialogType DialogType { get; private set; }
        public IPopupData PopupData { get; private set; }

    }
}
