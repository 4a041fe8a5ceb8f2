using System;

// The callbacks PromotionTimer runs when it enters, stays in (update) or leaves a PromotionState.
public class PromotionTimerState
{
  public Action OnEnter { get; private set; }
  public Action OnUpdate { get; private set; }
  public Action OnExit { get; private set; }

  public PromotionTimerState(Action onEnter, Action onUpdate, Action onExit)
  {
    OnEnter = onEnter;
    OnUpdate = onUpdate;
    OnExit = onExit;
  }
}
