/*
 * Tagged FIREWORK_COLLISION, it hands listeners the FireworksProjectile reference that was passed
 * to its constructor, through a public field.
 */
using com.pellano.slingo.data.powerups;

namespace com.pellano.slingo.events
{
    public class FireworkCollisionEvent : BaseEvent
    {
        public FireworksProjectile FireworksProjectile;

        public FireworkCollisionEvent(FireworksProjectile firework)
        {
            type = SlingoEventType.FIREWORK_COLLISION;
            FireworksProjectile = firework;
        }
    }
}
