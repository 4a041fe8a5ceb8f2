/*
 * Tagged SPAWN_SPINNERS, it carries the number of spinners, which a private setter fixes at
 * construction.
 */
namespace com.pellano.slingo.events
{
    public class SpawnSpinnersEvent : BaseEvent
    {
        public SpawnSpinnersEvent(int numSpinners)
        {
            type = SlingoEventType.SPAWN_SPINNERS;
            NumSpinners = numSpinners;
        }

        public int NumSpinners { get; private set; }
    }
}
