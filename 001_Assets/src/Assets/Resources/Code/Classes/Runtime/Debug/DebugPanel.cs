using UnityEngine;

/// A page of the debug canvas (hotkeys, inventory); DebugCanvas hides it on DebugPanelCloseEvent.
public class DebugPanel : MonoBehaviour
{
}
