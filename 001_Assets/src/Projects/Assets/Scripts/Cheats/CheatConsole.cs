using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The typed cheat commands: every BaseCheat by its commandName. A line such as "/addcoins 100", typed in the debug
/// panel's input (or on the host's standard input), runs its cheat with the words after the command as arguments, in
/// the cheat's target scene only (NONE: any scene). The debug panels run the argument lists they build the same way.
/// An unknown command, another scene or an argument the cheat cannot read is refused with a message.
/// </summary>
public class CheatConsole : MonoBehaviour {
    public UIInput input;

    static Dictionary<string, BaseCheat> cheats;

    void Awake() {
        EventDelegate.Add(input.onSubmit, OnSubmit);
    }

    void OnDestroy() {
        EventDelegate.Remove(input.onSubmit, OnSubmit);
    }

    /// <summary>The debug panel's input was submitted: its line runs and the input clears.</summary>
    public void OnSubmit() {
        Submit(input.value);
        input.value = string.Empty;
    }

    /// <summary>Runs a typed line: "/command arg1 arg2".</summary>
    public static bool Submit(string line) {
        return Run(new List<string>(line.Trim().TrimStart('/').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
    }

    /// <summary>Runs a command given as its name followed by its arguments.</summary>
    public static bool Run(List<string> command) {
        if (cheats == null) {
            cheats = new Dictionary<string, BaseCheat>(StringComparer.OrdinalIgnoreCase);
            foreach (Type type in typeof(BaseCheat).Assembly.GetTypes()) {
                if (type.IsSubclassOf(typeof(BaseCheat)) && !type.IsAbstract) {
                    BaseCheat cheat = (BaseCheat)Activator.CreateInstance(type);
                    cheats[cheat.commandName] = cheat;
                }
            }
        }

        BaseCheat found;
        if (command.Count == 0 || !cheats.TryGetValue(command[0], out found)) {
            Debug.Log("Cheat refused: unknown command /" + (command.Count > 0 ? command[0] : string.Empty) + "; commands: /" + string.Join(" /", cheats.Keys));
            return false;
        }
        if (found.targetScene != SceneMode.NONE && !found.IsTargetScene()) {
            Debug.Log("Cheat refused: /" + found.commandName + " works in " + found.targetScene + " only");
            return false;
        }

        try {
            found.OnCommand(command.GetRange(1, command.Count - 1));
        } catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) {
            Debug.Log("Cheat refused: bad argument for /" + found.commandName + " (" + found.description + ")");
            return false;
        }
        Debug.Log("Cheat /" + string.Join(" ", command));
        return true;
    }
}
