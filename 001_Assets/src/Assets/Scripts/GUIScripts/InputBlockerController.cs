/*
 * Owns one instance of the input blocker prefab, created inactive. Enabling shows it and pushes it
 * through PopupManager; disabling hides it, pops it without destroying it, and drops the click
 * action. EnableClick attaches at most one click action to the blocker's button until a disable
 * call clears it.
 */
using UnityEngine;

public class InputBlockerController {
	
	public GameObject inputBlocker;
	
	private UIButton uiButton;
	private EventDelegate clickAction;
	Object prefab;

	public InputBlockerController() {
		CreateInputBlocker(true);
	}
	
	public InputBlockerController(bool playAnims) {
		CreateInputBlocker(playAnims);
	}
	
	void CreateInputBlocker(bool playAnims) {
		
		prefab = Resources.Load("Prefabs/InputBlocker");
		inputBlocker = Object.Instantiate(prefab) as GameObject;
		inputBlocker.SetActive(false);
		
		// Inactive children have to be searched because the blocker was just deactivated.
		InputBlockerAnimator blockerAnimator = inputBlocker.GetComponentsInChildren(typeof(InputBlockerAnimator), true)[0] as InputBlockerAnimator;
		if(blockerAnimator != null) {
			blockerAnimator.PlayAnims = playAnims;	
		}
	}
	
	public void EnableInputBlocker() {		
		inputBlocker.SetActive(true);
		
		// Pushes only while the blocker has no parent.
		if(inputBlocker.transform.parent == null)
		{
			PopupManager.Instance.RequestPush(prefab, inputBlocker, false);
		}
	}
	
	public void DisableInputBlocker() {
		inputBlocker.SetActive(false);
		
		PopupManager.Instance.RequestPop(inputBlocker, false);
		
		if(clickAction != null && uiButton != null) {
			uiButton.onClick.Remove(clickAction);
		}
		clickAction = null;
	}
	
	public void EnableClick(EventDelegate clickAction) {
		// A second action is ignored until DisableInputBlocker or DisableClickAction sets the
		// stored one back to null.
		if(this.clickAction == null && clickAction != null && inputBlocker != null)  {
			this.clickAction = clickAction;
			
			if(uiButton == null) {
				// Cached on first use: the first UIButton found under the blocker, inactive ones
				// included.
				uiButton = inputBlocker.GetComponentsInChildren(typeof(UIButton), true)[0] as UIButton;
			}
			
			uiButton.onClick.Add(clickAction);
		}
	}
	
	public void DisableClickAction() {
		if(inputBlocker != null) {
			if(uiButton == null) {
				uiButton = inputBlocker.GetComponentsInChildren(typeof(UIButton), true)[0] as UIButton;
			}
				
			uiButton.onClick.Remove(clickAction);
		}
		
		clickAction = null;
	}
}
