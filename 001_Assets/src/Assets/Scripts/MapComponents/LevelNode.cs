/*
 * Map node for a level, showing its lock state, number label and star ("Ringo") animation, and
 * opening the sign-in dialog on click. Initialize finds named children and hooks the button.
 * Configure checks the level exists in config, sets the label and calls OnNewLevelResult, which
 * also reruns on each PLAYER_DATA_CHANGED event. OnNewLevelResult decides the lock state from
 * server data or last-unlocked position, then reacts to DataManager's last result notification.
 * Node animation goes through ChangeState, which remembers the current trigger so repeats are
 * skipped.
 */
using UnityEngine;
using System.Collections;

using com.pellano.slingo.data;
using com.pellano.slingo.analytics;
using com.pellano.slingo.player;
using com.pellano.slingo.events;

public class LevelNode : MapNode 
{
	//Components
	private	UILabel levelNumber;
	private  GameObject levelLabel;
	private	Animator nodeAnimator;
	private	Animator ringoAnimator;
	private int numActiveRingos;

	/// <summary>
	/// The last trigger sent by ChangeState; it is null until the first change.
	/// </summary>
	string currentState { get; set; }

	//states
	private bool unlocked;
	/// <summary>
	/// Blocks repeat clicks from the moment OnClicked runs until OpenSignInDialog clears it.
	/// </summary>
	private bool busy;

	public override MapNodeType NodeType()
	{
		return MapNodeType.LEVEL;
	}

	#region Initialization
	// Get all necessary components
	public void Initialize(GameObject levelNode)
	{
		this.playerTokenTransform = transform.Find("PlayerTokenTransform");
		// These paths must exist under the node, or GetComponent or gameObject is called on null
		// and throws.
		nodeAnimator = levelNode.transform.Find("MapNodeAnimationParent").GetComponent<Animator>();
		ringoAnimator = levelNode.transform.Find("RingoAnimationParent").GetComponent<Animator>();
		levelLabel = levelNode.transform.Find("LevelNumber").gameObject;
		levelNumber = levelLabel.transform.GetComponent<UILabel>();
		// The label stays hidden until IsUnlocked is set to true.
		levelLabel.SetActive(false);
		nodeButton = levelNode.GetComponentInChildren<UIButton>();
		
		EventDelegate.Add (nodeButton.onClick, OnClicked);

		base.Initialize (levelNode);
	}

	protected override void Destroy()
	{
		if (initialized)
		{
			EventDelegate.Remove(nodeButton.onClick, OnClicked);
			
			
			playerTokenTransform = null;
			nodeAnimator = null;
			ringoAnimator = null;
			levelLabel = null;
			levelNumber = null;
			nodeButton = null;
		}
		
		base.Destroy ();
	}
	#endregion


	public override IEnumerator Configure ()
	{
		
		SlingoConfig slingoConfig = DataManager.Instance.GetSlingoConfig();
		// A level missing from config is left unconfigured, with no label text and no state set.
		if (slingoConfig == null || !slingoConfig.Levels.ContainsKey(nodeId))
		{
			Debug.LogWarning("Error in level " + nodeId + ". Is this one of the nodes with repeated ids?");
			yield break;
		}
		
		// Drops the first character of the id, so an id like "L12" shows "12".
		levelNumber.text = nodeId.Substring(1);
		
		OnNewLevelResult();

	}

	#region Life Cycle

	#endregion

	#region EventListener

	void OnEnable()
	{
		EventDispatcher.AddListener( SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged );
	}

	void OnDisable()
	{
		EventDispatcher.RemoveListener( SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged );
	}
	#endregion

	#region Event Callbacks

	public override void OnNewLevelResult ()
	{
		var dataManager = DataManager.Instance;
		var currentPlayer = dataManager.GetCurrentPlayer();
		// Bails out and reports through DrareVanManager when ObjectUtils.IsNull flags this node or
		// the player.
		if (ObjectUtils.IsNull(this))
		{
			DrareVanManager.Instance.ErrorEvent("level_node_error", "object's 'this' reference is null.");
			return;
		}
		if (ObjectUtils.IsNull(currentPlayer))
		{
			DrareVanManager.Instance.ErrorEvent("level_node_error", "levelnode.OnNewLevelResult() - current player is null.");
			return;
		}

		ServerLevelData serverLevelData = currentPlayer.GetLevelDataViaId( nodeId );
		LevelResultNotification notification = dataManager.lastResultNotification;

		// The names are swapped relative to their values: the first holds this node's index and
		// the second the last unlocked index. Only their equality is used, so the result is the
		// same.
		int lastUnlockedNodeIndex = dataManager.GetLevelIndexById (nodeId);
		int nodeIndex = dataManager.GetLastUnlockedLevelIndex ();

		bool isLastUnlockedNode = false;
		if (lastUnlockedNodeIndex == nodeIndex)
		{
			isLastUnlockedNode = true;
		}

		if (this.nodeAnimator != null)
		{
			// A node counts as unlocked if the server says so, or if it is the last unlocked level
			// even without a server record. Stars are set only when server data exists.
			if ((serverLevelData != null && !serverLevelData.locked) || isLastUnlockedNode)
			{
				IsUnlocked = true;
				if (serverLevelData != null)
				{
					SetRingos(currentPlayer, serverLevelData.maxStars);
				}
			}
			else
			{
				IsUnlocked = false;
			}
		}

		// NEW_HIGHSCORE replays the star animation only on the node whose id matches the result.
		// NEW_LEVEL selects the last unlocked node. Other types are ignored.
		if (notification != null)
		{
			switch(notification.type)
			{
			// Show that this level received rewards
			case ResultNotificationType.NEW_HIGHSCORE:
				if (serverLevelData != null && nodeId == notification.result.Id)
				{
					SetRingos(currentPlayer, serverLevelData.maxStars, true);
				}
				break;
			// Show that the next level was unlocked
			case ResultNotificationType.NEW_LEVEL:
				if (this.nodeAnimator != null)
				{
					if (isLastUnlockedNode)
					{
						MapManager.instance.SelectMapNode(nodeId);
					}
				}
				break;
			}
		}
	}

	protected override void OnClicked()
	{
		// Locked nodes ignore clicks.
		if (!IsUnlocked)
			return;
		
		if (!busy)
		{
			busy = true;

			AudioManager.instance.Play ("GSKLevelSelect");
			
			// Select node, open dialog
			MapManager.instance.SelectMapNode(nodeId, true);
		}
	}

	private void OnPlayerDataChanged( IEvent evt )
	{
		OnNewLevelResult();
	}
	#endregion

	private void SetRingos(Player player, int maxStars, bool animate = false)
	{
		if (this.ringoAnimator != null)
		{
			// Builds the trigger from the star count: 3 gives "Ringo3", or "Ringo3Anim" when
			// animated.
			this.ringoAnimator.StopPlayback();
			if (animate)
			{
				this.ringoAnimator.SetTrigger("Ringo" + maxStars + "Anim");
			}
			else 
			{
				this.ringoAnimator.SetTrigger("Ringo" + maxStars);
			}
		}
	}

	#region LevelNode States

	public void SelectNode(bool openDialog = false)
	{
		if (this.nodeAnimator != null)
		{
			ChangeState("Select");
		}

		// With openDialog set, this is the path that opens the sign-in dialog and later clears
		// busy.
		if (openDialog)
		{
			StartCoroutine(OpenSignInDialog());
		}
	}

	/// <summary>
	/// Each of these helpers pushes a character dialog of its own type for this level through
	/// PopupManager; the returned object is not kept.
	/// </summary>
	void OpenStartDialog()
	{
		GameObject charStartDialog = PopupManager.Instance.RequestPushDialog( DialogType.CHAR_START, this.nodeId );
	}

	 void OpenLeadDialog()
	{
		GameObject charLeadDialog = PopupManager.Instance.RequestPushDialog( DialogType.CHAR_LEAD, this.nodeId );
	}

	 void OpenFollowDialog()
	{
		GameObject charFollowDialog = PopupManager.Instance.RequestPushDialog( DialogType.CHAR_FOLLOW, this.nodeId );
	}

	 void OpenWinDialog()
	{
		GameObject charWinDialog = PopupManager.Instance.RequestPushDialog( DialogType.CHAR_WIN, this.nodeId  );
	}

	void OpenLoseDialog()
	{
		GameObject charLoseDialog = PopupManager.Instance.RequestPushDialog( DialogType.CHAR_LOSE, this.nodeId );
	}

	IEnumerator OpenSignInDialog()
	{
		// Waits 0.15 seconds before and after pushing the dialog, and clears busy only after the
		// second wait, so clicks in that window are ignored.
		yield return new WaitForSeconds(.15f);

		GameObject charSignInDialog = PopupManager.Instance.RequestPushDialog (DialogType.SIGNIN, this.nodeId);

		yield return new WaitForSeconds(.15f);
		
		busy = false;
		
		yield return null;
	}

	public void DeselectNode()
	{
		if (this.nodeAnimator != null)
		{
			ChangeState("Idle");
		}
	}
	#endregion

	#region LevelNode Renderer

	public bool IsUnlocked
	{
		get { return unlocked; }
		set
		{
			// Without an animator the setter does nothing, and unlocked keeps its old value.
			if (this.nodeAnimator == null)
				return;
			
			unlocked = value;
			if (unlocked)
			{
				// A node whose current state contains "Select" keeps it, so a refresh does not
				// drop the highlight back to Idle.
				if(string.IsNullOrEmpty(currentState) || currentState.IndexOf("Select") == -1)
				{
					ChangeState("Idle");
				}
				levelLabel.SetActive(true);
				
			}
			else
			{
				ChangeState("Disable");
				levelLabel.SetActive(false);
			}
		}
	}

	void ChangeState(string state)
	{
		// Repeating the current state is skipped, so a refresh does not restart the animation.
		if (state != currentState)
		{
			// reset the GameObject so the first frame doesn't start at the old frame when we change animation states
			this.nodeAnimator.gameObject.SetActive(false);
			this.nodeAnimator.gameObject.SetActive(true);
			
			// set animation state
			nodeAnimator.SetTrigger(state);
			
			currentState = state;
		}
	}
	#endregion
}
