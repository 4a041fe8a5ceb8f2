/// <summary>
/// A powerup of one PowerupType that can begin, end or be cancelled.
/// </summary>
public interface IPowerup
{
	PowerupType Type { get; }

	void Begin();

	void End();

	void Cancel();
}
