/*
 * Shows an inbox badge on the settings button. Start hides the badge, shows it with the current
 * player's message count when that count is positive, and subscribes to message changes only if a
 * player exists. Each change reapplies the count, hiding the badge at zero. OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingMenuButton : MonoBehaviour 
{
	public Transform NotificationAlert;
	public UILabel InboxCountLabel;

	// Use this for initialization
	void Start () {
        SetupMessaging();
	}

    private void SetupMessaging()
    {
        if (NotificationAlert != null)
        {
            NotificationAlert.gameObject.SetActive(false);
        }

        com.pellano.slingo.player.Player player = DataManager.Instance.GetCurrentPlayer();

        if (player != null)
        {
            IList<InboxMessageData> currentMessages = player.facebookData.GetCurrentMessages();

            if (currentMessages != null && currentMessages.Count > 0)
            {
                UpdateInboxNotification(currentMessages.Count);
            }

            // Subscription happens only when a player exists, but OnDestroy removes the listener
            // either way.
            com.pellano.slingo.events.EventDispatcher.AddListener(com.pellano.slingo.events.SlingoEventType.FACEBOOK_MESSAGES_CHANGED, OnFacebookMessagesChanged);
        }
    }	


	void OnDestroy() {
		com.pellano.slingo.events.EventDispatcher.RemoveListener(com.pellano.slingo.events.SlingoEventType.FACEBOOK_MESSAGES_CHANGED, OnFacebookMessagesChanged);
	}

    private void UpdateInboxNotification(int count)
    {
        // A count of zero hides the badge; a positive count needs the label assigned to be shown.
        if (NotificationAlert != null && NotificationAlert.gameObject != null)
        {
            if (count == 0)
            {
                NotificationAlert.gameObject.SetActive(false);
            }
            else if (NotificationAlert != null && InboxCountLabel != null)
            {
                NotificationAlert.gameObject.SetActive(true);
                InboxCountLabel.text = count.ToString();
            }
        }
    }
    
    private void OnFacebookMessagesChanged(com.pellano.slingo.events.IEvent e)
    {
        // GetCurrentPlayer is dereferenced here without the null check used in SetupMessaging.
        IList<InboxMessageData> currentMessages = DataManager.Instance.GetCurrentPlayer().facebookData.GetCurrentMessages();
        
        if(currentMessages != null)
        {
            
            UpdateInboxNotification(currentMessages.Count);
        }
    }
}
