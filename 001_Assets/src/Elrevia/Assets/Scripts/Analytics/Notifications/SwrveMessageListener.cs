/*
 * Reacts to Swrve in-app messages being shown and dismissed. OnShow dismisses the message at once
 * when the player is offline. Otherwise it makes the message background fully transparent and
 * creates one input blocker from a Resources prefab, with its UIPanel depth and sorting order at
 * 10000. OnDismiss destroys that blocker and raises the static SwrveMessageDismissedEvent.
 */
namespace com.pellano.elrevia.analytics
{
    using UnityEngine;

    using Swrve.Unity;

    internal class SwrveMessageListener : Swrve.Messaging.ISwrveMessageListener
    {
        public delegate void SwrveMessageDismissedDelegate();
        /// <summary>
        /// The event is static, so it is shared by every listener instance; subscribers must remove
        /// their own handlers.
        /// </summary>
        public static event SwrveMessageDismissedDelegate SwrveMessageDismissedEvent;

        // --------------------------------
        // "Private" Variables
        // --------------------------------
        private GameObject inputBlocker;

        // --------------------------------
        // Function
        // --------------------------------
        public void OnShow(Swrve.Messaging.SwrveMessageFormat format)
        {
            // Dismiss when the player is offline
            if(!NetworkWrapper.Instance.IsOnline)
            {
                format.Dismiss();
                return;
            }

            format.Message.BackgroundAlpha = 0.0f;

            // Create and add input blocker
            if(inputBlocker == null)
            {
                // The null check above keeps at most one blocker per listener, so a second OnShow
                // before OnDismiss reuses the existing one.
                Object prefab = Resources.Load( "Prefabs/InputBlocker" );
                inputBlocker = Object.Instantiate( prefab ) as GameObject;

                // Position above all
                UIPanel panel = inputBlocker.GetComponent<UIPanel>();
                if(panel != null)
                {
                    panel.depth = 10000;
                    panel.sortingOrder = 10000;
                }

                // DontDestroyOnLoad keeps the blocker alive through scene changes, so only
                // OnDismiss removes it.
                GameObject.DontDestroyOnLoad(inputBlocker);

                if(inputBlocker != null)
                {
                    inputBlocker.SetActive(true);
                }
            }
        }

        public void OnShowing(Swrve.Messaging.SwrveMessageFormat format)
        {      
            // do nothing 
        }

        public void OnDismiss(Swrve.Messaging.SwrveMessageFormat format)
        {
            // Remove the input blocker
            if(inputBlocker != null)
            {
                GameObject.Destroy(inputBlocker);
                // Clearing the field lets the next OnShow build a fresh blocker.
                inputBlocker = null;
            }

            if(SwrveMessageDismissedEvent != null)
            {
                SwrveMessageDismissedEvent();
            }
        }
    }
}
