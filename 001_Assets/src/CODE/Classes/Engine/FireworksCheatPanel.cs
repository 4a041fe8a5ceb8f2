using UnityEngine;
using UnityEngine.UI;

public class FireworksCheatPanel : MonoBehaviour
{
	private DebugController debugController;
	
	void Awake()
	{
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
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
	
	public void OnResetCheat()
	{
		if ( debugController != null ) {
			debugController.ToggleDebugPanel();
		}
	}
}
