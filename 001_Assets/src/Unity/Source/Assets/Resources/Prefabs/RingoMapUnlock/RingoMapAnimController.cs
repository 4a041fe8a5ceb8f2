/*
 * Starts the UISpriteAnimation on every object in ringosArray, all at once.
 */
using UnityEngine;

public class RingoMapAnimController : MonoBehaviour {
	public GameObject[] ringosArray;

	public void AnimateRingos() {

		foreach(GameObject RingoObject in ringosArray) {
			RingoObject.GetComponent<UISpriteAnimation>().Play();
		}
	}
}
