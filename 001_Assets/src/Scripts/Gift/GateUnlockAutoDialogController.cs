using UnityEngine;

using System.Collections;

/// <summary>
/// GateUnlockAutoDialog is a popup for users who are offline and attempt to open a locked level.  The server
/// will eventually unlock this gate, but it cannot be unlocked immediately on the device, as the
/// unlock requirements have yet to be completed.  This dialog simply lets the user know that Elrevia
/// will automatically unlocked the level for when they are online.
/// </summary>
public class GateUnlockAutoDialogController : BasePopup
{
	public UIButton actionButton;
	public UILabel actionButtonLabel;
	GateDialogData data;
	
	// Reference prefab
	public static string prefabPath = "Prefabs/Popups/GateUnlockAutoDialog";
	
	void Awake()
	{
		PopupType = DialogType.GATE;
	}
	
	protected override IEnumerator FadeIn()
	{
		// The sound plays only after the fade-in has finished.
		yield return StartCoroutine ( Fade (0f, 1f) );
		AudioManager.instance.Play ( "GSKDialogGateUnlockClick" );
	}
	
	public void Configure( GateDialogData gateDialogData ) 
	{
		data = gateDialogData;
	}
	
	public override void OnActionClick()
	{
		base.OnActionClick();
		
		// Routed through OnClose, so the action button and the close button both send the unlock
		// request and dismiss.
		OnClose();
	}
	
	public override void OnClose()
	{		
		AudioManager.instance.Play ("GSKGenericClick");
        // data comes from Configure, which must be called before the dialog can be closed.
        NetworkWrapper.Instance.UnlockGateRequest(data);
        StartCoroutine(Dismiss());
	}
}
