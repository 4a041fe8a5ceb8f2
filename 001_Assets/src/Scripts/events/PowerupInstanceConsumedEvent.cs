/*
 * Tagged POWERUP_INSTANCE_CONSUMED, it carries the Powerup reference passed in, through a public
 * field.
 */
namespace com.pellano.slingo.events
{
    public class PowerupInstanceConsumedEvent : BaseEvent
    {
        public Powerup Powerup;

        public PowerupInstanceConsumedEvent(Powerup powerup)
        {
            type = SlingoEventType.POWERUP_INSTANCE_CONSUMED;
            this.Powerup = powerup;
        }
    }
}
