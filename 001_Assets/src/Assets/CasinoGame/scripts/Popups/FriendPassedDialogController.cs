/*
 * Shows a popup telling the user that a friend passed them on the last played level. Configure,
 * given the friend, fills the level and friend labels. It then loads two pictures, the user's and
 * the friend's, applying cached images at once and fetching the rest one at a time through
 * AttachImage. The Facebook access token decides which photo slot each image fills.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.Unity;

using com.pellano.slingo.analytics;
using com.pellano.slingo.player;

using TelmeVan.Development.MCM;

public class FriendPassedDialogController : BasePopup
{
	public static string prefabPath = "Prefabs/Popups/FriendPassedDialog";
    public UILabel title;
    public UILabel levelNumber;
    public UILabel friendInformation;
    public UITexture userProfilePhoto;
    public UITexture friendProfilePhoto;
    public UILabel actionButtonLabel;

    private string levelId;
    private FbUserInfo selectedFriend;
    private List<FbUserInfo> friendData;

    public void Configure(FbUserInfo friend)
    {
        DataManager dataManager = DataManager.Instance;
        if (dataManager != null)
        {
            Player player = dataManager.GetCurrentPlayer();
            if (player != null)
            {
                string currentLevel = player.LastPlayedLevelId;
                // Drops the first character of the stored id, so an id such as "L12" shows as
                // "12".
                levelId = currentLevel.Substring(1);

                if (levelNumber != null)
                {
                    levelNumber.text = string.Format(Localization.Get("friend_passed_level"),
                        levelId);
                }

                if (friendInformation != null)
                {
                    friendInformation.text = string.Format(Localization.Get("friend_passed_friend"),
                        friend.name);
                }

                selectedFriend = friend;

                friendData = new List<FbUserInfo>() { player.facebookData.PlayerInfo, friend };
                int listSize = friendData.Count;
                // The backwards walk keeps RemoveAt from skipping entries. The entries left are
                // those without an image, fetched in list order.
                while (--listSize >= 0)
                {
                    FbUserInfo playerData = friendData[listSize];
                    if (playerData != null && playerData.image != null)
                    {
                        SetUserImage(playerData, playerData.image);
                        friendData.RemoveAt(listSize);
                    }
                }
                
                if (friendData.Count > 0)
                {
                    NetworkWrapper.Instance.GetProfileImage(friendData[0].id, AttachImage);
                }

                if (actionButtonLabel != null)
                {
                    actionButtonLabel.text = Localization.Localize("friend_passed_action_button_label");
                }

                if (title.text != null)
                {
                    title.text = Localization.Localize("friend_passed_title");
                }
            }
        }
    }
    
    /// <summary>
    /// Applies the texture to the head of the queue, removes that entry and requests the next one.
    /// A null texture leaves the head in place for the next request.
    /// </summary>
    private void AttachImage(string userId, Texture image)
    {
        if (image != null)
        {
			FbUserInfo playerData = friendData[0];
            playerData.image = image;
			SetUserImage(playerData, playerData.image);
			friendData.Remove(playerData);
        }
        if (friendData.Count > 0)
        {
			NetworkWrapper.Instance.GetProfileImage(friendData[0].id, AttachImage);
        }
    }
	
	private void SetUserImage(FbUserInfo user, Texture tex)
	{
		if (user.id == AccessToken.CurrentAccessToken.UserId)
		{
			userProfilePhoto.mainTexture = tex;
		}
		else
		{
			friendProfilePhoto.mainTexture = tex;
		}
	}
	
	/// <summary>
	/// The action button only plays a click and dismisses the popup.
	/// </summary>
	public override void OnActionClick()
	{
		AudioManager.instance.Play("GSKGenericClick");
		StartCoroutine(Dismiss());
	}
	
}
