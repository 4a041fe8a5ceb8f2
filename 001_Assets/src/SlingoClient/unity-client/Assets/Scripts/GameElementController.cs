using UnityEngine;
    using System.Collections;
    using com.pellano.slingo.events;

    /// <summary>
    /// Base class for all game elements that can be constructed and/or deconstructed
    /// </summary>
    public abstract class GameElementController : MonoBehaviour
    {
        /// <summary>
        /// The time to wait from the SPIN_LOAD event to the beginning of the anim in seconds
        /// </summary>
        protected abstract float ConstructDelay { get; }

        /// <summary>
        /// Override this with what you want the controller to do to play its construct animation
        /// </summary>
        protected abstract IEnumerator PlayConstructAnim();

        /// <summary>
        /// DEBUG.  This is a workaround for starting the anim on a spin load event.  This will start after the
        /// ConstructDelay amount.
        /// </summary>
        protected virtual void Start()
        {
            // Subclasses that override Start must call base.Start, or their construct animation
            // never plays.
            EventDispatcher.AddListener (SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT, OnGameConstructAnimStart);
        }

        protected void OnGameConstructAnimStart(IEvent e)
        {
            // The listener is removed on the first event, so the construct animation plays only
            // once per instance.
            EventDispatcher.RemoveListener (SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT, OnGameConstructAnimStart);
            StartCoroutine(PlayConstructAnim());
        }
        
        protected virtual void OnDestroy()
        {
            // Also removed here in case the event never arrived before destruction.
            EventDispatcher.RemoveListener (SlingoEventType.GAME_CONSTRUCT_ANIM_START_EVENT, OnGameConstructAnimStart);
        }
    }
