/*
 * Builds one clickable row per registered debug hotkey each time the panel is enabled, and tears
 * the rows down when it is disabled. Clicking a row runs the hotkey's callback. If the close
 * toggle is on, the click also fires a panel-close event.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.slingo.events;

public class HotkeyPanel : DebugPanel
{
	public HotkeyPanelItem HotkeyPanelItemTemplate;
	public UnityEngine.UI.Toggle CloseOnExecuteToggle;

	List<HotkeyPanelItem> HotkeyPanelItems;

	void OnEnable()
	{
		// The template is switched on only while cloning, so each copy starts active; it is
		// switched off again once every row exists.
		HotkeyPanelItemTemplate.gameObject.SetActive( true );

		HotkeyPanelItems = new List<HotkeyPanelItem>();

		Dictionary<KeyCode, Hotkey> hotkeys = DebugController.GetHotkeys();

		foreach ( KeyValuePair<KeyCode, Hotkey> item in hotkeys ) {
			GameObject hotkeyItemGO = Instantiate( HotkeyPanelItemTemplate.gameObject ) as GameObject;
			hotkeyItemGO.transform.SetParent( HotkeyPanelItemTemplate.transform.parent, false );
			HotkeyPanelItem hotkeyItem = hotkeyItemGO.GetComponent<HotkeyPanelItem>();
			hotkeyItem.Initialize( item.Value );
			hotkeyItem.HotkeyActivatedEvent += OnHotkeyActivated;
			HotkeyPanelItems.Add( hotkeyItem );
		}

		HotkeyPanelItemTemplate.gameObject.SetActive( false );
	}

	void OnHotkeyActivated()
	{
		if ( CloseOnExecuteToggle.isOn ) {
			EventDispatcher.TriggerEvent( new DebugPanelCloseEvent() );
		}
	}

	void OnDisable()
	{
		foreach ( HotkeyPanelItem item in HotkeyPanelItems ) {
			item.HotkeyActivatedEvent -= OnHotkeyActivated;
			Destroy( item.gameObject );
		}
	}
}
