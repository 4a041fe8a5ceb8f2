/*
 * Powerup reporting PUP_NONE whose Begin is empty, so beginning it skips the base Begin entirely.
 */
namespace com.pellano.slingo.data.powerups {
    [System.Serializable]
    public class UnknownPowerup : Powerup {
        public override PowerupType Type { get { return PowerupType.PUP_NONE; } }

        public override void Begin() {
        }
    }
}
