// NOT_INITIALIZED must stay the default: a new PromotionTimer starts in it.
public enum PromotionState
{
  NOT_INITIALIZED,
  UPCOMING,
  IN_PROGRESS,
  FINISHED
}
