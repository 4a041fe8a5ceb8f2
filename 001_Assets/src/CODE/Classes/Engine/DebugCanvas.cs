using UnityEngine;
using com.pellano.slingo.events;

/// Holds the debug panels of the DebugController and closes them when one asks to (DebugPanelCloseEvent).
public class DebugCanvas : MonoBehaviour
{
	void Awake()
	{
		EventDispatcher.AddListener( SlingoEventType.DEBUG_PANEL_CLOSE, OnDebugPanelClose );
	}

	void OnDestroy()
	{
		EventDispatcher.RemoveListener( SlingoEventType.DEBUG_PANEL_CLOSE, OnDebugPanelClose );
	}

	void OnDebugPanelClose( IEvent evt )
	{
		foreach ( DebugPanel panel in GetComponentsInChildren<DebugPanel>() ) {
			panel.gameObject.SetActive( false );
		}
	}
}
