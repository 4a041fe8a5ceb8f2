/*
 * Stands in for a prefab, with a placeholder sprite shown in the editor. At play time Awake hides
 * the placeholder and clears any children made in the editor. The prefab is then instantiated once
 * under this transform, either lazily through Instance or at Awake when AutoLoad is set.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour {
	public GameObject Prefab;
	public UISprite TempSprite;
	public bool AutoLoad;
	
	private GameObject PrefabInstance;
	
	void Awake() {	
		if(TempSprite != null) {
			TempSprite.enabled = false;			
		}
		
	
		// Remove all prefabs that are instantiated in the editor
		if(transform.childCount > 0) {
			// Destroy takes effect at the end of the frame, so removing children while iterating
			// them does not disturb the loop.
			foreach(Transform t in transform) {
				Destroy(t.gameObject);	
			}
		}

		if(AutoLoad) {
			// The getter is read only to trigger its creation of the instance.
			GameObject instance = Instance;
		}
	}
	
	
	void OnDestroy() {
		if(PrefabInstance != null) {
			Destroy(PrefabInstance);
		}
	}
	
	
	public GameObject Instance {
		get {
			// Outside play mode the getter creates nothing.
			if(Application.isPlaying == true) {
				if(PrefabInstance == null && Prefab != null) {
					// Create Instance
					PrefabInstance = GameObject.Instantiate<GameObject>(Prefab);
					PrefabInstance.transform.parent = transform;
					PrefabInstance.transform.localPosition = Vector3.zero;
					PrefabInstance.transform.localScale = Vector3.one;
					
					if(TempSprite != null) {
						UISprite PrefabSprite = PrefabInstance.GetComponent<UISprite>();
						
						if(PrefabSprite != null) {
							// The new sprite takes the placeholder's draw depth, so it layers
							// where the placeholder did.
							PrefabSprite.depth = TempSprite.depth;
						}
						
						Destroy(TempSprite.gameObject);
						TempSprite = null;
					}
				}
			}
			
			return PrefabInstance;			
		}
	}
	

	public T GetComponentOfInstance<T>() where T : Component {
		if(PrefabInstance == null) {
			GameObject instance = Instance;
		}
		return PrefabInstance.GetComponent<T>();
	}
}
