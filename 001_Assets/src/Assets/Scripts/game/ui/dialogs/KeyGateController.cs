/*
 * Key gate popup: Create loads the prefab from Resources and instantiates it. Unlock (with a
 * sound) and close both fire the animator's "Dismiss" trigger, and OnDismiss pops the popup. The
 * animator is cached in Start, so the buttons need Start to have run.
 */
using System;
using UnityEngine;



public class KeyGateController : MonoBehaviour
{
    public const string prefabPath = "Prefabs/Popups/KeyGatePopup";

    public UILabel totalKeysLabel;
    public UILabel currentKeysLabel;
    public UISprite nextChapterSprite;
    public UILabel nextChapterName;

    Animator animator;

    public static GameObject Create(string levelId)
    {
        // The as cast gives null if the loaded asset is not a GameObject.
        GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(prefabPath)) as GameObject;

        return gameObject;
    }

    public void OnUnlock()
    {
        AudioManager.instance.Play("GSKDialogGateUnlockClick");
        animator.SetTrigger("Dismiss");
    }

    public void OnClose()
    {
        animator.SetTrigger("Dismiss");
    }

    public void OnDismiss()
    {
        PopupManager.Instance.RequestPop(gameObject, true);
    }

	void Start () 
    {
        animator = this.gameObject.GetComponent<Animator>();
	}
}
