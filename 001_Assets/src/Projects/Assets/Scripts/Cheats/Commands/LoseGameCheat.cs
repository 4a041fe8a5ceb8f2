/*
 * Console command "losegame". In classic mode it moves the current game straight to "ResultState"
 * without changing the score.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.network;
using com.pellano.slingo.events;

/// <summary>
/// Command to lose a game.
/// </summary>
public class LoseGameCheat : BaseCheat {
    public LoseGameCheat() 
    {
        commandName = "losegame";
        description = "Lose current game.";
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // Outside classic mode no event is dispatched.
        if (IsTargetScene()) {
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent("ResultState"));
        }
    }
}
