/*
 * Turns Animator state-machine callbacks into parameterless C# events that other code can
 * subscribe to. Each override calls the base method, then raises its matching event if anyone is
 * subscribed. The animator, state info and layer arguments are not passed on. OnDisable clears all
 * seven events and drops every subscriber, including handlers added by
 * AnimatorExtensions.PlayDefault.
 */
using TelmeVan.Debugging;
using UnityEngine;

public class BaseStateMachineBehaviour : StateMachineBehaviour
{
    // ---Public properties-------------------------------------

    public delegate void StateEventHandler();

    // ---Event handlers----------------------------------------
    // 
    public override void OnStateMachineEnter( Animator animator, int stateMachinePathHash )
    {
        base.OnStateMachineEnter( animator, stateMachinePathHash );

		if( OnStateMachineEntered != null )
			OnStateMachineEntered();
    }

    //
    public override void OnStateMachineExit( Animator animator, int stateMachinePathHash )
    {
        base.OnStateMachineExit( animator, stateMachinePathHash );

        if( OnStateMachineExited != null )
			OnStateMachineExited();
    }

    //
    public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        base.OnStateEnter( animator, stateInfo, layerIndex );

        if( OnStateEntered != null )
            OnStateEntered();
    }

    //
    public override void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        base.OnStateExit( animator, stateInfo, layerIndex );

        // The event carries no arguments, so a subscriber cannot tell which of the states this
        // behaviour is attached to has exited.
        if( OnStateExited != null )
            OnStateExited();
    }

    //
    public override void OnStateIK( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        base.OnStateIK( animator, stateInfo, layerIndex );
        
        // Unity calls OnStateIK only for layers with IK Pass enabled, so this event stays silent
        // otherwise.
        if( OnStateIKed != null )
            OnStateIKed();
    }

    //
    public override void OnStateMove( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        base.OnStateMove( animator, stateInfo, layerIndex );

        if(OnStateMoved != null)
            OnStateMoved();
    }
	
	//
    public override void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        // This fires every frame while a state is active, so its handlers run per frame.
        base.OnStateUpdate( animator, stateInfo, layerIndex );

        if(OnStateUpdated != null)
            OnStateUpdated();
    }

	// ---Event handlers-----------------------------------
	//
	public void OnDisable()
	{
		// Assigning null is possible only inside the class and wipes all handlers at once; outside
		// code can only add or remove its own.
		OnStateMachineEntered = null;
		OnStateMachineExited = null;
		OnStateEntered = null;
		OnStateExited = null;
		OnStateIKed = null;
		OnStateMoved = null;
		OnStateUpdated = null;
	}

    // ---Public properties-------------------------------------
    public event StateEventHandler OnStateMachineEntered;
    public event StateEventHandler OnStateMachineExited;
    
    public event StateEventHandler OnStateEntered;
    public event StateEventHandler OnStateExited;
    
    public event StateEventHandler OnStateIKed;
    
    public event StateEventHandler OnStateMoved;
    
    public event StateEventHandler OnStateUpdated;
}
