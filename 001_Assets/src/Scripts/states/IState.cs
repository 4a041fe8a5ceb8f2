namespace com.pellano.slingo.states {

	/// <summary>
	/// A state of the game's state machine (ElreviaStateMachine).
	/// </summary>
	public interface IState {
		void Enter();

		void Exit();
	} // interface
} // namespace
