using System.Collections;
using UnityEngine;

/// <summary>A manager the boot scene instantiates (SceneManager.managerPrefabs); it lives across scenes.</summary>
public abstract class BaseManager : MonoBehaviour 
{
	protected bool isInitialized;

	public abstract IEnumerator Initialize();

	public bool IsInitialized() {
		return isInitialized;
	}
}
