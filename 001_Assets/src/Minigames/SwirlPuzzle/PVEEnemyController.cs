/*
 * Finds the SpriteLoader on Start and forwards each state change to it as the enum's name.
 */
using UnityEngine;

public class PVEEnemyController : MonoBehaviour
{
	protected SpriteLoader spriteLoader;

	#region Mono Messages
	protected virtual void Start ()
	{
		spriteLoader = gameObject.GetComponent<SpriteLoader>();
	}
	#endregion

	public virtual void ChangeState (PVEEnemyState state)
	{
		spriteLoader.OnChangeState(state.ToString());
	}
}
