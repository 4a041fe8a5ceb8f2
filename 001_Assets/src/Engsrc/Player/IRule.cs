using com.pellano.slingo.player;

/// <summary>
/// A rule a store must pass for a player to see it.
/// </summary>
public interface IRule
{
	bool Pass(Player player);
}
