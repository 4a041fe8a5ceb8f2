/// <summary>How a dev-cheats request changes the player's consecutive days count.</summary>
public enum ConsecutiveDaysRequestType
{
    INCREMENT,
    RESET,
}
