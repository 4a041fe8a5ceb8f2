/*
 * Carries a popup instance, its source prefab and the input-blocker choice until PopupManager's
 * Update pushes it.
 */
using UnityEngine;

public class PushRequest : PopupManagerRequest {
	public PushRequest(Object prefab, GameObject popup, bool addInputBlocker){
		Prefab = prefab;
		Popup = popup;
		AddInputBlocker = addInputBlocker;
	}
	
	public GameObject Popup {get; private set;}
	public bool AddInputBlocker {get; private set;}
	
	public Object Prefab {get; private set;}

    public override PopupManagerRequestType GetPopupManagerRequestType() {
        return PopupManagerRequestType.PUSH;
    }
}
