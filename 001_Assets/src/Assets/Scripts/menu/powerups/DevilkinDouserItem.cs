/*
 * Game-screen icon for the Devilkin Douser that replaces the stock sprite with a prefab holding
 * one child per visual state. OnStart loads the prefab, finds its Active, Disabled, Idle, Inactive
 * and Pressed children and hides the stock sprite. SetState then shows only the child for the new
 * state before the base class handles it. When the powerup begins, the icon plays a sound, hides
 * its counter, listens for splashes and switches to DISABLED once the booster animation ends.
 */
using System.Collections;

using UnityEngine;

using com.pellano.slingo.data.powerups;
using com.pellano.slingo.events;

public class DevilkinDouserItem : PowerupIconGame
{		
	const string activeIconPrefabPath = "Prefabs/Powerups/DevilkinDouserIcon";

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
		
		// The child names must match the prefab; FindChild returns null for a missing child, and
		// the later SetActive calls would then throw.
		activeIcon = Icon.transform.FindChild("Active");
		disabledIcon = Icon.transform.FindChild("Disabled");
		idleIcon = Icon.transform.FindChild("Idle");
		inactiveIcon = Icon.transform.FindChild("Inactive");
		pressedIcon = Icon.transform.FindChild("Pressed");
		
		activeIconAnim = activeIcon.GetComponent<Animator>();
		
		PowerupSprite.gameObject.SetActive(false);
		
		hasExternalIcon = true;
		
		base.OnStart ();
	}
	
	public override void OnPowerupBegin (Powerup powerup)
	{
		base.OnPowerupBegin (powerup);
		
		AudioManager.instance.Play("GSKPwrupDevilkinSelect");
		
		HideInstanceCounter();
		EventDispatcher.AddListener(SlingoEventType.DEVILKIN_DOUSER_SPLASH, OnSplash);
		StartCoroutine(WaitForActive());
	}
	
	public override void OnPowerupEnd (Powerup powerup)
	{
		EventDispatcher.RemoveListener(SlingoEventType.DEVILKIN_DOUSER_SPLASH, OnSplash);
		base.OnPowerupEnd (powerup);
	}
	
	private void OnSplash(IEvent e)
	{
		// Each splash only updates the display through FakeChargeConsumed; the powerup itself
		// consumed its instance once, in Begin.
		FakeChargeConsumed();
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
		// Both active states share the Active art; any state not listed leaves iconTransform null
		// and all five children hidden.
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
	
	IEnumerator WaitForActive()
	{
		// Waits for the named animator state to finish before disabling, so the booster animation
		// plays through.
		yield return StartCoroutine(activeIconAnim.WaitAnimatorFinish("Base Layer.DevilkinDouserBooster"));
		SetState(PowerupIconGameState.DISABLED);
	}
	
	void OnPress(bool isDown)
	{
		// A release while the Pressed art is showing returns the icon to IDLE; a press on the idle
		// art does nothing.
		if(idleIcon.gameObject.activeSelf && isDown == true)
		{	// clicked on
			
		}
		else if(pressedIcon.gameObject.activeSelf && !isDown)
		{	// just released
			SetState(PowerupIconGameState.IDLE);
		}
	}
}
