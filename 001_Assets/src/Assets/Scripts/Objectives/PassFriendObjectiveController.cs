/*
 * Fills the pass-a-friend objective view with the friend's picture, score and a localized caption
 * naming them. The caption switches to a passed message once ObjectiveIndicatorController reports
 * the score reached.
 */
using UnityEngine;

public class PassFriendObjectiveController : MonoBehaviour
{
	public UITexture TheirPicture;
	public UILabel TheirScore;
	public UILabel PassText;
	public Texture FBDefaultProfileImg;

	private string FriendName;
	private string LocPassFriend;
	private string LocPassedFriend;

	void Awake()
	{
		Localize();
	}

	void Start()
	{
		if (TheirPicture == null)
		{
			Debug.LogError("TheirPicture == null");
		}

		if (TheirScore == null)
		{
			Debug.LogError("TheirName == null");
		}

		if (PassText == null)
		{
			Debug.LogError("TheirScore == null");
		}
	}

	private void Localize()
	{
		LocPassFriend = Localization.Localize("objective_pass");
		LocPassedFriend = Localization.Localize("objective_you_passed");
	}

	public void SetupPassFriendObjective(Texture picture, string id, string friendName, int points, bool complete)
	{
		FriendName = friendName;

		TheirPicture.gameObject.SetActive(true);


		// A missing profile picture is replaced with FBDefaultProfileImg.
		if (picture != null)
		{
			TheirPicture.mainTexture = picture;
		}
		else
		{
			TheirPicture.mainTexture = FBDefaultProfileImg;
		}

		PassText.gameObject.SetActive(true);
		SetPassText(complete);
		TheirScore.gameObject.SetActive(true);
		TheirScore.text = string.Format("{0:n0}", points);
	}

	public void SetComplete()
	{
		SetPassText(true);
	}

	/// <summary>
	/// When incomplete, the caption reads as the pass string followed by the name. When complete,
	/// it is the passed string, the name and an exclamation mark. With no name set, the caption
	/// keeps its previous text.
	/// </summary>
	private void SetPassText(bool complete)
	{
		if (FriendName != null)
		{
			PassText.text = complete ? LocPassedFriend + " " + FriendName + "!" : LocPassFriend + " " + FriendName;
		}
	}

}
