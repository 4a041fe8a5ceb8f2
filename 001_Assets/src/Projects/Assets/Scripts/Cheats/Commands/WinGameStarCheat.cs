/*
 * Ends the current classic game with a chosen star count. The score is first set to that star's
 * threshold, then the game moves to "ResultState". Each subclass fixes the star count, which also
 * builds its command name (for example "wingame2stars").
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.network;
using com.pellano.slingo.events;

/// <summary>
/// Command to win a game with N stars.
/// </summary>
public abstract class WinGameStarCheat : BaseCheat {
    protected int numStars;

    public WinGameStarCheat(int numStars) 
    {
        this.numStars = numStars;
        commandName = "wingame" + numStars + "stars";
        description = "Win current game with " + numStars + " stars."; 
        targetScene = SceneMode.ClassicMode;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        if (IsTargetScene())
        {
            SlingoKingdom sk = SlingoKingdom.instance;
            int[] thresholds = sk.currentGame.gameData.GetStarPointThresholds();
            // Stars map to thresholds[numStars - 1]. A star count past the end of the array uses a
            // threshold of 0.
            int threshold = (numStars - 1 >= thresholds.Length) ? 0 : thresholds[numStars - 1];
            // The difference can be negative. For example, with thresholds [1000, 2500, 4000], 2
            // stars and a current score of 3000, AddScore gets -500, so the score ends at 2500.
            int points = threshold - sk.currentGame.gameData.GetCurrentScore();
            sk.currentGame.gameData.AddScore(points, false, false);
            EventDispatcher.TriggerEvent(new ChangeGameStateEvent("ResultState"));
        }
    }
}

public class WinGame1StarCheat : WinGameStarCheat
{
    public WinGame1StarCheat() 
        : base(1) 
    {}
}

public class WinGame2StarCheat : WinGameStarCheat
{
    public WinGame2StarCheat() 
        : base(2) 
    {}
}

public class WinGame3StarCheat : WinGameStarCheat
{
    public WinGame3StarCheat() 
        : base(3) 
    {}
}
