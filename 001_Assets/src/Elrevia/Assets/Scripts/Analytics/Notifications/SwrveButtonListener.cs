/*
 * Handles custom button actions from Swrve in-app messages. OnAction parses the action string as
 * key=value pairs joined by '&'. It then runs the first branch that matches: buy an item by id,
 * play the free power-up video after a short delay, claim a share gift, send a permission
 * analytics event, or open a URL. Pairs without an '=' are dropped.
 */
namespace com.pellano.elrevia.analytics
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Swrve.Unity;

    using TelmeVan.Core;

    internal class SwrveButtonListener : Swrve.Messaging.ISwrveCustomButtonListener
    {
        // iap: key on swrve
        protected const string PURCHASE_IAP = "purchaseiap";

        // --------------------------------
        // Function
        // --------------------------------
        public void OnAction(string customAction)
        {   
            Dictionary<string, string> actionMap = new Dictionary<string, string>();   
            string[] pairs = customAction.Split('&');
            foreach (string pair in pairs)
            {
                // The limit of 2 splits only at the first '=', so "a=b=c" gives key "a" and value
                // "b=c".
                string[] keyValue = pair.Split(new char[] { '=' }, 2);
                if(keyValue.Length > 1)
                {
                    // Dictionary.Add throws on a repeated key, so a string such as "x=1&x=2"
                    // aborts the whole action.
                    actionMap.Add(keyValue[0], keyValue[1]);
                }        
            }
            
            if(actionMap != null)
            {
                // The order of this else-if chain sets priority: a string that holds both
                // purchaseiap and url only starts the purchase.
                if (actionMap.ContainsKey(PURCHASE_IAP))
                {
                    PurchaseManager.instance.PurchaseItemById(actionMap[PURCHASE_IAP]);
                }
                else if(actionMap.ContainsKey("adView"))
                {
                    // Only the exact lowercase "true" plays the video; any other value does
                    // nothing.
                    bool showVideo = (actionMap["adView"] == "true");
                    if(showVideo)
                    {
                       // Coroutiner drives the coroutine because this class is not a MonoBehaviour
                       // and cannot start one itself.
                       Coroutiner.StartCoroutine( DelayBeforePlayFreePUPVideo() );
                    }
                }
                else if(actionMap.ContainsKey("senderId") && actionMap.ContainsKey("shareId"))
                {
                    NetworkWrapper.Instance.ClaimShareId(actionMap["shareId"], actionMap["senderId"], "gift_via_swrve", false);
                }
                else if(actionMap.ContainsKey("iosNotification"))
                {
                    SwrveComponent.Instance.SDK.NamedEvent("push_notification_permission", null);
                }
                else if (actionMap.ContainsKey("url"))
                {
                    Application.OpenURL(actionMap["url"]);
                }
            }
        }

        private IEnumerator DelayBeforePlayFreePUPVideo()
        {
            yield return new WaitForSeconds(0.1f);

            RewardAdsManager.Instance.PlayFreePUPVideo();
        }
    }
}
