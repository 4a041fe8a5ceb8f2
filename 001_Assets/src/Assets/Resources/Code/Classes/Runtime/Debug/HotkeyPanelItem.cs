/*
 * Shows one hotkey's description and key name on a button; a click raises HotkeyActivatedEvent and
 * then runs the hotkey's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotkeyPanelItem : MonoBehaviour
{
	public Text HotkeyDescription;
	public Button ActivateButton;
	public Text ActivateButtonText;

	public delegate void HotkeyActivatedDelegate ();
	
	public event HotkeyActivatedDelegate HotkeyActivatedEvent;

	public void Initialize( Hotkey hotkey )
	{
		this.gameObject.name = "Hotkey Item (" + hotkey.Description + ")";
		HotkeyDescription.text = hotkey.Description;
		ActivateButtonText.text = hotkey.key.ToString();
		ActivateButton.onClick.AddListener(
			delegate {
						HotkeyActivatedEvent();

						hotkey.Callback();
					} );
	}

	void OnDestroy()
	{
		// Listeners added in Initialize live on the button, so they are cleared here when the row
		// is destroyed.
		if ( ActivateButton != null ) {
			ActivateButton.onClick.RemoveAllListeners();
		}
	}
}
