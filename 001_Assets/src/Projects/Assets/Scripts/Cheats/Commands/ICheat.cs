using System.Collections.Generic;

/// A typed cheat command ("/addcoins 100"): its name, help text, the scene it is limited to, and what it does.
public interface ICheat
{
    string commandName { get; }
    string description { get; }
    SceneMode targetScene { get; }

    void OnCommand(List<string> args = null);
}
