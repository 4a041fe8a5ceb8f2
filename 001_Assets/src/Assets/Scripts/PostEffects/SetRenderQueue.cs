/*
 * Sets render queues on this object's shared materials once at start, from one value plus an
 * optional per-slot array.
 */
using UnityEngine;

[RequireComponent(typeof (Renderer))]
[AddComponentMenu ("Effects/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
	public int[] queues;
	
	public int queue = 1;
	
	protected void Start() {
		if (!GetComponent<Renderer>() || 
		    !GetComponent<Renderer>().sharedMaterial ||
		    queues == null)
			return;
		
		GetComponent<Renderer>().sharedMaterial.renderQueue = queue;
		// Runs after the single value, so a non-empty queues array overrides it on slot 0.
		for (int i = 0; i < queues.Length && i < GetComponent<Renderer>().sharedMaterials.Length; ++i)
			GetComponent<Renderer>().sharedMaterials[i].renderQueue = queues[i];
	}
}
