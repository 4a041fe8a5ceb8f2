/*
 * Console commands that drive TutorialManager: start the next tutorial, hide it, reset it, or show
 * a chosen step. None of them is tied to a scene.
 */
using System.Collections.Generic;

public class TutorialStartCheat : BaseCheat
{
    public TutorialStartCheat() 
    {
        commandName = "startTutorial";
        description = "Start the current tutorial";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // On level "L4", the tutorial stat is set to "1" before the next tutorial is played.
        if (DataManager.Instance.GetCurrentPlayer().CurrentLevelId == "L4")
        {
            TutorialManager.Instance.SetStat("1");            
        }

        TutorialManager.Instance.PlayNextTutorial();
    }
}

public class TutorialEndCheat : BaseCheat
{
    public TutorialEndCheat() 
    {
        commandName = "endTutorial";
        description = "End the current tutorial";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        TutorialManager.Instance.HideTutorial();
    }
}

public class TutorialResetCheat : BaseCheat
{
    public TutorialResetCheat() 
    {
        commandName = "resetTutorial";
        description = "Reset the current tutorial";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        TutorialManager.Instance.ResetTutorial();
    }
}

public class TutorialShowCheat : BaseCheat
{
    public TutorialShowCheat() 
    {
        commandName = "showTutorial";
        description = "Show the specified tutorial";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        if (args == null)
        {
            return;
        }

        int step = 0;        
        
        // The step must parse as an int. For example, "/showTutorial 3" shows step 3, while a
        // non-numeric argument does nothing.
        if (int.TryParse(args[0], out step))
        {
            TutorialManager.Instance.ShowTutorialCheat(step);    
        }
    }
}
