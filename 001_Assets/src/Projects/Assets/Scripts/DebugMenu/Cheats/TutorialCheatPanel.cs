using UnityEngine;
using System.Collections.Generic;

public class TutorialCheatPanel : MonoBehaviour {
    public UIInput stepInput;

    private DebugController debugController;

    private void Awake() {
        debugController = transform.parent.parent.parent.GetComponent<DebugController>();
    }

    public void OnShowCheat() {
        List<string> args = new List<string>();
        args.Add("showTutorial");
        args.Add(stepInput.value);

        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnStartCheat() {
        List<string> args = new List<string>();
        args.Add("startTutorial");

        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnEndCheat() {
        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }

    public void OnResetCheat() {
        if (debugController != null) {
            debugController.ToggleDebugPanel();
        }
    }
}
