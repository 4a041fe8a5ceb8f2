/*
 * Hides cloud stages whose gates are already open and plays a cloud reveal when a gate unlocks.
 * Initialize runs on Start and again on each PLAYER_DATA_CHANGED event, deactivating every stage
 * whose gate the player has unlocked. On GATE_UNLOCKED, each active stage with the matching gate
 * id starts a coroutine that runs the stage's Reveal with the drag camera and then raises
 * CloudRevealedEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo.events;
using com.pellano.slingo.analytics;


public class CloudRevealController : MonoBehaviour 
{
	public StageCloudReveal[] stages;
	public UIDraggableCamera dragCamera;

	void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		foreach (StageCloudReveal stage in this.stages)
		{
			// Stages with no gate are never hidden here.
			if (stage.gate != null)
			{
				ServerGateData gateData = DataManager.Instance.GetCurrentPlayer().GetGateDataViaId(stage.gate.nodeId);
				// Missing server data counts as locked, so the stage stays visible.
				if (gateData != null && !gateData.locked)
				{
					stage.gameObject.SetActive(false);
				}
			}
		}
	}

	#region  EventListener
	void OnEnable()
	{
		EventDispatcher.AddListener(SlingoEventType.GATE_UNLOCKED, OnGateUnlock);
		EventDispatcher.AddListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
	}

	private void OnPlayerDataChanged(IEvent evt)
	{
		Initialize();
	}

	void OnDisable()
	{
		EventDispatcher.RemoveListener(SlingoEventType.GATE_UNLOCKED, OnGateUnlock);
		EventDispatcher.RemoveListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
	}
	#endregion

	void Update()
	{
	}

	void OnGateUnlock(IEvent e)
	{
		var gateEvent = e as GateUnlockedEvent;
		
		foreach (StageCloudReveal stage in this.stages)
		{
			
			// Skipping inactive stages keeps a reveal from replaying on clouds that are already
			// hidden.
			if (stage.gameObject.activeSelf && stage.gate.GetComponent<GateNode>().nodeId == gateEvent.gateId)
			{
				StartCoroutine(UnlockGate (stage, gateEvent.gateId));
			}
		}
	}
	
	
	IEnumerator UnlockGate(StageCloudReveal cloudGroup, string gateId)
	{		
		yield return StartCoroutine(cloudGroup.Reveal (dragCamera));
		
		
		// Raised only after Reveal has completed.
		EventDispatcher.TriggerEvent(new CloudRevealedEvent());
	}
}
