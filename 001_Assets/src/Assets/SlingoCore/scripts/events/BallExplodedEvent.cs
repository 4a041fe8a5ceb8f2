/*
 * Event tagged BALL_EXPLODED that carries the BallController reference passed to its constructor,
 * stored as given.
 */
using UnityEngine;

namespace com.pellano.slingo.events
{
    public class BallExplodedEvent : BaseEvent
    {
        public BallController ball;

        public BallExplodedEvent(BallController ball)
        {
            type = SlingoEventType.BALL_EXPLODED;
            this.ball = ball;
        }
    }
}
