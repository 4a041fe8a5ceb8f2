/*
 * Tagged POPUP_POP, it carries a BasePopup reference in a public field and is declared outside any
 * namespace.
 */
using com.pellano.slingo.events;

public class PopupPopEvent : BaseEvent
{

    public BasePopup Popup;
  
    public PopupPopEvent(BasePopup popup)
    {

        type = SlingoEventType.POPUP_POP;
        this.Popup = popup;
    }
}
