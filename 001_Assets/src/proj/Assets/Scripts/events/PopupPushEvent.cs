/*
 * Tagged POPUP_PUSH, it carries a BasePopup reference in a public field and is declared outside
 * any namespace.
 */
using com.pellano.slingo.events;

public class PopupPushEvent : BaseEvent
{

    public BasePopup Popup;
  
    public PopupPushEvent(BasePopup popup)
    {

        type = SlingoEventType.POPUP_PUSH;
        this.Popup = popup;
    }
}
