/*
 * A rocket that flies from the powerup icon to a matrix cell and reports the hit. Initialize
 * parents it under the UI panel at the source point. Launch tweens it linearly onto the target
 * cell item, while Update turns it to face the way it moves. When the tween completes, it
 * explodes, fires a FireworkCollisionEvent that carries itself, and destroys its GameObject once
 * the explosion's particle system stops.
 */
namespace com.pellano.slingo.data.powerups
{
	using System.Collections;
	
	using UnityEngine;
	using Holoville.HOTween;

	using com.pellano.slingo.engine.game;
	using com.pellano.slingo.events;

	public class FireworksProjectile : MonoBehaviour 
	{
		/// <summary>
		/// Position at the end of the previous frame; Update subtracts it to get the direction of
		/// travel.
		/// </summary>
		private Vector3 lastPos;
		
		/// <summary>
		/// Target set by Launch; collision listeners read it from the event to learn which grid
		/// square to daub.
		/// </summary>
		public Cell Cell;
	
	    public static string ProjectilePrefabPath = "Prefabs/Powerups/FireworksPowerUp";
		
	    public GameObject explosionAnim;
	    public GameObject rocketAnim;
	    public GameObject tailAnim;

	    private void OnDestroy()
	    {
		    Cell = null;
		    explosionAnim = null;
		    rocketAnim = null;
		    tailAnim = null;
	    }
		
		public void Initialize(UIPanel canvas, Vector3 sourcePoint)
		{
			gameObject.transform.parent = canvas.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			
			gameObject.transform.position = sourcePoint;
			
			lastPos = gameObject.gameObject.transform.position;

			AudioManager.instance.Play ("GSKFireworkLaunches");
		}
		
		void Update()
		{
			var _currPos = gameObject.gameObject.transform.position - this.lastPos;
			if (_currPos != Vector3.zero)
			{
				// Atan2 gives the heading from the +x axis, and subtracting 90 degrees lines the
				// sprite's up axis with the motion, e.g. moving right (1,0) gives 0 - 90 = -90
				// degrees.
				float _z = Mathf.Atan2( _currPos.y, _currPos.x) * Mathf.Rad2Deg - 90.0f;
				gameObject.transform.rotation = Quaternion.AngleAxis(_z, Vector3.forward);
			}
			
			this.lastPos = gameObject.gameObject.transform.position;
		}
		
	    public void Hide()
	    {
			rocketAnim.SetActive(false);
			tailAnim.SetActive(false);
			explosionAnim.SetActive(false);
	    }
	
		public void Launch(Cell cell)
		{	
		        Cell = cell;
		        Vector2 cellLoc = new Vector2(cell.coordinates.x, cell.coordinates.y);
			
		        CellItem cellItem = UIManager.instance.matrixController.GetCellItemFromGridPosition(cellLoc);
		        float targetPositionX = 
		                cellItem.transform.position.x - gameObject.gameObject.transform.position.x;
		
		        // The y difference has the opposite sign to x, which does not change the distance
		        // since both are squared.
		        float targetPositionY = 
					gameObject.gameObject.transform.position.y - cellItem.transform.position.y;
			
			float distanceToTravel = Mathf.Sqrt(targetPositionY * targetPositionY + targetPositionX * targetPositionX);	

			float speed = 1.85f;
			// Duration scales with distance so the speed stays constant: a 3.7 unit trip takes 3.7
			// / 1.85 = 2 seconds.
			float duration = distanceToTravel/speed;

			var tweenParams = new TweenParms();
			       tweenParams.Prop("position", cellItem.transform.position);
			       tweenParams.OnComplete(OnHit);
			       tweenParams.Ease(EaseType.Linear);
			
			HOTween.To(transform, duration, tweenParams);
			
			rocketAnim.SetActive(true);
			tailAnim.SetActive(true);
		}
		
		private void OnHit()
		{
			PlayExplosion();
			
			EventDispatcher.TriggerEvent(new FireworkCollisionEvent(this));
		}
		        
		private void PlayExplosion()
		{
			AudioManager.instance.Play ("GSKFireworkExplo"); // explosion! 
			
			explosionAnim.SetActive(true);
			StartCoroutine(HideRocketAfterExplosionStarts());
			StartCoroutine(DestroyProjectileAfterExplosion());
		}

		private IEnumerator HideRocketAfterExplosionStarts()
		{
			// Hides the rocket and tail a frame or so after the explosion is switched on, so the
			// two overlap briefly.
			yield return new WaitForSeconds (0.001f);
			rocketAnim.SetActive(false);
			tailAnim.SetActive(false);
		}
	
		private IEnumerator DestroyProjectileAfterExplosion()
		{
			// Polls every half second, so the object is destroyed up to 0.5 s after the particles
			// stop; explosionAnim must carry a ParticleSystem.
			while(explosionAnim.GetComponent<ParticleSystem>().isPlaying)
			{
				yield return new WaitForSeconds (0.5f);
			}

			Destroy(gameObject);
		}
	}
}
