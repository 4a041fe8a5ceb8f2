using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>What Facebook tells about the player: the user, the permissions granted, friends and inbox messages.</summary>
public class FacebookPlayerInfo
{
	private List<InboxMessageData> currentMessages = new List<InboxMessageData>();

	public FbUserInfo PlayerInfo { get; set; }
	/// <summary>Permission name -> status ("granted", "declined").</summary>
	public Dictionary<string, string> Permissions { get; set; }
	/// <summary>Friends who play the game.</summary>
	public List<FbUserInfo> AppFriends { get; set; }
	/// <summary>Friends who can be invited.</summary>
	public List<FbUserInfo> NonAppFriends { get; set; }

	public ReadOnlyCollection<FbUserInfo> Friends
	{
		get { return AppFriends.AsReadOnly(); }
	}

	public FacebookPlayerInfo()
	{
		Permissions = new Dictionary<string, string>();
		AppFriends = new List<FbUserInfo>();
		NonAppFriends = new List<FbUserInfo>();
	}

	public FbUserInfo GetFriendById(string id)
	{
		return AppFriends.Find(friend => friend.id == id) ?? NonAppFriends.Find(friend => friend.id == id);
	}

	public bool IsPermissionGranted(string permission)
	{
		string status;
		return Permissions.TryGetValue(permission, out status) && status == "granted";
	}

	public IList<InboxMessageData> GetCurrentMessages()
	{
		return currentMessages.AsReadOnly();
	}

	public void SetCurrentMessages(List<InboxMessageData> messages)
	{
		currentMessages = messages;
	}
}
