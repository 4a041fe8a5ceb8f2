/*
 * Game-screen icon for the minigame blocker, built from a prefab with one child per visual state,
 * where SetState shows only the matching child. The icon starts DISABLED. While the state machine
 * is in SpinState, it forces DISABLED instead of passing the change to the base class, unless the
 * powerup is active. Beginning the powerup plays a sound and waits on the Active animation. Ending
 * it drops the state-change listeners once no instances remain.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;

public class MinigameBlockerItem : PowerupIconGame
{		
	const string activeIconPrefabPath = "Prefabs/Powerups/MinigameProtectionIcon";
	
	GameObject Icon;
	Transform activeIcon;
	Transform disabledIcon;
	Transform idleIcon;
	Transform inactiveIcon;
	Transform pressedIcon;
	
	Animator activeIconAnim;
	
	protected override void OnStart ()
	{		
		Icon = (GameObject)Instantiate(Resources.Load(activeIconPrefabPath));
		Icon.transform.parent = transform;
		Icon.transform.position = PowerupSprite.transform.position;
		Icon.transform.localScale = Vector3.one;
		
		activeIcon = Icon.transform.FindChild("Active");
		disabledIcon = Icon.transform.FindChild("Disabled");
		idleIcon = Icon.transform.FindChild("Idle");
		inactiveIcon = Icon.transform.FindChild("Inactive");
		pressedIcon = Icon.transform.FindChild("Pressed");
		
		activeIconAnim = activeIcon.GetComponent<Animator>();
		
		PowerupSprite.gameObject.SetActive(false);

		// Runs before base.OnStart so the icon starts disabled; it calls this class's SetState,
		// which needs the child lookups above.
		SetState(PowerupIconGameState.DISABLED);

		base.OnStart ();
	}
	
	public override void Destroy ()
	{
		RemoveStateChangeListeners();
		base.Destroy ();
	}
	
	protected override void DeactivateIcons()
	{
		activeIcon.gameObject.SetActive(false);
		disabledIcon.gameObject.SetActive(false);
		idleIcon.gameObject.SetActive(false);
		inactiveIcon.gameObject.SetActive(false);
		pressedIcon.gameObject.SetActive(false);
	}

	protected override void SetState(PowerupIconGameState newIconType)
	{
		DeactivateIcons();
		
		Transform iconTransform = null;
		switch(newIconType)
		{
		case PowerupIconGameState.DISABLED:
			iconTransform = disabledIcon;
			break;
		case PowerupIconGameState.IDLE:
			iconTransform = idleIcon;
			break;
		case PowerupIconGameState.ACTIVE_CLICKABLE:
		case PowerupIconGameState.ACTIVE_NON_CLICKABLE:
			iconTransform = activeIcon;
			break;
		case PowerupIconGameState.ACTIVE_NON_CLICKABLE_DISABLED:
			iconTransform = inactiveIcon;
			break;
		}
		
		if(iconTransform)
		{
			iconTransform.gameObject.SetActive(true);
		}
		
		base.SetState (newIconType);
	}

	protected override void OnSlingoStateChanged (com.pellano.slingo.events.IEvent evt)
	{
		string curr_state = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
		
		// deny being enabled during these states
		var black_listed_states = new Dictionary<string, int>(){
			{"SpinState", 0}
		};
		int black_list;
		// A null state id skips the lookup, since TryGetValue throws on a null key, and goes to
		// the base handler.
		if ((curr_state != null)
			&& black_listed_states.TryGetValue(curr_state, out black_list))
		{
			// If the powerup is active, a change into SpinState does nothing at all, neither
			// disabling nor reaching the base handler.
			if (black_list == 0)
			{
				// kill the enable as soon as it's triggered
				if (!powerup.isActive())
				{					
					SetState(PowerupIconGameState.DISABLED);
				}
			} 
		} 
		else 
		{ // all other states
			base.OnSlingoStateChanged(evt);
		}
	}
				
	public override void OnPowerupBegin (Powerup powerup)
	{
		SetState(PowerupIconGameState.DISABLED);
		base.OnPowerupBegin(powerup);		
		AudioManager.instance.Play("GSKPwrupShieldSelect");
		StartCoroutine(WaitForActive());
	}
	
	public override void OnPowerupEnd (Powerup powerup)
	{
		// Listeners stay while instances remain, so the icon keeps reacting to state changes for
		// the next use.
		if (this.powerup.InstanceCount == 0) {
			RemoveStateChangeListeners();
		}
		
		base.OnPowerupEnd (powerup);
	}
	
	IEnumerator WaitForActive()
	{
		yield return StartCoroutine(activeIconAnim.WaitAnimatorFinish("Base Layer.Active"));
	}
	
	void OnPress(bool isDown)
	{
		// A release while the Pressed art is showing returns to IDLE; a press on the idle art is
		// ignored.
		if (idleIcon.gameObject.activeSelf && isDown == true)  {
			// clicked on - do nothing
		} else if(pressedIcon.gameObject.activeSelf && !isDown) {	
			// mouse up just released it
			SetState(PowerupIconGameState.IDLE);
		}
	}
}
