/// <summary>
/// The steps of the joker cup game; each indexes its state object in JokerCupGameController.jcgStates.
/// </summary>
public enum JCGState
{
	INTRO,
	JOKER_LOOP,
	MAGIC,
	PICK_A_CUP,
	REVEAL_LEFT,
	REVEAL_CENTER,
	REVEAL_RIGHT,
	OUTRO
}
