/*
 * Tagged SLINGO, it carries an integer SlingoCount given at construction, which only subclasses
 * can change afterwards.
 */
namespace com.pellano.slingo.events
{

    public class SlingoEvent : BaseEvent
    {

        public SlingoEvent(int slingoCount)
        {
            type = SlingoEventType.SLINGO;
            SlingoCount = slingoCount;
        }
        
        public int SlingoCount { get; protected set; }

    }
}
