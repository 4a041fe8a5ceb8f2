/*
 * The caller supplies the type tag, so one class serves several extra-spin types;
 * PremiumSpinnersPurchased defaults to 0.
 */
namespace com.pellano.slingo.events
{
    public class ExtraSpinsGenericEvent : BaseEvent
    {
        public int PremiumSpinnersPurchased;

        public ExtraSpinsGenericEvent(SlingoEventType _type, int premiumSpinnersPurchased = 0)
        {
            type = _type;
            PremiumSpinnersPurchased = premiumSpinnersPurchased;
        }
    }
}
