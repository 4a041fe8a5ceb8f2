/// <summary>
/// Names the game's states as string ids that ElreviaStateMachine uses as keys in its type and
/// transition tables; the ids are only compared as strings, so a value need not match its class
/// name, as with ExtraSpinState and ExtraSpinsState.
/// </summary>
public class GameState
{
	public const string INIT_STATE = "InitState";
	public const string NEW_PUP_TUTORIAL_STATE = "NewPupTutorialState";
	public const string PRE_SPIN_STATE = "PreSpinState";
	public const string SPIN_STATE = "SpinState";
	public const string PRE_DAUB_STATE = "PreDaubState";
	public const string DAUB_STATE = "DaubState";
	public const string BONUS_DAUB_STATE = "BonusDaubState";
	public const string POST_DAUB_STATE = "PostDaubState";
	public const string MINIGAME_STATE = "MinigameState";
	public const string EXTRA_SPIN_STATE = "ExtraSpinState";
	public const string BONUS_SPIN_STATE = "BonusSpinState";
	public const string RESULT_STATE = "ResultState";
	public const string CASCADE_STATE = "CascadeState";
}
