namespace com.pellano.slingo.data.powerups
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	using UnityEngine;
	
	using TelmeVan.Core;
	using com.pellano.slingo.engine.game;
	using com.pellano.slingo.events;
	using com.pellano.slingo.states;

	/// <summary>
	/// Pre-game powerup that opens a box, waits, switches to DaubState and fires one projectile at
	/// each chosen undaubed cell. Each collision daubs its cell, and the last collision ends the
	/// powerup.
	/// </summary>
	public class FireworksBox : Powerup
	{
		public FireworksBox()
		{
			preGameBegin = true;
		}
			
		public override PowerupType Type
		{
			get { return PowerupType.PUP_FIREWORKS_BOX; }
		}
		
		private int projectilesInFlight;	
		private int collideSfxIndex = 1;
		private float fireworksLaunchDelay = 1.6f;
		/// <summary>
		/// Shared by every instance and set only through DetermineFireworksInBox, so it stays
		/// within 1 to 5.
		/// </summary>
		private static int projectileCount = 1;

		/// Given the number of consecutive days at the time
		// of offering, this function computes the number of fireworks.
		// The class-static attribute `projectileCount` will 
		// store the value. 
		///
		public static void DetermineFireworksInBox(int consecutiveDays)
		{
			// For example, 0 days gives 1, 3 days gives 3 and 9 days gives 5.
			if (consecutiveDays < 1) {
				projectileCount = 1; // always a minimum of one
			} else if (consecutiveDays > 5) { 
				projectileCount = 5; // always a maximum of five
			} else {
				projectileCount = consecutiveDays; 
			}
		}

		/// This is the interface to the class-static variable,
		// `projectileCount`. This function returns that static value.
		public static int GetFireworksInBox() {
			return projectileCount;
		}
		
		override public void Begin()
		{
			base.Begin();
			
			// Consume prior to launch in case the user does something cheeky
			// while the box is opening, and bypasses the launch and the normal
			// End() function that occurs during collision events.
            ConsumeInstance();
			// Reset so that each launch round starts its collision sounds at the first clip.
			collideSfxIndex = 1;
			AudioManager.instance.Play("GSKPwrupFireworkCrateAppears"); // popping open the box
			// Removed again in End and Destroy. Collisions are what drive this powerup to End.
			EventDispatcher.AddListener(SlingoEventType.FIREWORK_COLLISION, OnCollide);
			Coroutiner.StartCoroutine(PauseBeforeFireworks(fireworksLaunchDelay));
		}

		override public void Destroy()
		{
			EventDispatcher.RemoveListener(SlingoEventType.FIREWORK_COLLISION, OnCollide);
			base.Destroy();
		}
		
		IEnumerator PauseBeforeFireworks(double delay)
		{
			yield return new WaitForSeconds((float) delay);
			StartFireworksSequence();
		}
		
		private void StartFireworksSequence()
		{
			// Must run before the cast below, which assumes the current state is now DaubState.
			EventDispatcher.TriggerEvent(new ChangeGameStateEvent("DaubState"));
			DaubState daub_state = (DaubState)SlingoKingdom.instance.GameStateMachine.CurrentState;
			daub_state.SetFireworksActive(true);
			
			// Locked here and released in End.
			TransitionManager.LockScreenOrientation();

			// We need to have the texture flipped so that the setup coordinates
			// match the daub we want to present.
			UIManager.instance.matrixController.UpdateMatrix();

			// So we get the cells from the matrix and hopefully they match
			// the value on the reelset as it is currently displayed.
			List<Cell> cellsToDaub = GetCellsToDaub(GetProjectileCount());
			// With an empty list no projectile is launched, so OnCollide never runs.
			LaunchProjectilesAtCells(cellsToDaub);
		}
		
		override public void End()
		{
			// Removing the fireworks treatment on the cells.
			DaubState daub_state = (DaubState)SlingoKingdom.instance.GameStateMachine.CurrentState;
			// Assumes the current state is still DaubState when End runs.
			daub_state.SetFireworksActive(false);

			TransitionManager.ReleaseLockedScreenOrientation();
			EventDispatcher.RemoveListener(SlingoEventType.FIREWORK_COLLISION, OnCollide);
			EventDispatcher.TriggerEvent(new ChangeGameStateEvent("PostDaubState"));
			DonePreGameBegin();
			base.End ();
		}
		
		private void LaunchProjectilesAtCells(List<Cell> cellsToDaub)
		{
			projectilesInFlight = 0;
			// Launch times accumulate, each adding 0.2 to 0.3 seconds. Three projectiles leave at
			// about 0.21-0.31, 0.41-0.61 and 0.61-0.91 seconds.
			double delay = 0.01f;
			for(int i = 0; i < cellsToDaub.Count; i++)
			{
				Cell cell = cellsToDaub[i];
				// Counted before any launch, so the total is complete before a collision can
				// decrement it.
				projectilesInFlight++;
				
				System.Random rand = RandomProvider.GetThreadRandom ();				
				double r = rand.NextDouble ();	

				delay += 0.2f + 0.1f*r;
				
				FireworksProjectile projectile = CreateProjectile();
				// Stays hidden until its delayed Launch shows the rocket and tail.
				projectile.Hide();
				
				Coroutiner.StartCoroutine(LaunchProjectile(projectile, delay, cell));
			}
		}
		
		private FireworksProjectile CreateProjectile()
		{
			GameObject projectileGameObject = (GameObject)GameObject.Instantiate(Resources.Load(FireworksProjectile.ProjectilePrefabPath));			
			FireworksProjectile projectile	= projectileGameObject.GetComponent<FireworksProjectile>();
			UIPanel canvas					= UIManager.instance.mainPanel;
			PowerupIconGame powerupIcon		= UIManager.instance.powerupController.GetPowerupIcon(Type);
			
			projectile.Initialize(canvas, powerupIcon.transform.position);
			
			return projectile;
		}
		
		private IEnumerator LaunchProjectile(FireworksProjectile projectile, double delay, Cell cell)
		{
			yield return new WaitForSeconds ((float)delay);
			
			projectile.Launch(cell);
			AudioManager.instance.Play ("GSKPwrupFireworkCrateLaunch");
		}

		private void PlayCollideSfx()
		{
			// Cycles the daub clips 1 to 5, so the sixth collision plays clip 1 again.
			if (collideSfxIndex > 5) {
				collideSfxIndex = 1; // reset for multiple rounds of launches
			}		
			AudioManager.instance.Play("GSKPwrupFireworkCrateDaub"+collideSfxIndex);
			collideSfxIndex++;
		}
		
		private void OnCollide(IEvent evt)
		{			
			FireworkCollisionEvent firework_evt = (FireworkCollisionEvent)evt;
			FireworksProjectile projectile = firework_evt.FireworksProjectile;
			PlayCollideSfx();
			
			Cell cell 		= projectile.Cell;
			Vector2 location= new Vector2(cell.coordinates.x, cell.coordinates.y);
			
			EventDispatcher.TriggerEvent(new DaubEvent(location));
			
			projectilesInFlight--;
			
			// When the final projectile is done, delay for an additional half second, then End this Powerup
			if(projectilesInFlight <= 0)
			{
				// The half-second wait lets the last explosion and daub show before End.
				Coroutiner.StartCoroutine(DelayBeforeEnd(0.5f));
			}
			
			return;
		}

		IEnumerator DelayBeforeEnd(float delay)
		{
			yield return new WaitForSeconds(delay);
			End();
		}
		
		/// Returns a projectile count. Can be overriden in derived classes.
		///
		/// This method is only here to support the differing behavior between the premium and non-premium
		/// Firework Box powerups.
		protected virtual int GetProjectileCount()
		{
			return projectileCount;
		}
		
		/// Using random math, return a List of Cells appropriate to be converted to 
		/// fireworks cells. (Which would actually have to wait until the Projectile provides
		/// the collision event)
		/// 
		/// Paramater is the Number of cells to retrieve.
		private List<Cell> GetCellsToDaub(int numCellsToDaub)
		{
			SlingoGame currentSlingoGame = SlingoKingdom.instance.currentGame;

			List<Cell> cellsToDaub = new List<Cell>();
			List<Cell> undaubedCells = currentSlingoGame.matrix.GetUndaubedCells();

			// If there are not enough undaubed cells to fill the request, give as many as possible...
			if(undaubedCells.Count < numCellsToDaub)
			{
				// Caps the request at what is available. With no undaubed cells the result is an
				// empty list.
				numCellsToDaub = undaubedCells.Count;
			}

			System.Random rand = RandomProvider.GetThreadRandom ();	
			for(int i = 0; i < numCellsToDaub; i++)
			{
				// Next(1, Count + 1) - 1 yields 0 to Count-1. With 4 cells left the index is 0, 1,
				// 2 or 3.
				int index	  = rand.Next (1, undaubedCells.Count + 1) - 1;
				Cell cell = undaubedCells[index];
				cellsToDaub.Add(cell);
				
				// remove the undaub cell from list so it isn't returned again
				undaubedCells.RemoveAt(index);
			}	
			
			return cellsToDaub;
		}
	}
}
