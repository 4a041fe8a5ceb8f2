/*
 * Event with no payload; its constructor tags it DEVILKIN_DOUSER_SPLASH for GetEventType.
 */
namespace com.pellano.slingo.events
{
    public class DevilkinDouserSplashEvent : BaseEvent
    {
        public DevilkinDouserSplashEvent()
        {
            type = SlingoEventType.DEVILKIN_DOUSER_SPLASH;
        }
    }
}
