/*
 * Maps powerup types to UI sprite names and picks the orb background sprite for a powerup. Sprite
 * names come from a static table built on the first GetSpriteName call. The background depends on
 * the fireworks case, or on the premium flag of the store item found by the enum's name.
 */
using System.Collections.Generic;

public class PowerupUtils {
    /// <summary>
    /// Null until the first GetSpriteName call. Some names are shared: PUP_NONE and PUP_LOCKED both
    /// give "Locked", and both fireworks types give "FireworksCrate".
    /// </summary>
    private static Dictionary<PowerupType, string> PowerupSpriteNames;

    private static void MapPowerupNames() {
        PowerupSpriteNames = new Dictionary<PowerupType, string>();
        PowerupSpriteNames[PowerupType.PUP_NONE] = "Locked";
        PowerupSpriteNames[PowerupType.PUP_SUPER_JOKER] = "SuperJoker";
        PowerupSpriteNames[PowerupType.PUP_SLINGO_VISION] = "SlingoVision";
        PowerupSpriteNames[PowerupType.PUP_BLOCKER_BREAKER] = "BlockerBreaker";
        PowerupSpriteNames[PowerupType.PUP_POINT_MULTIPLIER] = "PointsMultiplier";
        PowerupSpriteNames[PowerupType.PUP_NEXT_SPIN_JOKER] = "FriendJoker";
        PowerupSpriteNames[PowerupType.PUP_LOCKED] = "Locked";
        PowerupSpriteNames[PowerupType.PUP_PREMIUM_VISION] = "PremiumVision";
        PowerupSpriteNames[PowerupType.PUP_FIREWORKS_BOX] = "FireworksCrate";
        PowerupSpriteNames[PowerupType.PUP_FIREWORKS_BOX_PREMIUM] = "FireworksCrate";
        PowerupSpriteNames[PowerupType.PUP_AUTO_DAUB] = "AutoDauber";
        PowerupSpriteNames[PowerupType.PUP_REEL_SPIN] = "ReelBlitz";
        PowerupSpriteNames[PowerupType.PUP_EXTRA_PLAY] = "Spinners4";
    }

    public static string GetBGName(PowerupType pupType) {
        // Used for items found in neither store and for non-premium items.
        string bgName = "PowOrb1";

        if (pupType == PowerupType.PUP_FIREWORKS_BOX) {
            bgName = "PowOrb2";
        } else {
            // The game store is searched first and the map store only when it has no item, keyed
            // by the enum name such as "PUP_SUPER_JOKER".
            var purchaseItem = PurchaseManager.instance.GetItemByDescription(pupType.ToString(), "power_up_store_mobile_game");
            if (purchaseItem == null) {
                purchaseItem = PurchaseManager.instance.GetItemByDescription(pupType.ToString(), "power_up_store_mobile_map");
            }

            if (purchaseItem != null) {
                if (purchaseItem.premium) {
                    bgName = "PowOrb5";
                }
            }
        }

        return bgName;
    }

    public static string GetSpriteName(PowerupType powerupType, int modifier = 0) {
        if (PowerupSpriteNames == null) {
            MapPowerupNames();
        }
        var spriteName = string.Empty;

        if (PowerupSpriteNames.ContainsKey(powerupType)) {
            spriteName = PowerupSpriteNames[powerupType];

            // Only a positive modifier is appended: PUP_SUPER_JOKER with modifier 2 gives
            // "SuperJoker2", while 0 or a negative value gives "SuperJoker".
            if (modifier > 0) {
                spriteName = spriteName + modifier.ToString();
            }

        } else {
            // Types not in the table fall back to the PUP_NONE name, "Locked", without any
            // modifier suffix.
            spriteName = PowerupSpriteNames[PowerupType.PUP_NONE];
        }

        return spriteName;
    }
}
