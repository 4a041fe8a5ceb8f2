/*
 * Debug panel buttons that run the tutorial console commands. After each command the debug panel
 * is toggled through a DebugController found in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialCheatPanel : MonoBehaviour {
    public UIInput stepInput;

    private DebugController debugController;

    private void Awake() {
        // The DebugController is expected three parents up. If it is not there, the commands still
        // run but the panel is not toggled.
        debugController = transform.parent.parent.parent.GetComponent<DebugController>();
    }

    public void OnShowCheat() {
        List<string> args = new List<string>();
        args.Add("showTutorial");
        // The raw input text is sent. TutorialShowCheat ignores it unless it parses as an int.
        args.Add(stepInput.value);
        CheatConsole.Run(args);

        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnStartCheat() {
        List<string> args = new List<string>();
        args.Add("startTutorial");
        CheatConsole.Run(args);

        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnEndCheat() {
        CheatConsole.Run(new List<string> { "endTutorial" });
        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnResetCheat() {
        CheatConsole.Run(new List<string> { "resetTutorial" });
        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }
}
