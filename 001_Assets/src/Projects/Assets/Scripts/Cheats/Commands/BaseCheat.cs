using System.Collections.Generic;
/// <summary>
/// A Cheat that can be executed.
/// </summary>
public abstract class BaseCheat : ICheat
{
    /// <summary>
    /// Implementation for the cheat.
    /// </summary>
    public abstract void OnCommand(List<string> args = null);

    /// <summary>
    /// Constructor
    /// </summary>
    public BaseCheat()
    {
        // Subclass constructors run after this one and overwrite these defaults. A cheat that sets
        // nothing keeps SceneMode.NONE.
        commandName = string.Empty;
        description = string.Empty;
        targetScene = SceneMode.NONE;
    }

    /// <summary>
    /// The command associated with this cheat (Automatically set by the command's constructor).
    /// </summary>
    public string commandName 
    {
        get; protected set;
    }

    /// <summary>
    /// Scene to limit the cheat to (ex: only in classic mode).
    /// </summary>
    public SceneMode targetScene 
    {
        get; protected set;
    }

    /// <summary>
    /// Description of the cheat (Automatically set by the command's constructor).
    /// </summary>
    public string description 
    {
        get; protected set;
    }

    /// <summary>
    /// Active scene is the targetted scene?
    /// </summary>
    public bool IsTargetScene()
    {
        // A cheat left at NONE matches only when CurrentScene is NONE too. Each OnCommand decides
        // whether to call this.
        if (DataManager.Instance.CurrentScene == targetScene)
        {
            return true;
        }
        return false;
    }
}
