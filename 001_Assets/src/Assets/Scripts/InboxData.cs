/*
 * Plain data holder for one inbox message: its sender, attached gift, text, id and creation time.
 */
using UnityEngine;

public class InboxMessageData
{
	public bool canSend;
	public Gift giftData;
	public FbUserInfo from;
	public string fromId;
	public string fromName;
	public string message;
	public string messageId;
	public System.DateTime createdTime;

	public InboxMessageData()
	{
	}
}
