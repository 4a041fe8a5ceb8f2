/*
 * Fills one leaderboard row from a LeaderboardEntryData and handles its gift button. Configure
 * sets the name, score and rank labels, enables or disables the gift button from the gift state,
 * and sets the picture. The picture comes from the entry itself, the friend's cached image, or an
 * asynchronous profile-image request answered by AttachImage. Start wires the gift button's click
 * to raise FriendGiftEvent with this row, and OnDestroy unwires it.
 */
using System;
using Facebook.Unity;

public class LeaderboardEntryController : UnityEngine.MonoBehaviour
{
	public UILabel                                  nameLabel;
	public UILabel                                  scoreLabel;
	public UILabel                                  rankingLabel;
	public UILabel                                  inviteButtonLabel;
	public UIButton                                 inviteButton;
	public UITexture                                pictureTexture;
	public UIImageButton                            giftButton;
	private LeaderboardEntryData                    entryData;
	public delegate void FriendGiftEventHandler(LeaderboardEntryController entry);
	private string												id;
	/// <summary>
	/// Kept so OnDestroy removes the same delegate instance that Start added.
	/// </summary>
	private EventDelegate									evt;
	public event FriendGiftEventHandler                             FriendGiftEvent;


	private void Start()
	{
		if (giftButton != null)
		{
			evt = new EventDelegate(OnGiftButtonClick);
			UIButton button = giftButton.GetComponent<UIButton>();

			if (button != null)
			{
				button.onClick.Add(evt);
			}
		}
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		if (giftButton != null)
		{
			UIButton button = giftButton.GetComponent<UIButton>();

			if (button != null)
			{

				button.onClick.Remove(evt);
			}
		}
		evt = null;
		FriendGiftEvent = null;
	}

	public LeaderboardEntryData GetData()
	{
		return entryData;
	}

	public void Configure(LeaderboardEntryData data)
	{
		entryData = data;

		// The data is stored before these checks, so GetData returns it even when configuration
		// stops early.
		if (ObjectUtils.IsNull(entryData, "Entry data") || ObjectUtils.IsNull(nameLabel, "Name label"))
		{
			return;
		}

		// A globalRanking of -1 hides score and rank, so their labels are required only otherwise.
		bool showScore = (entryData.globalRanking != -1);

		if (showScore)
		{
			if (ObjectUtils.IsNull(scoreLabel, "Score label") || ObjectUtils.IsNull(rankingLabel, "Ranking label"))
			{
				return;
			}
		}

		// The rank is padded to width 4, so rank 7 gives "LeaderboardEntry   7".
		name = "LeaderboardEntry"+entryData.globalRanking.ToString().PadLeft(4);
		// Only the first space-separated word is shown, so "Ann Lee" displays as "Ann".
		var parsed = entryData.name.Split(' ');
		var nameParsed = parsed[0];
		nameLabel.text = nameParsed;

		if (showScore)
		{
			scoreLabel.text = string.Format("{0:n0}", entryData.score);
			rankingLabel.text = entryData.globalRanking.ToString();
		}

		FbUserInfo info = null;

		// Other users' rows look up the friend record and set the gift state, while the player's
		// own row hides the gift button.
		if (entryData.id != AccessToken.CurrentAccessToken.UserId)
		{
			com.pellano.slingo.player.Player currentPlayer = DataManager.Instance.GetCurrentPlayer();

			info = currentPlayer.facebookData.GetFriendById(entryData.id);

			if (!ObjectUtils.IsNull(info, "Facebook user info"))
			{
				if (!DataManager.Instance.CanGiftFriendByGiftType(1, info.id))
				{
					SetGiftGiven(true);
				}
				else
				{
					SetGiftGiven(false);
				}
			}
		}
		else
		{
			com.pellano.slingo.player.Player currentPlayer = DataManager.Instance.GetCurrentPlayer();

			if (!ObjectUtils.IsNull(currentPlayer, "Player"))
			{
				info = currentPlayer.facebookData.PlayerInfo;

				if (!ObjectUtils.IsNull(info, "Self Facebook user info"))
				{
					if (giftButton != null)
					{
						giftButton.gameObject.SetActive(false);
					}
				}
			}
		}

		// The entry's own picture wins, then the friend's cached image; otherwise a download is
		// requested.
		if (entryData.picture != null)
		{
			pictureTexture.mainTexture = entryData.picture;
		}
		else if (info != null)
		{
			if (info.image != null)
			{
				pictureTexture.mainTexture = info.image;
			}
			else
			{
				NetworkWrapper.Instance.GetProfileImage(info, AttachImage);
			}
		}
	}

	/// <summary>
	/// Runs when the download finishes and ignores a missing texture, keeping whatever picture is
	/// shown.
	/// </summary>
	private void AttachImage(string userId, UnityEngine.Texture texture)
	{
		if (texture != null)
		{
			if (pictureTexture != null)
			{
				pictureTexture.mainTexture = texture;
			}
		}
	}

	public void SetGiftGiven(bool giftSent)
	{
		if (giftButton != null)
		{
			// A sent gift disables the button, so it cannot be clicked again.
			giftButton.isEnabled = !giftSent;
		}
	}

	private void OnGiftButtonClick()
	{
		if (FriendGiftEvent != null)
		{
			FriendGiftEvent(this);
		}
	}

}
