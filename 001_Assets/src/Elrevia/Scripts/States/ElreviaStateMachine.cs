/*
 * Runs the game's state flow. A ChangeGameState event names a state id, and the machine checks
 * that id against the allowed transitions and builds the matching BaseState by reflection. It then
 * exits the old state, enters the new one and broadcasts GameStateChangedEvent. Pause and unpause
 * events only toggle IsGamePaused. The constructor subscribes to all three events, and Dispose is
 * what removes those subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using com.pellano.slingo.analytics;

using com.pellano.slingo.events;
using com.pellano.slingo.states;

public class ElreviaStateMachine : IDisposable {
	
	public string CurrentStateId { get; private set; }
	
	public BaseState CurrentState { get; private set; }

	public bool IsGamePaused { get; set; }

	private Dictionary<string, Type> StateTypes;
	private Dictionary<string, List<string>> Transitions;

	public ElreviaStateMachine()
	{
		IsGamePaused = false;
		
		// Both tables are built before the listeners are added, so no event can reach ChangeState
		// while they are unset.
		InitializeStates();
		InitializeTransitions();
		
		EventDispatcher.AddListener(SlingoEventType.CHANGE_GAME_STATE, OnChangeGameState);
		EventDispatcher.AddListener(SlingoEventType.GAME_PAUSE, OnGamePause);
		EventDispatcher.AddListener(SlingoEventType.GAME_UNPAUSE, OnGameUnpause);
	}
	
	private void InitializeStates()
	{
		StateTypes = new Dictionary<string, Type>();
		StateTypes[GameState.INIT_STATE] = typeof(InitState);
		StateTypes[GameState.NEW_PUP_TUTORIAL_STATE] = typeof(NewPupTutorialState);
		StateTypes[GameState.PRE_SPIN_STATE] = typeof(PreSpinState);
		StateTypes[GameState.SPIN_STATE] = typeof(SpinState);
		StateTypes[GameState.PRE_DAUB_STATE] = typeof(PreDaubState);
		StateTypes[GameState.DAUB_STATE] = typeof(DaubState);
		StateTypes[GameState.POST_DAUB_STATE] = typeof(PostDaubState);
		StateTypes[GameState.MINIGAME_STATE] = typeof(MinigameState);
		StateTypes[GameState.BONUS_DAUB_STATE] = typeof(BonusDaubState);
		StateTypes[GameState.EXTRA_SPIN_STATE] = typeof(ExtraSpinsState);
		StateTypes[GameState.BONUS_SPIN_STATE] = typeof(BonusSpinState);
		StateTypes[GameState.RESULT_STATE] = typeof(ResultState);
		StateTypes[GameState.CASCADE_STATE] = typeof(CascadeState);
	}

	/// <summary>
	/// Only states listed here are restricted, and any other current state may move to any id.
	/// ResultState has an empty list, so once it is entered every further change is rejected.
	/// </summary>
	private void InitializeTransitions()
	{
		Transitions = new Dictionary<string, List<string>>();
		Transitions[GameState.EXTRA_SPIN_STATE] = new List<string>(new string[]{ GameState.RESULT_STATE, GameState.PRE_SPIN_STATE });
		Transitions[GameState.RESULT_STATE] = new List<string>(new string[]{});
	}

	private void OnChangeGameState(IEvent evt)
	{
		var e = evt as ChangeGameStateEvent;
		ChangeState(e.StateId);
	}

	private void ChangeState(string stateId)
	{
		// A request for the current state is ignored, so a state is never exited and re-entered by
		// itself.
		if (stateId == CurrentStateId)
		{
			return;
		}

		if (CurrentStateId != null && Transitions.ContainsKey(CurrentStateId))
		{
			List<string> validNextStates = Transitions[CurrentStateId];
			// Example: from ExtraSpinState, a request for PreSpinState or ResultState passes,
			// while SpinState finds no match, raises an error event and leaves the current state
			// running.
			if (validNextStates.Find(state => state == stateId) == null)
			{
				DrareVanManager.Instance.ErrorEvent("Invalid State Transition", "No valid state transition from \"" + CurrentStateId + "\" to \"" + stateId + "\".");
				return;
			}
		}

		CurrentStateId = stateId;

		BaseState nextState;
		if (StateTypes.ContainsKey(stateId))
		{
			// Each change builds a fresh instance through the type's parameterless constructor, so
			// state objects keep nothing between visits.
			nextState = (BaseState) Activator.CreateInstance(StateTypes[stateId]);
		}
		else
		{
			throw new Exception(String.Format("{0} Could not create state because no state type is associated with state ID \"{1}\"", "STM", stateId));
		}

		if (CurrentState != null)
		{	
			// The old state exits before the new one enters, so it removes its listeners before
			// the next state's Enter triggers further events.
			CurrentState.Exit();
		}
		CurrentState = nextState;
		CurrentState.Enter();

		EventDispatcher.TriggerEvent(new GameStateChangedEvent(CurrentStateId));
	}

	private void OnGamePause(IEvent e)
	{
		IsGamePaused = true;
	}

	private void OnGameUnpause(IEvent e)
	{
		IsGamePaused = false;
	}

	public void Dispose()
	{
		EventDispatcher.RemoveListener(SlingoEventType.CHANGE_GAME_STATE, OnChangeGameState);
		EventDispatcher.RemoveListener(SlingoEventType.GAME_PAUSE, OnGamePause);
		EventDispatcher.RemoveListener(SlingoEventType.GAME_UNPAUSE, OnGameUnpause);
	}

}
