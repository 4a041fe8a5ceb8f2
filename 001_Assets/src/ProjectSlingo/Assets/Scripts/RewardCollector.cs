/*
 * Awards a reward once: after the current spin finishes plus two seconds, or at once on a click,
 * hover, press or new spin. Every path runs through CollectReward, whose flags stop a second award
 * while the first coroutine is still waiting. Collection fires a PlayerStatsChangedEvent carrying
 * the reward type and this object.
 */
using UnityEngine;
using System.Collections;
using com.pellano.slingo.events;

public class RewardCollector : MonoBehaviour
{
	private bool isCollected;
	private bool isCollecting;
	public CollectRewardType rewardType;
	public BoxCollider collider;
	public string GameStateOrigin = "InitState";
	public bool isBonusRound;  //to check if this is bonus round or spin
	/// <summary>
	/// When set, a coin reward skips its one-second delay inside CollectReward.
	/// </summary>
	private bool clicked = false; // if clicked, don't wait for anytime to collect	
	public float value;
	public CoinAwardType CoinAwardType;

	void Start()
	{		
		if(collider != null)
		  collider.enabled = false;
		isCollected = false;
		isCollecting = false;
		clicked = false;
		EnableCollider ();
		StartCoroutine (WaitToCollect ());		
		EventDispatcher.AddListener(SlingoEventType.SPIN, OnSpinEvent);
	}
    void OnDisable() {
        EventDispatcher.RemoveListener(SlingoEventType.SPIN, OnSpinEvent);
    }
    void OnSpinEvent(IEvent e) {
        OnClick();
    }
	
	void OnClick()
	{
		if(!isCollected)
		{
			clicked = true;
			StartCoroutine(CollectReward());
		}
	}
	
	void OnHover(bool isOver)
	{		
		if(isOver && !isCollected)
		{
			clicked = true;
			StartCoroutine(CollectReward());
		}
	}

	void OnPress(bool isOver)
	{		
		if(isOver && !isCollected)
		{
			clicked = true;
			StartCoroutine(CollectReward());
		}
	}

	private void EnableCollider()
	{
		if (collider != null)
			collider.enabled = true;
	}
	
	IEnumerator WaitToCollect()
	{
		// Bonus rounds skip waiting for the reels and collect straight away.
		if (!isBonusRound && !clicked)
		{			
			yield return StartCoroutine(UIManager.instance.reelSetController.WaitSpinFinish());
			if (!isBonusRound) //Dont wait anymore if it is bonus round
			{
			  yield return new WaitForSeconds(2);
			}
		}
		StartCoroutine(CollectReward());
	}

	public void Collect()
	{
		clicked = true;
		StartCoroutine(CollectReward());
	}
	
	IEnumerator CollectReward()
	{		
		// This guard keeps overlapping triggers, such as a click during the automatic wait, from
		// awarding twice.
		if(isCollected || isCollecting)
		{			
			yield break;			
		}
		
		// Set before the first yield, so any trigger during the coin delay is turned away.
		isCollecting = true;
		
		if(rewardType == CollectRewardType.Coin)
		{
			if (!clicked && !isBonusRound)
			{ 
			   yield return new WaitForSeconds(1); //Wait for 1 second to let the coin anim to be shown
			}
			AudioManager.instance.Play ("GSKCoinExplosion");
		}
		
		EventDispatcher.TriggerEvent (new PlayerStatsChangedEvent(rewardType, gameObject));
			
		// Both flags are cleared only after the event fires, so every later call exits at the
		// guard.
		isCollected = true;
		isCollecting = false;
	}
}
