/*
 * Base behaviour for a map node: Start registers the node with MapManager under an id no other
 * node holds, then starts the Configure coroutine, which subclasses override along with the empty
 * hooks.
 */
using System.Collections;
using UnityEngine;

public abstract class MapNode : MonoBehaviour
{
	public string nodeId;
	protected bool initialized;
	protected UIButton nodeButton;
	public Transform playerTokenTransform { get; set; }

	public virtual void OnNewLevelResult()
	{
	}
	
	protected virtual void OnClicked()
	{
		
	}
	
	public abstract MapNodeType NodeType();
	
	public virtual IEnumerator Configure()
	{
		yield break;
	}

	private void Start()
	{
		bool idChanged = false;
		// Appends underscores until the id is free, so "L3" becomes "L3_" when "L3" is taken;
		// AddMapNode's Dictionary.Add would otherwise throw.
		while(MapManager.instance.ContainsMapNode(nodeId)) {
			idChanged = true;
			nodeId += "_";
		}
		if(idChanged) {
			Debug.LogWarning("Node id changed to avoid conflict: " + nodeId);
		}
		MapManager.instance.AddMapNode(nodeId, this);
		StartCoroutine(Configure());
	}
	
	private void OnDestroy()
	{
		Destroy();
	}

	public UIButton GetNodeButton()
	{
		return nodeButton;
	}

	public void Initialize(GameObject mapNode)
	{
		initialized = true;
	}
	
	protected virtual void Destroy()
	{
		
	}
}
