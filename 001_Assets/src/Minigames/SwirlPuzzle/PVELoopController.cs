/*
 * Drives automatic play for PVEManager until enemy progress reaches 1. Each round spins once, then
 * daubs one cell at a time while a reel item can still be used, cascading whenever the daub left
 * slingo cells waiting.
 */
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.game;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using UnityEngine;

public class PVELoopController : MonoBehaviour
{
	public void Play()
	{
		StartCoroutine(PlayCoroutine());
	}

	IEnumerator PlayCoroutine()
	{
		PVEManager pveManager = PVEManager.Instance;
		
		while (PVEManager.Instance.GetEnemyProgress() < 1.0f)
		{
			pveManager.Spin();
			while (pveManager.reelSetController.HasUseableReelItem())
			{
				yield return StartCoroutine(pveManager.DaubOne());
				if (pveManager.HasSlingoCells())
				{
					yield return StartCoroutine(pveManager.Cascade());
				}
			}
			// Yields one frame per round, so a spin that leaves nothing to daub does not lock the
			// frame.
			yield return null;
		}
	}
}
