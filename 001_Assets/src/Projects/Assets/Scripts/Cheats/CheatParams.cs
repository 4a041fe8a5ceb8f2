/*
 * Cheat request payloads: each subclass sets cheatType in its constructor, and a listener reads
 * cheatType first, then casts to the matching subclass to reach its fields, as PromotionModule
 * does.
 */
namespace com.pellano.slingo.events
{
    /// What a CheatEvent asks for; one subclass per CheatType.
    public abstract class CheatParams
    {
        /// <summary>
        /// Only subclasses can set this; a subclass that never set it would report TOGGLE_MENU, the
        /// enum's default value.
        /// </summary>
        public CheatType cheatType { get; protected set; }
    }

    public class ToggleMenuCheatParams : CheatParams
    {
        public ToggleMenuCheatParams()
        {
            cheatType = CheatType.TOGGLE_MENU;
        }
    }

    public class AddInventoryCheatParams : CheatParams
    {
        public AddInventoryCheatParams(PowerupType powerupType, int quantity)
        {
            cheatType = CheatType.ADD_INVENTORY;
            PowerupType = powerupType;
            Quantity = quantity;
        }

        public PowerupType PowerupType { get; private set; }
        /// <summary>
        /// The amount of the powerup to add, passed through as given.
        /// </summary>
        public int Quantity { get; private set; }
    }

    public class UseSpinnerCheatParams : CheatParams
    {
        public UseSpinnerCheatParams()
        {
            cheatType = CheatType.USE_SPINNER;
        }
    }

    public class PromotionStartCheatParams : CheatParams
    {
        public PromotionStartCheatParams(PromotionType promotion, int durationMinutes)
        {
            cheatType = CheatType.PROMOTION_START;
            Promotion = promotion;
            // Minutes; PromotionModule turns them into milliseconds, so 30 becomes 30 * 60000 =
            // 1,800,000.
            DurationMinutes = durationMinutes;
        }

        public PromotionType Promotion { get; private set; }
        public int DurationMinutes { get; private set; }
    }

    public class PromotionEndCheatParams : CheatParams
    {
        public PromotionEndCheatParams(PromotionType promotion)
        {
            cheatType = CheatType.PROMOTION_END;
            Promotion = promotion;
        }

        public PromotionType Promotion { get; private set; }
    }
}
