/*
 * Popup with one button: Start hooks its click, and the click runs OnDismissed, which defaults to
 * an empty delegate, then destroys the popup's GameObject.
 */
using System;
using UnityEngine;

namespace com.pellano.slingo.ui.popups
{
    public class BoosterUpdatePopup : MonoBehaviour
    {
        public UIButton GotitButton;
        public Animator AnimatorObject;
        public Action OnDismissed =  delegate {
        };

        private void OnGotitButtonClicked()
        {
            OnDismissed();
            UnityEngine.Object.Destroy(base.gameObject);
        }


        public void Start()
        {
            EventDelegate.Add(this.GotitButton.onClick, new EventDelegate.Callback(this.OnGotitButtonClicked));
        }

        /// <summary>
        /// An ordinary public method, not Unity's OnDestroy message, so the unhook runs only when
        /// it is called.
        /// </summary>
        public void Destroy()
        {
            EventDelegate.Remove(this.GotitButton.onClick, new EventDelegate.Callback(this.OnGotitButtonClicked));
        }
    }
}
