using System.Collections.Generic;

/// <summary>
/// Command to incerement the consecutive day count for the fireworks!
/// </summary>
public class FireworksIncrement : BaseCheat 
{
    public FireworksIncrement() 
    {
        commandName = "incrementFireworks";
        description = "increment the consecutive day count for the fireworks";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // A null list is rejected even though no argument is read, so callers must pass a list,
        // even an empty one.
        if (args == null) 
        {
            return;
        }

        NetworkWrapper.Instance.SetConsecutiveDays(ConsecutiveDaysRequestType.INCREMENT);
    }
}

/// <summary>
/// Command to reset the consecutive day count for the fireworks!
/// </summary>
public class FireworksReset : BaseCheat 
{
    public FireworksReset() 
    {
        commandName = "resetFireworks";
        description = "reset the consecutive day count for the fireworks";
        targetScene = SceneMode.NONE;
    }
    
    public override void OnCommand(List<string> args = null) 
    {
        // As with the increment cheat, a null list does nothing, and any other list sends RESET.
        if (args == null) 
        {
            return;
        }

        NetworkWrapper.Instance.SetConsecutiveDays(ConsecutiveDaysRequestType.RESET);
    }
}
