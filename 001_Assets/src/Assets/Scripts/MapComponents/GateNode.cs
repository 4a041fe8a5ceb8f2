/*
 * Map node for a gate, whose look follows the player's server gate data. Initialize finds the
 * components and hooks the click handler. Configure hides the Ringo unlock sign, waits for
 * DataManager, loads the gate config and sets the animation through OnNewLevelResult, which also
 * reruns on each PLAYER_DATA_CHANGED event. A GATE_UNLOCKED event for this node's id starts
 * UnlockGate, which focuses the camera, fades the sign and waits for the open animation. Clicks
 * are passed to MapManager.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;
using com.pellano.slingo.analytics;

using com.pellano.slingo.data;
using com.pellano.slingo.player;

using com.pellano.slingo.events;

public class GateNode : MapNode 
{
	/// <summary>
	/// Ringo unlock sign shows when player is within this amount of levels from the gate.
	/// </summary>
	private const int RINGO_UNLOCK_SIGN_SHOW_PROXIMITY = 10;

	//Data
	private GateData gateData;

	/// <summary>
	/// Offset passed to FocusOnObjectOffset when the camera centers on this gate during an unlock.
	/// </summary>
	public float unlockOffset = 0.6f;

	// Components
	private Animator GateAnimator;

	// Ringo unlocking
	private RingoUnlockSign RingoUnlockSign;
	/// <summary>
	/// Cost last fetched for this gate and passed to the sign.
	/// </summary>
	private int GateRingoUnlockCost;

	#region Initialization
	// Get all necessary components
	public void Initialize(GameObject gateNode)
	{
		// Transform.Find with a plain name searches only direct children, so PlayerTokenTransform
		// must be an immediate child.
		this.playerTokenTransform = transform.Find("PlayerTokenTransform");
		GateAnimator = gateNode.GetComponentInChildren<Animator>();
		nodeButton = gateNode.GetComponentInChildren<UIButton>();
		
		EventDelegate.Add (nodeButton.onClick, OnClicked);

		base.Initialize (gateNode);
	}

	protected override void Destroy()
	{
		// Only an initialized node unhooks its click handler and clears its references;
		// base.Destroy runs in either case.
		if (initialized)
		{
			EventDelegate.Remove(nodeButton.onClick, OnClicked);
			gateData = null;
			
			playerTokenTransform = null;
			GateAnimator = null;
			nodeButton = null;
		}
		
		base.Destroy ();
	}
	#endregion

	public override MapNodeType NodeType()
	{
		return MapNodeType.GATE;
	}

	public override IEnumerator Configure ()
	{	
		this.RingoUnlockSign = GetComponentInChildren<RingoUnlockSign>();
		// The sign starts hidden. GetComponentInChildren returns null when there is none, so this
		// line needs a RingoUnlockSign under the node.
		this.RingoUnlockSign.gameObject.SetActive(false);
		
		yield return StartCoroutine(DataManager.Instance.WaitInitialized());
		
		SlingoConfig slingoConfig = DataManager.Instance.GetSlingoConfig();
		// With no config, or no entry for this id, the coroutine ends here and the gate animation
		// is never set.
		if (slingoConfig == null || !slingoConfig.Gates.ContainsKey(nodeId))
		{
			yield break;
		}
		
		gateData = slingoConfig.Gates[nodeId];
		
		// A null entry is only logged, and OnNewLevelResult still runs because it reads server
		// data, not gateData.
		if (gateData == null)
		{
			Debug.Log("Error in getting gate data for: " + transform.name);
		}

		OnNewLevelResult();//Set Gate Animation
	}

	IEnumerator UnlockGate()
	{
		// Focus on the gate
		UIDraggableCamera dragCamera = MapManager.instance.DragCamera;
		if (dragCamera != null)
		{
			dragCamera.FocusOnObjectOffset(this.transform, this.unlockOffset);
			// Waits frame by frame until the camera stops moving, so the open animation plays on
			// screen.
			while (dragCamera.CheckIsFocusing())
			{
				yield return null;
			}
		}
		// Fade out the Ringo unlock sign
		if (RingoUnlockSign.gameObject.activeSelf)
		{
			UIPanel ringoUnlockSignPanel = RingoUnlockSign.GetComponent<UIPanel>();
			// Tweens the panel alpha to 0 over 0.25 seconds. It is not awaited, so it runs
			// alongside the gate animation.
			DOTween.To(() => ringoUnlockSignPanel.alpha, x => ringoUnlockSignPanel.alpha = x, 0, 0.25f);
		}
		
		//animate gate unlock
		AudioManager.instance.Play("GSKKeyGateUnlockGeneric");
		GateAnimator.SetTrigger("OpenAnim");
		// Holds the coroutine until the animator's GateOpenAnim state has finished.
		yield return StartCoroutine(AnimatorExtensions.WaitAnimatorFinish (GateAnimator, "Base Layer.GateOpenAnim"));

		yield return null;
	}

	#region EventListener
	void OnEnable()
	{
		EventDispatcher.AddListener (SlingoEventType.GATE_UNLOCKED, OnUnlockGateEvent);
		EventDispatcher.AddListener( SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged );
	}

	void OnDisable()
	{
		EventDispatcher.RemoveListener (SlingoEventType.GATE_UNLOCKED, OnUnlockGateEvent);
		EventDispatcher.RemoveListener( SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged );
	}	

	void OnUnlockGateEvent(IEvent e)
	{
		var gateEvent = e as GateUnlockedEvent;

		// Every gate gets the event; only the one whose nodeId matches animates.
		if (gateEvent.gateId == nodeId)
		{
			StartCoroutine (UnlockGate());
		}
	}
	#endregion


	protected override void OnClicked()
	{
		MapManager.instance.DetermineIfGateUnlockDialogShouldShow (nodeId);
	}

	#region Event Callbacks
	void OnPlayerDataChanged( IEvent evt )
	{
		OnNewLevelResult ();
	}
	#endregion


	public override void OnNewLevelResult ()
	{
		Player player = DataManager.Instance.GetCurrentPlayer ();
		ServerGateData serverGateData = player.GetGateDataViaId (nodeId);
		// A gate with no server record counts as closed.
		bool isGateOpen = (serverGateData != null && !serverGateData.locked);

		//Gate animation
		if (this.GateAnimator != null)
		{
			if (isGateOpen)
			{
				GateAnimator.SetTrigger("Open");
			}
			else
			{
				// Check gate unlock status
				int lastUnlockedNodeIndex = DataManager.Instance.GetLastUnlockedLevelIndex();
				int nodeIndex = DataManager.Instance.GetLevelIndexById(nodeId);
				
				// Highlight node
				if (nodeIndex == lastUnlockedNodeIndex)
				{
					// Highlights the gate when it sits at the last unlocked level index.
					GateAnimator.SetTrigger("Selected");
				}
				
				// Begin Ringo unlock configuration
				int levelsToNextGate = nodeIndex - lastUnlockedNodeIndex;
				ConfigureRingoUnlocking(levelsToNextGate, player.Ringos);
			}
		}
	}
	void ConfigureRingoUnlocking(int levelsToNextGate, int playerRingos)
	{
		bool showRingoUnlockSign = false;
		
		// Check if this gate can be unlocked
		if (MapManager.instance.IsRingoGateUnlockingEnabled (nodeId))
		{
			// Check if we're close enough to the gate to show the unlock sign
			showRingoUnlockSign = levelsToNextGate <= GateNode.RINGO_UNLOCK_SIGN_SHOW_PROXIMITY && levelsToNextGate >= 0;
			
			if (showRingoUnlockSign)
			{
				this.GateRingoUnlockCost = DataManager.Instance.GetCurrentPlayer().GetGateRingoUnlockCost(nodeId);
				this.RingoUnlockSign.Initialize(playerRingos, this.GateRingoUnlockCost);
			}
			
		}
	}
}
