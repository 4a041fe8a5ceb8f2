/*
 * Shows the dialog for a gate that friends have helped unlock, filling one avatar slot per friend
 * image received. Configure must run before the action button is pressed, because it stores the
 * GateDialogData that the unlock request sends. Closing and the action button both end in that
 * same request and the base close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendGateHelpDialogController : BasePopup
{
	public static string prefabPath = "Prefabs/Popups/FriendGateHelpDialog";
	public UILabel title;
	public UILabel caption;
	
	public List<UITexture> friendImages;
	
	public UIButton actionButton;
	public UILabel actionButtonLabel;
	
	private int friendCount;
	private GateDialogData data;
	
	private void Awake()
	{
		PopupType = DialogType.GATE;
	}

	// Use this for initialization
	void Start()
	{
		title.text = Localization.Localize("gate_friend_unlock_dialog_title");
        caption.text = Localization.Localize("gate_friend_unlock_dialog_caption");
        actionButtonLabel.text = Localization.Localize("gate_friend_unlock_dialog_action_button_label");

		EventDelegate.Add(actionButton.onClick, OnActionButtonClick);
	}
	
	private void OnDestroy()
	{
		EventDelegate.Remove(actionButton.onClick, OnActionButtonClick);
	}
	
	/// <summary>
	/// The gate-unlock sound plays only after the fade-in completes.
	/// </summary>
	protected override IEnumerator FadeIn()
    {
        yield return StartCoroutine(Fade(0.0f, 1.0f));

		AudioManager.instance.Play("GSKDialogGateUnlockClick");
    }

	public void Configure(GateDialogData gateDialogData)
	{
		InitializeAvatars(gateDialogData.assistingFriends);
		data = gateDialogData;
	}

    private void InitializeAvatars(List<string> friendIds)
    {
        if (friendIds != null && friendIds.Count > 0)
        {
            NetworkWrapper networkWrapper = NetworkWrapper.Instance;

            for (int i = 0; i < friendIds.Count; ++i)
            {
                FbUserInfo friend = networkWrapper.GetFriendById(friendIds[i]);
                if (friend != null)
                {
                    if (friend.image != null)
                    {
                        SetFriendImage(friend.id, friend.image);
                    }
                    else
                    {
                        NetworkWrapper.Instance.GetProfileImage(friend.id, SetFriendImage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills slots in the order textures arrive, not in friend-id order. Cached images land during
    /// the loop and fetched ones when their callback fires. Textures beyond the slot count are
    /// dropped.
    /// </summary>
    private void SetFriendImage(string userId, Texture tex)
    {
        if (friendImages != null && friendImages.Count > friendCount)
        {
            friendImages[friendCount].mainTexture = tex;
            friendCount++;
        }
    }
	
	/// <summary>
	/// Plays a click, then routes into the action handler, which plays a second click.
	/// </summary>
	public override void OnClose()
	{
        AudioManager.instance.Play("GSKGenericClick");
        OnActionButtonClick();
	}

    private void OnActionButtonClick()
    {
        AudioManager.instance.Play("GSKGenericClick");
        NetworkWrapper.Instance.UnlockGateRequest(data);

        base.OnClose();
    }
}
