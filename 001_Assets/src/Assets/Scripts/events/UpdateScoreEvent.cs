namespace com.pellano.slingo.events
{
    public class UpdateScoreEvent : BaseEvent
    {
        /// <summary>
        /// Both values are stored as passed; no check ties Delta to Score.
        /// </summary>
        public UpdateScoreEvent(int score, int delta)
        {
            type = SlingoEventType.UPDATE_SCORE;
            Score = score;
            Delta = delta;
        }

        public int Score { get; private set; }
        public int Delta { get; private set; }
    }
}
