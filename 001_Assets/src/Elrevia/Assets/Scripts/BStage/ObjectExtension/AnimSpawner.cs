/*
 * Spawns a one-shot animation from a PathologicalGames pool and returns it to the pool when done.
 * SpawnAnim places the instance and attaches a new AnimSpawner. Its Initialize waits for the
 * UISpriteAnimation to finish, or 1.5 seconds when there is none. It then runs the callback and,
 * if auto-despawn is on, despawns after despawnDelay.
 */
using UnityEngine;
using PathologicalGames;
using com.pellano.elrevia.analytics;
using TelmeVan.Core;
using com.pellano.slingo.events;

using TelmeVan.Development;

public class AnimSpawner : MonoBehaviour
{
    // ---Public properties-------------------------------------
    public delegate void AnimCallback();

    public float despawnDelay = 0.1f;

    // ---Private properties------------------------------------
    private SpawnPool _pool;
    private AnimCallback _callback;
    private bool _isAutoDespawn = false;

	/// <summary>
	/// Guards DespawnAnim so the same transform is never handed back to the pool twice by this
	/// component.
	/// </summary>
	private bool _isDespawned = false;

    // ---Public functions--------------------------------------
    //
    public static Transform SpawnAnim( SpawnPool pool, Transform prefab, Transform parent, Vector3 position, AnimCallback callback = null, bool isAutoDespawn = true )
    {
        Transform anim = pool.Spawn( prefab );

        anim.parent = parent;
        anim.localScale = Vector3.one;
        // Position is set after parenting and in world space, so the parent's placement does not
        // offset it; scale is local and reset to one.
        anim.position = position;

        anim.gameObject.SetActive( true );

        AnimSpawner spawner = anim.gameObject.AddComponent<AnimSpawner>();
        spawner.Initialize( pool, callback, isAutoDespawn );
		return anim;
    }


    // ---Private functions-------------------------------------
    //
    private void DespawnAnim()
    {
        if(!_isDespawned)
		{
        	_pool.Despawn( transform );

	        _isDespawned = true;
		}
    }

    // ---Public functions--------------------------------------
    //
    public void Initialize( SpawnPool pool, AnimCallback callback, bool isAutoDespawn )
    {
        _pool = pool;
        _callback = callback;
        _isAutoDespawn = isAutoDespawn;

        UISpriteAnimation anim = GetComponent<UISpriteAnimation>();

        if(anim != null)
        {
            StartCoroutine( anim.PlayWithCallback( OnAnimCompleted ) );
        }
        else
        {
            // Invoke finds methods by name, so renaming OnAnimCompleted or DespawnAnim breaks
            // these calls without a compile error.
            Invoke( "OnAnimCompleted", 1.5f );      
        }
    }

    // ---Private functions-------------------------------------
    //
    private void OnAnimCompleted()
    {
        // The callback runs before despawn is scheduled, while the object is still active.
        if( _callback != null )
            _callback();
        
        if( _isAutoDespawn )
		{
            // With the default despawnDelay of 0.1, the object returns to the pool 0.1 seconds
            // after completion.
            Invoke( "DespawnAnim", despawnDelay );
		}
    }
}
