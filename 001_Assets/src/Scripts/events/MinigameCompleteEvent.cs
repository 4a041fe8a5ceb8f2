/*
 * Tagged MINIGAME_COMPLETE, it reports the MiniGameType, the integer PointsBet and the
 * MiniGameResult; private setters fix all three at construction.
 */
namespace com.pellano.slingo.events
{
    public class MinigameCompleteEvent : BaseEvent
    {
        public MinigameCompleteEvent(MiniGameType miniGameType, int pointsBet, MiniGameResult result)
        {
            type = SlingoEventType.MINIGAME_COMPLETE;
            MiniGameType = miniGameType;
            PointsBet = pointsBet;
            Result = result;
        }

        public MiniGameType MiniGameType { get; private set; }
        public int PointsBet { get;  private set; }
        public MiniGameResult Result { get; private set; }
    }
}
