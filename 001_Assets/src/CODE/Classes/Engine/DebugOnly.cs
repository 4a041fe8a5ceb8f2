/*
 * Hides its object and disables itself on the first Start.
 */
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using UnityEngine;

public class DebugOnly : MonoBehaviour {
	
	void Start () {
		gameObject.SetActive ( false );
		enabled = false;
	}
	
}
