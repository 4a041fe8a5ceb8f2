/// <summary>
/// Two power-up unlock kinds; with no explicit values, NoUnlock is 0 and LevelUnlock 1.
/// </summary>
public enum PowerupUnlockType
{
    NoUnlock,
    LevelUnlock
}
