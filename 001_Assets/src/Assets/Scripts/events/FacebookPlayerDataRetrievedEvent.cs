/*
 * Tagged FACEBOOK_PLAYER_DATA_RETRIEVED, it carries the player's FbUserInfo in a public, mutable
 * field.
 */
namespace com.pellano.slingo.events
{
    public class FacebookPlayerDataRetrievedEvent : BaseEvent
    {
        public FbUserInfo PlayerData;

        public FacebookPlayerDataRetrievedEvent(FbUserInfo data)
        {
            type = SlingoEventType.FACEBOOK_PLAYER_DATA_RETRIEVED;
            PlayerData = data;
        }
    }
}
