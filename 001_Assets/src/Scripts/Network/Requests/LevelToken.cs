using System;

/// <summary>
/// This class represents a development game token. Its largest feature is the current state which can be any of start, active, or end. This comes in handy for tracking the game state and simplifying game ending and level logic.
/// </summary>
public class LevelToken
{
    /// <summary>
    /// The state of the game.
    /// </summary>
    public enum State
    {
        START_STATE,
        ACTIVE_STATE,
        END_STATE,
    }

    /// <summary>
    /// Current state of the game. Used to track the game, before, after, and during game logic.
    /// </summary>
    public State CurrentState { get; protected set; }

    /// <summary>
    /// The token coming from the server. Used to identify levels.
    /// </summary>
    public string Token;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelToken"/> class.
    /// </summary>
    public LevelToken()
    {
        // Token stays null until it is assigned. LevelStartGameRequest skips null or empty tokens.
        CurrentState = State.START_STATE;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LevelToken"/> class.
    /// </summary>
    /// <param name="token">Token.</param>
    public LevelToken(String token)
    {
        CurrentState = State.START_STATE;
        Token = token;
    }

    /// <summary>
    /// Begin the game.
    /// </summary>
    public void Begin()
    {
        // Begin and End set the state with no check of the current one. End before Begin goes
        // straight to END_STATE, and Begin after End makes the token active again.
        CurrentState = State.ACTIVE_STATE;
    }

    /// <summary>
    /// End the game.
    /// </summary>
    public void End()
    {
        CurrentState = State.END_STATE;
    }
}
