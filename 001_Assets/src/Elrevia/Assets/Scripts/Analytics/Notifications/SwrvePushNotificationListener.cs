/*
 * Receives Swrve push notifications, both those arriving while the app runs and those used to open
 * it, and sends both kinds to ParsePayload. When a payload holds both shareId and senderId, it
 * claims the share through NetworkWrapper with the source "gift_via_push". Every other key is
 * ignored.
 */
namespace com.pellano.elrevia.analytics
{
    using UnityEngine;
    using System.Collections.Generic;

    internal class SwrvePushNotificationListener : Swrve.ISwrvePushNotificationListener
    {
        protected const string PUSH_PAYLOAD_SHARE_ID = "shareId";
        protected const string PUSH_PAYLOAD_SENDER_ID = "senderId";

        // --------------------------------
        // Function
        // --------------------------------
        public void OnNotificationReceived(Dictionary<string, object> notificationJson)
        {
            Debug.Log("Recieved push notification: \n" + notificationJson);
            
            if(notificationJson != null)
            {
                ParsePayload(notificationJson);
            }
        }

        public void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson)
        {
            Debug.Log("Opened push notification: \n" + notificationJson);

            if(notificationJson != null)
            {
                ParsePayload(notificationJson);
            }
        }

        private void ParsePayload(Dictionary<string, object> notificationJson)
        {
            // Each key is visited, but only shareId matches a case, so a payload yields at most
            // one claim.
            foreach(KeyValuePair<string, object> item in notificationJson)
            {          
                switch(item.Key)
                {
                    case PUSH_PAYLOAD_SHARE_ID:
                    {
                        // Claim only when the sender is known
                        if(notificationJson.ContainsKey(PUSH_PAYLOAD_SENDER_ID))
                        {
                            // Payload values are typed object, so ToString turns them into the
                            // strings the claim call takes; a null value would throw here.
                            NetworkWrapper.Instance.ClaimShareId(item.Value.ToString(), notificationJson[PUSH_PAYLOAD_SENDER_ID].ToString(), "gift_via_push", false);
                        }
                    }
                    break;
                }
            }
        }
    }
}
