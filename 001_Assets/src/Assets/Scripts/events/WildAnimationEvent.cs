/*
 * Describes one wild animation request tagged WILD_ANIMATION: which animation to play, plus an
 * optional position, scale, callback, sprite name, sound id, trigger flag and reward value. Each
 * constructor fills a different subset of these. Every one sets the type tag and animation type,
 * and defaults position to Vector3.zero, scale to Vector3.one and callback to null unless they are
 * given. Any field a constructor leaves alone keeps its default: null for strings, false for
 * ignoreTrigger and -1 for rewardValue.
 */
using System;
using UnityEngine;

namespace com.pellano.slingo.events
{
    public class WildAnimationEvent : BaseEvent
    {

        public WildAnimationType animationType;
        /// <summary>
        /// Vector3 is a struct, so this holds its own copy of the caller's value.
        /// </summary>
        public Vector3 position;

        public Vector3 scale;

        /// <summary>
        /// This stays null unless an overload that takes an Action is used, so invoking it needs a
        /// null check.
        /// </summary>
        public Action callback;

        /// <summary>
        /// Only the last constructor sets this; every other overload leaves it null.
        /// </summary>
        public string spriteName;

        /// <summary>
        /// This is false unless an overload that takes a bool sets it.
        /// </summary>
        public bool ignoreTrigger;

        /// <summary>
        /// Four overloads set this; the rest leave it null.
        /// </summary>
        public string soundId;

        /// <summary>
        /// This starts at -1 and keeps that value unless one of the two overloads taking an int
        /// replaces it.
        /// </summary>
        public int rewardValue = -1;

        public WildAnimationEvent(WildAnimationType animationType)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = null;
        }

        /// <summary>
        /// Same defaults as the single-argument form, plus a sound id.
        /// </summary>
        public WildAnimationEvent(WildAnimationType animationType, string soundId) {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = null;
            this.soundId = soundId;
        }
        
        public WildAnimationEvent(WildAnimationType animationType, bool ignoreTrigger)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = null;
            this.ignoreTrigger = ignoreTrigger;
        }

        public WildAnimationEvent(WildAnimationType animationType, bool ignoreTrigger, string soundId)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = null;
            this.ignoreTrigger = ignoreTrigger;
            this.soundId = soundId;
        }

        /// <summary>
        /// A third argument of type int selects this overload rather than the string one above it.
        /// </summary>
        public WildAnimationEvent(WildAnimationType animationType, bool ignoreTrigger, int rewardValue)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = null;
            this.ignoreTrigger = ignoreTrigger;
            this.rewardValue = rewardValue;
        }

        public WildAnimationEvent(WildAnimationType animationType, Action callback, bool ignoreTrigger)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = callback;
            this.ignoreTrigger = ignoreTrigger;
        }

        /// <summary>
        /// This is the only overload that sets callback, ignoreTrigger, rewardValue and soundId
        /// together; position and scale still take their defaults.
        /// </summary>
        public WildAnimationEvent(WildAnimationType animationType, Action callback, bool ignoreTrigger, int rewardValue, string soundId)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = Vector3.zero;
            this.scale = Vector3.one;
            this.callback = callback;
            this.ignoreTrigger = ignoreTrigger;
            this.rewardValue = rewardValue;
            this.soundId = soundId;
        }

        /// <summary>
        /// Takes a position only; scale still defaults to Vector3.one.
        /// </summary>
        public WildAnimationEvent(WildAnimationType animationType, Vector3 position)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = position;
            this.scale = Vector3.one;
            this.callback = null;
        }

        public WildAnimationEvent(WildAnimationType animationType, Vector3 position, Vector3 scale)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = position;
            this.scale = scale;
            this.callback = null;
        }

        public WildAnimationEvent(WildAnimationType animationType, Vector3 position, Vector3 scale, Action callback)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = position;
            this.scale = scale;
            this.callback = callback;
        }

		/// <summary>
		/// Argument order tells this apart from the next overload. Here the string comes before the
		/// callback and becomes soundId; there the callback comes first and the string becomes
		/// spriteName.
		/// </summary>
		public WildAnimationEvent(WildAnimationType animationType, Vector3 position, Vector3 scale, string soundId, Action callback)
		{
			this.type = SlingoEventType.WILD_ANIMATION;
			this.animationType = animationType;
			this.position = position;
			this.scale = scale;
			this.callback = callback;
			this.soundId = soundId;
		}

        public WildAnimationEvent(WildAnimationType animationType, Vector3 position, Vector3 scale, Action callback, string spriteName)
        {
            this.type = SlingoEventType.WILD_ANIMATION;
            this.animationType = animationType;
            this.position = position;
            this.scale = scale;
            this.callback = callback;
            this.spriteName = spriteName;
        }
    }
}
