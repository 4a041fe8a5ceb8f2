/*
 * Buttons for fireworks cheats: increment and reset run console commands. Every handler then
 * toggles the debug panel of the DebugController found three parents up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FireworksCheatPanel : MonoBehaviour
{
	private DebugController debugController;
	
	void Awake()
	{
		// This depends on hierarchy depth; if the lookup fails, the handlers skip the toggle.
		debugController = transform.parent.parent.parent.GetComponent<DebugController>();
	}

	void Start()
	{
	}

	public void OnShowCheat()
	{
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
	
	public void OnStartCheat()
	{
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
	
	public void OnIncrementCheat()
	{
		CheatConsole.Run(new List<string> { "incrementFireworks" });
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
	
	public void OnResetCheat()
	{
		CheatConsole.Run(new List<string> { "resetFireworks" });
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
}
