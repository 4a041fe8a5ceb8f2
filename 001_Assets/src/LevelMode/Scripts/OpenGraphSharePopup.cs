/*
 * Share popup that sends a social "created" event for posts when it is configured and a "cancel"
 * event when it is closed. Both events go through DrareVanManager with no extra data.
 */
using com.pellano.slingo.analytics;

namespace com.pellano.slingo.ui.popups
{
    public class OpenGraphSharePopup : BasePopup
    {
        protected override void Configure()
        {
            base.Configure();
            OpenGraphCreate();
        }

        public override void OnClose()
        {
            base.OnClose();
            OpenGraphCancel();
        }

        public void OpenGraphCreate()
        {
            DrareVanManager.Instance.SocialEvent("created", "posts", null);
        }

        public void OpenGraphCancel()
        {
            DrareVanManager.Instance.SocialEvent("cancel", "posts", null);
        }
    }
}
