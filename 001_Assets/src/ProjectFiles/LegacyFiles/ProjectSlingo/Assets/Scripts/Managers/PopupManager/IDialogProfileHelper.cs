/*
 * Hooks for a dialog: set up its object from a prefab, destroy it, give its priority.
 */
using UnityEngine;

public interface IDialogProfileHelper {
	void Initialize(Object prefab, GameObject go);
	void Destroy(GameObject go);
	int GetPriority();
}
