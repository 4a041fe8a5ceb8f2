/*
 * Clears the clouds over a map stage with a staggered animation. Awake collects every object named
 * "CloudAnim" under this one, and Start orders them nearest-first from the gate. The Reveal
 * coroutine restarts each cloud's fade and scale tweens one after another, then hides the whole
 * object.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public class StageCloudReveal : MonoBehaviour {
	public List<GameObject> clouds;
	public GateNode gate;

	private void Awake () {
		FindClouds (transform, "CloudAnim", clouds);
	}

	/// <summary>
	/// Depth-first search that stops descending at a match, so a "CloudAnim" nested inside another
	/// one is not added.
	/// </summary>
	private void FindClouds (Transform parent, string name, List<GameObject> list) {
		if (parent.name.Equals(name)) {
			list.Add (parent.gameObject);
			return;
		}

		foreach(Transform child in parent) {
			FindClouds(child, name, list);
		}
	}

	void Start() {
		clouds.Sort (CompareCondition);
	}

	/// <summary>
	/// Press input on the drag camera is blocked while the clouds start, and the reveal first waits
	/// for any camera focus move to finish. Example: five clouds start over 0.4 seconds, input
	/// returns at 0.5 seconds, and the object is hidden 2 seconds after that.
	/// </summary>
	public IEnumerator Reveal(UIDraggableCamera DragCamera)  {
		DragCamera.IgnorePressInput = true;
		while (DragCamera.CheckIsFocusing()) {
			yield return null;
		}

		AudioManager.instance.Play("GSKMapCloudDisperse");
            
		foreach (GameObject cloud in clouds) {
			Transform childCloud = cloud.transform.Find ("MapCloud");
			Transform childCloudBurst = cloud.transform.Find ("MapCloudBurst");

			// Play HOTween animations associated with the child MapCloud Object.
			if (childCloud != null) {
				HOTweenComponent hot = childCloud.gameObject.GetComponent<HOTweenComponent>();
				if (hot != null && hot.generatedTweeners != null) {
					Tweener alphaTween = hot.generatedTweeners.Find(t => t.id == "MapCloudAlpha");
                        
					Tweener burstTween = hot.generatedTweeners.Find(t => t.id == "MapCloudScale");
					if(alphaTween != null) alphaTween.Restart();
					if(burstTween != null) burstTween.Restart();
				}
			}
                
			// Child 'burst' animations.
			if (childCloudBurst != null) {
				HOTweenComponent burst = childCloudBurst.gameObject.GetComponent<HOTweenComponent>();
				if(burst.generatedTweeners != null) {
					Tweener alphaTween = burst.generatedTweeners.Find(t => t.id == "MapCloudBurstAlpha");
					Tweener burstTween = burst.generatedTweeners.Find(t => t.id == "MapCloudBurstScale");
					if(alphaTween != null) alphaTween.Restart();
					if(burstTween != null) burstTween.Restart();
				}
			}

			yield return new WaitForSeconds(0.1f);	
		}
		DragCamera.IgnorePressInput = false;

		yield return new WaitForSeconds(2f);

		gameObject.SetActive (false);
	}

	/// <summary>
	/// Compares squared distances from each cloud's parent to the gate. This keeps the same order
	/// as true distances without a square root, so the cloud nearest the gate dissolves first.
	/// </summary>
	public int CompareCondition( GameObject x, GameObject y ) {
		var direction = x.transform.parent.position - gate.transform.position;
		float distance = direction.sqrMagnitude;

		var direction2 = y.transform.parent.position - gate.transform.position;
		float distance2 = direction2.sqrMagnitude;

		return distance.CompareTo(distance2);
	}
}
