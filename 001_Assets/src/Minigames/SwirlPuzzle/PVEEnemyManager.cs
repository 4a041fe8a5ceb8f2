/*
 * Shows one of three enemy objects and keeps its mood cycling. Configure activates only the chosen
 * enemy, stores its controller, and starts a loop that alternates states.
 */
using System.Collections;
using UnityEngine;

public class PVEEnemyManager : MonoBehaviour
{
	public GameObject devil;
	public GameObject king;
	public GameObject devilkin;

	public PVEEnemyController EnemyController { get; private set; }

	#region Mono Messages
	void Update ()
	{
	
	}
	#endregion

	public void Configure(PVEEnemyType enemy)
	{
		switch(enemy)
		{
		case PVEEnemyType.DEVIL:
			king.SetActive(false);
			devilkin.SetActive(false);
			devil.SetActive(true);
			// The controller is looked up in the children of the chosen object, so SetState needs
			// Configure to have run first.
			EnemyController = devil.GetComponentInChildren<PVEEnemyController>();
			break;
		case PVEEnemyType.KING:
			devil.SetActive(false);
			devilkin.SetActive(false);
			king.SetActive(true);
			EnemyController = king.GetComponentInChildren<PVEEnemyController>();
			break;
		case PVEEnemyType.DEVILKIN:
			king.SetActive(false);
			devil.SetActive(false);
			devilkin.SetActive(true);
			EnemyController = devilkin.GetComponentInChildren<PVEEnemyController>();
			break;
		}

		// Each call starts another copy of the mood loop.
		StartCoroutine(AutoChangeMoodCoroutine());
	}

	public void SetState(PVEEnemyState state)
	{
		EnemyController.ChangeState (state);
	}

	/// <summary>
	/// Loops without end: 5 s, then ANGRY; 5 s, then HAPPY; and repeat. It stops only when the
	/// component or its object stops coroutines.
	/// </summary>
	IEnumerator AutoChangeMoodCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(5.0f);
			SetState(PVEEnemyState.ANGRY);
			yield return new WaitForSeconds(5.0f);
			SetState(PVEEnemyState.HAPPY);
		}
	}
}
