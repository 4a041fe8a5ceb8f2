/*
 * Shows a popup naming one player the user overtook on the level leaderboard. Start compares the
 * user's ranking in the original and current leaderboards. It picks at random one entry whose
 * current ranking lies between the new and old positions, then fills the score, first-name and
 * rank labels for both. Pictures already present are applied at once, and the rest are fetched one
 * at a time, with AttachUserImage chaining each next request. When nothing was overtaken, the
 * popup dismisses itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendBeatenDialogController : BasePopup
{
	public static string prefabPath = "Prefabs/Popups/PassedAFriendDialog";
	
	public UILabel title;
	
	public UILabel friendScore;
	public UILabel friendName;
	public UILabel friendPosition;
	public UITexture friendProfilePhoto;
	
	public UILabel userScore;
	public UILabel userName;
	public UILabel userPosition;
	public UITexture userProfilePhoto;
	
	public UILabel actionButtonLabel;
	public UIInput message;
	public UILabel information;
	
	private FbUserInfo selectedFriend;
	private List<FbUserInfo> beatenFriendsData;
	private List<LeaderboardEntryData> leaderboardEntryData;
	
	private void Start()
	{
		string playerId;
		int originalPlayerPosition = 0;
		int newPlayerPosition = 0;
		
		DataManager dataManager = DataManager.Instance;
		if (dataManager.GetCurrentPlayer().facebookData != null)
		{
			playerId = dataManager.GetCurrentPlayer().facebookData.PlayerInfo.id;
		}
		else
		{
			playerId = "NoPlayerIdFound";
		}
		
		List<LeaderboardEntryData> originalLeaderboard = dataManager.GetLevelOriginalLeaderboard();
		List<LeaderboardEntryData> currentLeaderboard = dataManager.GetLevelCurrentLeaderboard();
		
		actionButtonLabel.text = Localization.Localize("beat_friend_action_button_label");
		title.text = Localization.Localize("beat_friend_title");
		information.text = string.Empty;
		
		if (originalLeaderboard != null && currentLeaderboard != null)
		{
			LeaderboardEntryData player = currentLeaderboard.Find(x => x.id == playerId);
			originalPlayerPosition = originalLeaderboard.Find(x => x.id == playerId).globalRanking;
			newPlayerPosition = player.globalRanking;
			
			List<LeaderboardEntryData> beatenPlayerData = new List<LeaderboardEntryData>();
			
			// A lower ranking is better, so a smaller new position means the user climbed. Entries
			// ranked in (new, original] were passed: original 7 and new 4 select rankings 5, 6 and
			// 7.
			if (newPlayerPosition < originalPlayerPosition)
			{
				NetworkWrapper networkWrapper = NetworkWrapper.Instance;
				beatenFriendsData = new List<FbUserInfo>();
				foreach (LeaderboardEntryData LeaderboardPlayer in currentLeaderboard)
				{
					if (LeaderboardPlayer.globalRanking > newPlayerPosition && LeaderboardPlayer.globalRanking <= originalPlayerPosition)
					{
						beatenPlayerData.Add(LeaderboardPlayer);
						beatenFriendsData.Add(networkWrapper.GetFriendById(LeaderboardPlayer.id));
					}
				}
			}
			
			if (beatenPlayerData.Count > 0)
			{
				// A random entry is chosen, and taking the draw modulo the count maps it onto an
				// index of the list.
				LeaderboardEntryData beatenPlayer = beatenPlayerData[RandomProvider.GetThreadRandom().Next() % beatenPlayerData.Count];
				selectedFriend = NetworkWrapper.Instance.GetFriendById(beatenPlayer.id);
				
				friendScore.text = string.Format("{0:N0}", beatenPlayer.score);
				// Only the first word of each name is shown.
				friendName.text = beatenPlayer.name.Split(' ')[0];
				friendPosition.text = beatenPlayer.globalRanking.ToString();
				
				userScore.text = string.Format("{0:N0}", player.score);
				userName.text = player.name.Split(' ')[0];
				userPosition.text = player.globalRanking.ToString();
				
				string info;
				if (beatenPlayerData.Count == 1)
				{
					info = string.Format(Localization.Localize("beat_friend_information_single"), friendName.text);
				}
				else if (beatenPlayerData.Count == 2)
				{
					info = string.Format(Localization.Localize("beat_friend_information_double"), friendName.text);
				}
				else
				{
					// The multiple form also receives the number of other passed players, so three
					// passed players give 2.
					info = string.Format(Localization.Localize("beat_friend_information_multiple"), friendName.text, (beatenPlayerData.Count - 1).ToString());
				}
				
				information.text = info;
				
				leaderboardEntryData = new List<LeaderboardEntryData>() { player, beatenPlayer };
				int listSize = leaderboardEntryData.Count;
				// Walks backwards so RemoveAt never shifts an entry not yet visited. What remains
				// is a queue of entries still missing a picture.
				while (--listSize >= 0)
				{
					LeaderboardEntryData playerData = leaderboardEntryData[listSize];
					if (playerData.picture != null)
					{
						SetUserImage(playerData, playerData.picture);
						leaderboardEntryData.RemoveAt(listSize);
					}
				}
				
				if (leaderboardEntryData.Count > 0)
				{
					NetworkWrapper.Instance.GetProfileImage(leaderboardEntryData[0].id, AttachUserImage);
				}
			}
			else
			{
				StartCoroutine(Dismiss());
			}
		}
	}
	
	/// <summary>
	/// Callback for one fetch: the texture goes to the head of the queue, that entry is removed and
	/// the next head is requested. An entry leaves the queue only when a non-null texture arrives.
	/// </summary>
	private void AttachUserImage(string userId, Texture texture)
    {
        if (texture != null)
        {
			LeaderboardEntryData playerData = leaderboardEntryData[0];
            playerData.picture = texture;
			SetUserImage(playerData, playerData.picture);
			leaderboardEntryData.Remove(playerData);
        }
        if (leaderboardEntryData.Count > 0)
        {
			NetworkWrapper.Instance.GetProfileImage(leaderboardEntryData[0].id, AttachUserImage);
        }
    }
	
	private void SetUserImage(LeaderboardEntryData user, Texture tex)
	{
		// Compares against the logged-in Facebook user to choose the user slot or the friend slot.
		if (user.id == Facebook.Unity.AccessToken.CurrentAccessToken.UserId)
		{
			userProfilePhoto.mainTexture = tex;
		}
		else
		{
			friendProfilePhoto.mainTexture = tex;
		}
	}

    public override void OnActionClick()
    {
        AudioManager.instance.Play("GSKGenericClick");
        StartCoroutine(Dismiss());
    }
}
