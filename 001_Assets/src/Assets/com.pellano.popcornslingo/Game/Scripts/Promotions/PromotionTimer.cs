using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// State machine over UPCOMING, IN_PROGRESS and FINISHED. It is driven by Initialize/Update and by
/// a coroutine that ticks once per second. Dispose only stops that coroutine at its next tick.
/// </summary>
public class PromotionTimer : IDisposable
{
  public delegate void PromotionStartedDelegate(PromotionType promotionType, long endTimeMS);
  public delegate void PromotionUpdatedDelegate(PromotionType promotionType, long endTimeMS);
  public delegate void PromotionFinishedDelegate(PromotionType promotionType);

  
  // PRIVATE ATTRIBUTES __________________________________________________ 
  
  // The set of states that the promotion manager can transition through
  private Dictionary<PromotionState, PromotionTimerState> States;

  private PromotionData PromoData;
  private bool IsRunning; 

  // ____________________________________________________________ PRIVATE ATTRIBUTES
  
  // PUBLIC ATTRIBUTES ___________________________________________________ 
  
  public event PromotionStartedDelegate PromotionStartedEvent;
  public event PromotionUpdatedDelegate PromotionUpdatedEvent;
  public event PromotionFinishedDelegate PromotionFinishedEvent;

  // The current state of this manager
  public PromotionState CurrentState { get; private set; }


  public int SecondsRemaining { get; private set; }

  // ____________________________________________________________ PUBLIC ATTRIBUTES
  
  public PromotionTimer()
  {
    // CurrentState starts at the enum's default value, and ChangeState looks it up in States.
    // Every value CurrentState can hold therefore needs an entry here.
    CreateStates();
  }

  public void Dispose()
  {
    IsRunning = false;
  }

  public void Initialize(PromotionData promotionData)
  {
    PromoData = promotionData;

    DetermineState();
  }

  public void Update(PromotionData promotionData)
  {
    PromoData = promotionData;

    DetermineState();
  }


  // Initializes the set of states this manager can transition through
  private void CreateStates()
  {
    States = new Dictionary<PromotionState, PromotionTimerState>();
    // Null handlers mean the first transition out of this state has nothing to exit.
    States.Add(PromotionState.NOT_INITIALIZED, new PromotionTimerState(null, null, null));
    States.Add(PromotionState.UPCOMING, new PromotionTimerState(OnEnterStateUpcoming, OnUpdateStateUpcoming, OnExitStateUpcoming));
    States.Add(PromotionState.IN_PROGRESS, new PromotionTimerState(OnEnterStateInProgress, OnUpdateStateInProgress, OnExitStateInProgress));
    States.Add(PromotionState.FINISHED, new PromotionTimerState(OnEnterStateFinished, OnUpdateStateFinished, OnExitStateFinished));
  }

  // Determines which promotional state this promotion is in
  private void DetermineState()
  {
    long currentTimeMS = GetCurrentTimeMS();
    // PromoData must be set before this runs. A time exactly equal to StartTimeMS or EndTimeMS
    // counts as IN_PROGRESS.
    if (currentTimeMS < PromoData.StartTimeMS)
    {
      ChangeState(PromotionState.UPCOMING);
    }
    else if (currentTimeMS > PromoData.EndTimeMS)
    {
      ChangeState(PromotionState.FINISHED);
    }
    else
    {
      ChangeState(PromotionState.IN_PROGRESS);
    }
  }


  // Transitions into the specified state
  private void ChangeState(PromotionState promotionState)
  {
    // Perform update event on same state
    if (CurrentState == promotionState)
    {
      // Staying in the same state calls OnUpdate instead of exit/enter. Repeated Update calls
      // therefore re-sync the countdown without raising PromotionStartedEvent again.
      if (States[CurrentState].OnUpdate != null)
      {
        States[CurrentState].OnUpdate();
      }

      return;
    }

    // Exit current state
    if (States[CurrentState].OnExit != null)
    {
      States[CurrentState].OnExit();
    }

    // Assigned between exit and enter, so OnEnter handlers already see the new state.
    CurrentState = promotionState;

    // Enter new state
    if (States[CurrentState].OnEnter != null)
    {
      States[CurrentState].OnEnter();
    }
  }


  // Logic to run when entering the Upcoming state
  private void OnEnterStateUpcoming()
  {
    // Integer division truncates: 2,500 ms left gives 2 seconds.
    int secondsUntilStart = (int)((PromoData.StartTimeMS - GetCurrentTimeMS()) / 1000);
    StartCountdown(secondsUntilStart);
  }


  // Logic to run when updating the Upcoming state
  private void OnUpdateStateUpcoming()
  {
    int secondsUntilStart = (int)((PromoData.StartTimeMS - GetCurrentTimeMS()) / 1000);
    StartCountdown(secondsUntilStart);
  }


  // Logic to run when exiting the Upcoming state
  private void OnExitStateUpcoming()
  {
  }


  // Logic to run when entering the InProgress state
  private void OnEnterStateInProgress()
  {
    int secondsUntilEnd = (int)((PromoData.EndTimeMS - GetCurrentTimeMS()) / 1000);
    StartCountdown(secondsUntilEnd);
    // The event is invoked directly, so a handler must be subscribed before this state is entered.
    PromotionStartedEvent(PromoData.Type, PromoData.EndTimeMS);
  }


  // Logic to run when updating the InProgress state
  private void OnUpdateStateInProgress()
  {
    int secondsUntilEnd = (int)((PromoData.EndTimeMS - GetCurrentTimeMS()) / 1000);
    StartCountdown(secondsUntilEnd);
    PromotionUpdatedEvent(PromoData.Type, PromoData.EndTimeMS);
  }


  // Logic to run when exiting the InProgress state
  private void OnExitStateInProgress()
  {
  }


  // Logic to run when entering the Finished state
  private void OnEnterStateFinished()
  {
    PromotionFinishedEvent(PromoData.Type);
  }


  // Logic to run when updating the Finished state
  private void OnUpdateStateFinished()
  {
  }


  // Logic to run when exiting the Finished state
  private void OnExitStateFinished()
  {
  }

  /// <summary>
  /// Re-raises the event for the current state. Nothing is raised while the state is UPCOMING.
  /// </summary>
  public void BroadcastUpdateEvent()
  {
    if (CurrentState == PromotionState.IN_PROGRESS)
    {
      PromotionUpdatedEvent(PromoData.Type, PromoData.EndTimeMS);
    }
    else if (CurrentState == PromotionState.FINISHED)
    {
      PromotionFinishedEvent(PromoData.Type);
    }
  }

  // Starts a promotion timer
  private void StartCountdown(int durationSeconds)
  {
    // Only one countdown coroutine runs at a time; if it is already running, only SecondsRemaining
    // changes.
    SecondsRemaining = durationSeconds;
    if (!IsRunning) 
      TelmeVan.Core.Coroutiner.StartCoroutine(Countdown());
  }

  private System.Collections.IEnumerator Countdown()
  {
    IsRunning = true;
    // SecondsRemaining is recomputed from PromoData on each tick, so WaitForSeconds drift does not
    // accumulate. The loop ends once the value goes below zero. For example, a target of 10,000 s
    // at 10,001 s gives -1.
    while (SecondsRemaining >= 0) 
    {
      yield return new WaitForSeconds(1); 
      // Dispose clears IsRunning; the coroutine notices after its current wait and exits without
      // calling OnTimerElapsed.
      if (!IsRunning) yield break;
      SecondsRemaining = (int)((CurrentState == PromotionState.UPCOMING ? PromoData.StartTimeMS : PromoData.EndTimeMS) / 1000 - TimeUtils.PredictedRealTimeSecs());
    }
    // IsRunning is cleared before the transition so that the next state's StartCountdown can start
    // a new coroutine.
    IsRunning = false;
    OnTimerElapsed();
  }



  // An event handler for when the timer finishes
  private void OnTimerElapsed()
  {
    // Moving from UPCOMING to IN_PROGRESS starts a new countdown to EndTimeMS through OnEnter.
    switch (CurrentState) 
    {
      case PromotionState.UPCOMING:
        ChangeState(PromotionState.IN_PROGRESS);
        break;

      case PromotionState.IN_PROGRESS:
        ChangeState(PromotionState.FINISHED);
        break;

      case PromotionState.FINISHED:
        break;
    }
  }
  
  
  // Returns the current time as a millisecond.
  private long GetCurrentTimeMS()
  {
    // Seconds are scaled to milliseconds, so the result is always a whole number of seconds times
    // 1000.
    return TimeUtils.PredictedRealTimeSecs() * 1000;
  }
}
