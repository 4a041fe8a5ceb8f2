/*
 * Builds one reel and one background per matrix column, spins the reels with staggered durations,
 * and turns each landed symbol into its effect. Initialize must run before the other reel methods,
 * because it fills reelItems and selectedReelItems; Reset later reuses the same reels for a new
 * game. ApplySpinResults starts a spin coroutine and a post-spin coroutine for each listed column.
 * Each post-spin coroutine counts itself in numReelsStillApplyingEvents, so
 * WaitApplyReelEventsFinish lets callers wait until every landed symbol has been applied.
 * UseReelByCell matches a matrix cell to a reel and marks that reel used. While the object is
 * enabled, GAME_COMPLETE plays the deconstruct animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;
using SlingoGameFactory = com.pellano.slingo.engine.game.SlingoGameFactory;
using com.pellano.slingo.data;

namespace com.pellano.slingo.game {
	
	public class ReelSetController : GameElementController {

		public delegate void DevilSpinHandler(ReelItem reelItem);
		/// <summary>
		/// Raised from ApplyReelEventBySymbol with the reel that landed a SYM_DEVIL, and only when
		/// a handler is attached.
		/// </summary>
		public event DevilSpinHandler OnDevilSpin;

		public UIGrid bgGrid;
		public GameObject reelBgPrefab;
		public UIGrid grid;
		public GameObject reelPrefab;
		/// <summary>
		/// Base spin duration in seconds; getSpinDuration starts every reel from it unless a
		/// respin's first reel or the ReelDropTimes table overrides it.
		/// </summary>
		public float InitialSpinTime = 2f;
		/// <summary>
		/// Used only for the first reel processed in a respin.
		/// </summary>
		private float InitialRespinTime = 0.7f;
		/// <summary>
		/// Extra time added to later reels; getSpinDuration multiplies it by DecayMultiplierPerReel
		/// before each addition, and ApplySpinResults puts the starting value back after the spin.
		/// </summary>
		public float BaseWaitTimePerReel = 1f;
		public float DecayMultiplierPerReel = 1f;
		/// <summary>
		/// Per-column spin durations for non-respin spins when the list is non-null; columns past
		/// its end reuse the last entry.
		/// </summary>
		public List<float> ReelDropTimes;

		//JokerPlus Reel Loader
		public GameObject jokerPlusLoader;
		public GameObject JokerPlusLoaderActivate;
		public GameObject JokerPlusLoaderIdle;
		public GameObject JokerPlusLoaderLoop;
		public GameObject JokerPlusLoaderStart;
		private bool isPlayingJokerPlus = false;
		private bool isPlayingJokerPlusHighlight = false;
		
		public GameObject FreeSpinAnimPrefab;
		
		private bool isBonusRound = false;

		/// <summary>
		/// Number of ApplyReelEventPostSpin coroutines still running; ApplySpinResults zeroes it
		/// and WaitApplyReelEventsFinish polls it.
		/// </summary>
		int numReelsStillApplyingEvents = 0;
		private int numCols = 5;
		private List<ReelItem> reelItems;
		/// <summary>
		/// Reels picked so far; AddReelItem skips a reel whose symbol is already present, and
		/// ClearSelectedReelControllers empties the list.
		/// </summary>
		private List<ReelItem> selectedReelItems;
		private bool LockForSwap;
		
		private SlingoGame game;
		private MatrixController matrixController;

		//CoinMultitplier Animations
		private PathologicalGames.SpawnPool _pool;
		public string coinAnimPrefabName;
		public GameObject _coinAnimPrefab;
		/// <summary>
		/// Looked up by coinAnimPrefabName in Start, so the spawn pool must hold a prefab under
		/// that name.
		/// </summary>
		private Transform _coinMultAnimPrefab;
		private bool isCoinMultActive = false;
		public bool CoinMultActive
		{
			get
			{
				return isCoinMultActive;
			}
			set
			{
				isCoinMultActive = value;
			}
		}
		
		//cheats for testing
		public bool[] reelCheatsActive = null;
		/// <summary>
		/// Both cheat arrays get seven slots in Start, one per column up to seven; an active slot
		/// replaces that column's next result once.
		/// </summary>
		public SymbolType[] reelCheatSettings = null;

		/// <summary>
		/// Applied to reels, backgrounds and coin animations only when the matrix has exactly 7
		/// columns.
		/// </summary>
		private static readonly Vector3 sevenBySevenScale = new Vector3(0.82f, 0.82f, 0.82f);
		public int NumCols
		{
			get {return this.numCols;}
		}

		public Animator animatorMain;

		private void Awake()
		{
			// The panel stays off until PlayConstructAnim enables it, so the reels are not drawn
			// before the construct animation starts.
			this.animatorMain.GetComponent<UIPanel>().enabled = false;
		}

		protected override void Start () {
			base.Start();
			_pool = this.gameObject.GetComponent<PathologicalGames.SpawnPool>();
			_coinMultAnimPrefab = _pool.prefabs[coinAnimPrefabName];
			
			HideJokerPlusHighlight();

			// hide debug objects
			if(this.reelPrefab) {
				// The templates are moved beside the grids and deactivated, so they act only as
				// sources for the clones Initialize creates.
				this.reelPrefab.transform.parent = this.grid.transform.parent;
				this.reelPrefab.SetActive(false);
			}

			if(this.reelBgPrefab) {
				this.reelBgPrefab.transform.parent = this.bgGrid.transform.parent;
				this.reelBgPrefab.SetActive(false);
			}

			// The object stays hidden until Initialize activates it again.
			gameObject.SetActive(false);
			
			reelCheatsActive = new bool[7];
			reelCheatSettings = new SymbolType[7];
			
			for(int i = 0; i < 7; i++)
			{
				reelCheatsActive[i] = false;
				reelCheatSettings[i] = SymbolType.SYM_VOID;
			}
		}

		/// <summary>
		/// A zero delay makes PlayConstructAnim start its animation without waiting.
		/// </summary>
		protected override float ConstructDelay {
			get {
				return 0f;
			}
		}

		public void Initialize(SlingoGame game, MatrixController matrixController) {

			this.gameObject.SetActive(true);

			this.game = game;
			this.matrixController = matrixController;

			this.selectedReelItems = new List<ReelItem>();

			// Every reel gets the current region colour before its own Initialize runs.
			Color baseColor = this.matrixController.GetCurrentRegionColor();

			this.numCols = this.game.matrix.matrixData.numCols;
			this.reelItems = new List<ReelItem>();
			
			for (int i=0; i < this.numCols; i++) {

				GameObject reel = (GameObject)GameObject.Instantiate(this.reelPrefab);
				reel.transform.parent = this.grid.transform;
				reel.transform.localScale = this.reelPrefab.transform.localScale;
				// A 7-column matrix shrinks each clone to sevenBySevenScale instead of the
				// template's scale.
				if(this.numCols == 7)
				{
					reel.transform.localScale = sevenBySevenScale;
				}
				reel.transform.localPosition = Vector3.zero;
				reel.SetActive(true);

				ReelItem reelItem = reel.GetComponent<ReelItem>();
				// A clone without a ReelItem is still shown but not added, and reelItems then
				// holds fewer entries than there are columns.
				if(reelItem)
				{
					reelItem.BaseColor = baseColor;
					reelItem.Initialize();
					this.reelItems.Add(reelItem);
				}

				// init reel bg
				GameObject reelBg = (GameObject)GameObject.Instantiate(this.reelBgPrefab);
				reelBg.transform.parent = this.bgGrid.transform;
				reelBg.transform.localScale = this.reelBgPrefab.transform.localScale;
				if(this.numCols == 7)
				{
					reelBg.transform.localScale = sevenBySevenScale;
				}
				reelBg.transform.localPosition = Vector3.zero;
				reelBg.SetActive(true);
			}

			// Any component on these objects with an Initialize(int), such as ReelsetGrid or
			// ReelsetPanel, receives the column count to size the layout.
			this.grid.gameObject.SendMessage ("Initialize", this.numCols);
			this.bgGrid.gameObject.SendMessage ("Initialize", this.numCols);
		}
		
		protected override IEnumerator PlayConstructAnim() 
		{
			yield return new WaitForSeconds(ConstructDelay);
			animatorMain.GetComponent<UIPanel>().enabled = true;
			gameObject.SetActive(true);
			this.animatorMain.enabled = true;
			animatorMain.SetTrigger("TriggerConstruct");
			// The coroutine waits until the named state finishes, then turns the animator off, so
			// it runs only while an animation plays.
			yield return StartCoroutine(this.animatorMain.WaitAnimatorFinish("Base Layer.ReelSetAnimationParent"));
			this.animatorMain.enabled = false;
		}
		
		IEnumerator DeconstructAnim()
		{
			
			this.animatorMain.enabled = true;

			animatorMain.SetTrigger("TriggerDeconstruct");
			// Mirrors PlayConstructAnim with the reverse state; it is started from OnGameComplete.
			yield return StartCoroutine(this.animatorMain.WaitAnimatorFinish("Base Layer.ReelSetAnimationParentReverse"));
			this.animatorMain.enabled = false;
		}
		
		void OnEnable()
		{
			// The listener exists only while the object is enabled, so GAME_COMPLETE has no effect
			// on a disabled reel set; OnDisable removes it, so re-enabling does not register it
			// twice.
			EventDispatcher.AddListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
		}
		
		void OnDisable()
		{
			EventDispatcher.RemoveListener(SlingoEventType.GAME_COMPLETE, OnGameComplete);
		}
		
		void OnGameComplete(IEvent e)
		{
			StartCoroutine(DeconstructAnim());
		}

		/// <summary>
		/// Reuses the reels made by Initialize and reinitializes each one; the new game's numCols
		/// must not exceed the number of existing reels.
		/// </summary>
		public void Reset(SlingoGame game)
		{
			this.game = game;
			
			ClearSelectedReelControllers();
			
			this.numCols = this.game.matrix.matrixData.numCols;
			
			for (int i=0; i < this.numCols; i++) 
			{
				this.reelItems[i].Initialize();
			}
		}

		public void SetDevilkinChanges(Dictionary<string, Cell> pestChanges)
		{
			// Only each cell's column x is used and the keys are ignored; two cells in one column
			// flip that reel twice.
			foreach (KeyValuePair<string, Cell> kvp in pestChanges)
			{
				Cell c = kvp.Value;
				
				int colIndex = c.coordinates.x;
				ReelItem reelItem = this.reelItems[colIndex];
				
				reelItem.ShowFlippedReel();
			}
		}

		public void ApplySpinResults(SpinResultData spinResults, List<int> reelIndices, bool isRespin)
		{
			// The counter is zeroed before any post-spin coroutine starts, so
			// WaitApplyReelEventsFinish tracks only this spin.
			numReelsStillApplyingEvents = 0;

			ClearSelectedReelControllers();

			SymbolData[] reelResults = spinResults.getReelResults();
			// Cheats overwrite entries in reelResults before any reel reads them.
			ApplyReelCheats(reelResults);

			// The base wait time is saved here because getSpinDuration changes it for each reel
			// after the first.
			float waitTimePeriod = this.BaseWaitTimePerReel;
			float spinDuration = this.InitialSpinTime;

			// Passed to every Spin call; it is true while the game data still has bonus spins
			// left.
			bool isBonusSpin = (this.game.gameData.BonusSpinsCount > 0);

			int numReelsProcessed = 0;
			ReelSpinType reelSpinType = ReelSpinType.NORMAL;
			// A bonus round takes priority over a respin when both apply.
			if (isBonusRound)
			{
				reelSpinType = ReelSpinType.BONUS;
			}
			else if (isRespin)
			{
				reelSpinType = ReelSpinType.RESPIN;
			}
			
			// Every reel gets the spin type, including reels that are not in reelIndices.
			foreach (ReelItem reelItem in this.reelItems)
			{
				reelItem.SetReelSpinType(reelSpinType);
			}
			
			// Only the listed columns spin; the other reels keep their current symbols.
			foreach (int colIndex in reelIndices)
			{
				SymbolData result = reelResults[colIndex];

				ReelItem reelItem = this.reelItems[colIndex];

				reelItem.Configure(result, matrixController.CheckSymbolDaubable(result, colIndex), colIndex);
				
				// numReelsProcessed counts position in reelIndices, while ReelDropTimes is indexed
				// by column, so the two can differ when indices are skipped or out of order.
				spinDuration = this.getSpinDuration(colIndex, numReelsProcessed, isRespin);
	            
	            numReelsProcessed++;
				StartCoroutine(reelItem.Spin(spinDuration, isBonusSpin));

				// This coroutine runs alongside Spin and polls IsSpinning, so the symbol's effect
				// starts only after this reel lands.
				StartCoroutine(ApplyReelEventPostSpin(result, reelItem));
			}
			this.BaseWaitTimePerReel = waitTimePeriod;	// getSpinDuration decays it reel by reel within this spin only
		}
		
		/// <summary>
		/// Example with InitialSpinTime 2, BaseWaitTimePerReel 1, decay 0.5 and ReelDropTimes null:
		/// the first reel gets 2, the second 2 + 0.5 = 2.5, and the third 2 + 0.25 = 2.25, because
		/// each later reel adds only the current decayed base rather than a running total.
		/// </summary>
		float getSpinDuration(int reelIndex, int numReelsProcessed, bool isRespin)
		{
			float resultTime = InitialSpinTime;

			if (isRespin)
            {
                if (numReelsProcessed == 0)
                {
                    resultTime = InitialRespinTime;
                }
                else
                {
                    resultTime += (this.BaseWaitTimePerReel = this.BaseWaitTimePerReel * this.DecayMultiplierPerReel);
                }
            }
            else if (ReelDropTimes != null)
            {
                if (ReelDropTimes.Count > reelIndex)
                {
                    resultTime = ReelDropTimes[reelIndex];
                }
                else
                {
                    // A column past the end of the table reuses the last entry; with {1.5, 2} the
                    // fourth column gets 2.
                    resultTime = ReelDropTimes[ReelDropTimes.Count - 1];
                }
            }
            else if (numReelsProcessed == 0)
            {
                resultTime = InitialSpinTime;
            }
            else
            {
                resultTime += (this.BaseWaitTimePerReel = this.BaseWaitTimePerReel * this.DecayMultiplierPerReel);
            }
			
			return resultTime;
		}

		private IEnumerator ApplyReelEventPostSpin(SymbolData sd, ReelItem currentReelItem)
		{
			// The increment runs before the first yield, inside the StartCoroutine call, so a
			// WaitApplyReelEventsFinish started right after ApplySpinResults already sees this
			// reel.
			numReelsStillApplyingEvents++;

			//while still spinning, keep Looping until this is done.
			while (currentReelItem.IsSpinning)
			{
				yield return null;
			}

			if (sd.symbolType == SymbolType.SYM_COINS)
			{
				Transform wildAnimationPanel =  UIManager.instance.wildAnimationPanel.transform;
				
				AudioManager.instance.Play("GSKReelDropCoin");

				GameObject coin = (GameObject)GameObject.Instantiate(this._coinAnimPrefab);
				// Parenting with worldPositionStays false keeps the prefab's local values; the
				// next line then moves the coin onto the reel.
				coin.transform.SetParent(wildAnimationPanel, false);
				coin.transform.position = currentReelItem.transform.position;
				if(numCols == 7)
				{
					coin.transform.localScale = sevenBySevenScale;
				}
				//Init the Collector

			 	RewardCollector coinController = coin.GetComponent<RewardCollector>();
				
				// The collector gets the landed value, the bonus flag, the REELS award type and
				// the current game state id.
				coinController.isBonusRound = isBonusRound;
				coinController.value = sd.symbolValue;
				coinController.CoinAwardType = CoinAwardType.REELS;
				coinController.GameStateOrigin = SlingoKingdom.instance.GameStateMachine.CurrentStateId;
			}
			else if (sd.symbolType == SymbolType.SYM_ROCKET)
			{
				AudioManager.instance.Play("GSKReelDropFirework");
				
				// The rocket only appears here; its animation plays later, in
				// ApplyReelEventBySymbol, after every reel has stopped.
				currentReelItem.RocketAppear();
			}

			//after spin, wait for spin finish...
			yield return StartCoroutine(WaitSpinFinish());

			ApplyReelEventBySymbol(sd, currentReelItem);
			
			//Capture return back to regular for Joker+
			if (isPlayingJokerPlus)
			{
				Powerup pup = SlingoKingdom.instance.powerupManager.GetActivePowerup(PowerupType.PUP_NEXT_SPIN_JOKER);
				if (pup != null)
				{
					pup.End();
				}
				this.isPlayingJokerPlus = false;
			}
            
			//if generated coins is already being used...
			if (sd.symbolType == SymbolType.SYM_COINS && currentReelItem.Symbol != null && currentReelItem.Symbol.symbolType == SymbolType.SYM_COINS)
			{
				currentReelItem.Symbol = null;
			}
			
			numReelsStillApplyingEvents--;
		}

		public IEnumerator WaitSpinFinish()
		{
			bool stillSpinning = true;
			
			while (stillSpinning)
			{
				// The coroutine yields before its first check, so it always lasts at least one
				// frame, even when no reel is spinning.
				yield return null;
				
				stillSpinning = false;
				foreach (ReelItem reelItem in this.reelItems)
				{
					if (reelItem.IsSpinning)
					{
						stillSpinning = true;
						break;
					}
				}
			}
		}
		
		public IEnumerator WaitApplyReelEventsFinish()
		{
			// The loop ends at once when no post-spin coroutine is running.
			while (this.numReelsStillApplyingEvents > 0)
			{
				yield return null;
			}
		}

		public void ReevaluateDaubable()
		{
			for (int i=0; i < this.numCols; i++) {
				// Reels that are already used keep IsUseable false; the others are checked again
				// against the current matrix.
				if(this.reelItems[i].IsUsed) continue;
				
				SymbolData sd = this.reelItems[i].Symbol;
				this.reelItems[i].IsUseable = matrixController.CheckSymbolDaubable(sd, i);
			}
		}

		public List<ReelItem> GetReelItemsList()
		{
			return this.reelItems;
		}

		public ReelItem GetReelItemByColumn(int colIndex) {

			// A column past the end gives null rather than an exception.
			if (this.reelItems.Count > colIndex) {
				return this.reelItems[colIndex];
			}

			return null;
		}

		/// <summary>
		/// Tries the reel in the cell's column first, where a number matches only the same value
		/// and jokers or rockets match any cell. Otherwise it takes the first useable
		/// SYM_SUPER_JOKER in any column. Example: a cell in column 2 with value 14, reel 2 showing
		/// 9 and reel 4 showing a useable super joker gives reel 4. Returns null when nothing
		/// matches.
		/// </summary>
		public SymbolData UseReelByCell(Cell cell) {
			int colIndex = cell.coordinates.x;

			ReelItem reelItemByCell = this.reelItems[colIndex];

			ReelItem reelItem = null;

			//1. Try non-wild reels
			if (reelItemByCell.IsUseable)
			{
				switch (reelItemByCell.Symbol.symbolType)
				{
				case SymbolType.SYM_NUMBER:
					if (reelItemByCell.Symbol.symbolValue == cell.symbol.getSymbolData().symbolValue)
					{
						reelItem = reelItemByCell;
					}
					break;
				case SymbolType.SYM_JOKER:
				case SymbolType.SYM_NEXT_SPIN_JOKER:
				case SymbolType.SYM_FRIENDLY_JOKER:
				case SymbolType.SYM_ROCKET:
					reelItem = reelItemByCell;
					break;
				}
			}

			//2. Try superjokers
			if (reelItem == null)
			{
				foreach (ReelItem activeReelItem in this.reelItems) {
					if (activeReelItem.IsUseable && activeReelItem.Symbol.symbolType == SymbolType.SYM_SUPER_JOKER) {
						reelItem = activeReelItem;
						break;
					}
				}
			}

			SymbolData data = null;
			if (reelItem != null) {
				// The chosen reel is marked used, greyed with the scrim and announced with
				// ReelUsedEvent, so it cannot be picked again this spin.
				reelItem.IsUseable = false;
				reelItem.IsUsed = true;
				reelItem.SetScrim (true);
				data = reelItem.Symbol;
				
				EventDispatcher.TriggerEvent(new ReelUsedEvent(reelItem));
			}
			
			return data;
		}

		public void StartGameBonus() 
		{

			// From here on, spins use the BONUS spin type and coin collectors get the bonus flag.
			isBonusRound = true;
		}

		/// <summary>
		/// Runs after all reels have stopped; symbol types without a case here have no effect.
		/// </summary>
		public virtual void ApplyReelEventBySymbol(SymbolData sd, ReelItem currentReelItem) {
			
			switch (sd.symbolType){
				case SymbolType.SYM_BLOCKER_BREAKER:
					//DO NOTHING!!!
				break;
				
				case SymbolType.SYM_FREE_SPIN:
					Transform wildAnimationPanel =  UIManager.instance.wildAnimationPanel.transform;
				
					GameObject reelFreeSpinItem = (GameObject)GameObject.Instantiate(this.FreeSpinAnimPrefab);
					reelFreeSpinItem.transform.position = currentReelItem.transform.position;
					// Setting transform.parent keeps the world position just set, so the animation
					// starts at the reel and startPosition reads that spot in panel space.
					reelFreeSpinItem.transform.parent = wildAnimationPanel.transform;
					reelFreeSpinItem.transform.localScale = Vector3.one;
					
					AnimationCurveAnim anim = reelFreeSpinItem.GetComponent<AnimationCurveAnim>();
					anim.startPosition = reelFreeSpinItem.transform.localPosition;
					// The hopper's next ball position is turned into the panel's local space to
					// match startPosition.
					anim.endPosition = wildAnimationPanel.transform.InverseTransformPoint(UIManager.instance.hopperController.GetNextBallPosition());

					anim.AnimationCompleteEvent += OnFreeSpinAnimCompleteEvent;
                    
					// Extra spins are added to the game data at once, while the hopper's display
					// is updated only when the flight ends, in OnFreeSpinAnimCompleteEvent.
					SlingoKingdom.instance.currentGame.gameData.AddExtraSpins(sd.symbolValue, SpinType.REGULAR);
					anim.StartAnimation(sd);
				break;
				
				case SymbolType.SYM_DEVIL:
					if (OnDevilSpin != null)
					{
						OnDevilSpin(currentReelItem);
					}
				break;

				case SymbolType.SYM_ROCKET:
					StartCoroutine(currentReelItem.PlayRocketAnim());
				break;
			}
		}

		public void HighlightReelItemsNumbers(bool enable)
		{
			foreach (ReelItem reelIt in reelItems)
			{
				// Only number reels change; both their enabled state and their label animator
				// follow the flag.
				if (reelIt.Symbol != null && reelIt.Symbol.symbolType == SymbolType.SYM_NUMBER)
				{
					reelIt.IsEnabled = enable;
					reelIt.LabelAnimator.enabled = enable;
				}
			}
		}

		public void HighlightReelItemsJokers(bool enable)
		{
			foreach (ReelItem reelIt in reelItems)
			{
				if (reelIt.Symbol != null)
				{
					// Covers the three joker kinds; super jokers are left as they are.
					if (reelIt.Symbol.symbolType == SymbolType.SYM_JOKER || reelIt.Symbol.symbolType == SymbolType.SYM_FRIENDLY_JOKER || reelIt.Symbol.symbolType == SymbolType.SYM_NEXT_SPIN_JOKER)
					{
						reelIt.IsEnabled = enable;
					}
				}
			}
		}

		public void ClearSelectedReelControllers() {
			selectedReelItems.Clear();
			
			foreach (ReelItem reelIt in reelItems)
			{
				reelIt.SetScrim(false);
			}
		}

		public void PlayJokerPlusHighlight() {
			this.jokerPlusLoader.gameObject.SetActive(true);
            
			StartCoroutine(StartJokerPlusLoaderAnimations());
			
			// Marking the highlight as playing makes StopJokerPlusHighlight run the stop sequence
			// instead of hiding it at once.
			this.isPlayingJokerPlusHighlight = true;
		}
		
		private IEnumerator StartJokerPlusLoaderAnimations() {
			
			// Swaps idle for the start object, waits the length of the Activate object's clip,
			// then shows the loop; without an Animation or clip there is no wait.
			this.JokerPlusLoaderIdle.SetActive(false);
			this.JokerPlusLoaderStart.SetActive(true);
			
			//wait for activate to finish...
			if (this.JokerPlusLoaderActivate.gameObject != null)
			{
				Animation anim = this.JokerPlusLoaderActivate.gameObject.GetComponent<Animation>();
				if (anim != null && anim.clip != null)
				{
					yield return new WaitForSeconds(anim.clip.length);
				}
			}
			
			this.JokerPlusLoaderLoop.SetActive(true);
			this.JokerPlusLoaderStart.SetActive(false);
		}
		
		/// <summary>
		/// Shows Activate in place of the loop for its clip length, then shows idle and hides the
		/// whole loader.
		/// </summary>
		private IEnumerator StopJokerPlusLoaderAnimations() {

			this.JokerPlusLoaderActivate.SetActive(true);
			this.JokerPlusLoaderLoop.SetActive(false);
			
			if (this.JokerPlusLoaderActivate.gameObject != null)
			{
				Animation anim = this.JokerPlusLoaderActivate.gameObject.GetComponent<Animation>();
				if (anim != null && anim.clip != null)
				{
					yield return new WaitForSeconds(anim.clip.length);
				}
			}
			
			this.JokerPlusLoaderIdle.SetActive(true);
			this.JokerPlusLoaderActivate.SetActive(false);
			
			HideJokerPlusHighlight();
		}

		public void StopJokerPlusHighlight() {
			if (this.isPlayingJokerPlusHighlight)
			{
				StartCoroutine(StopJokerPlusLoaderAnimations());
			}
			else
			{
				HideJokerPlusHighlight();	
			}
		}

		public void HideJokerPlusHighlight()
		{
			if (this.jokerPlusLoader != null)
			{
				this.jokerPlusLoader.gameObject.SetActive(false);
			}
			// Both flags are reset even when no loader is assigned.
			this.isPlayingJokerPlusHighlight = false;
			
			this.isPlayingJokerPlus = false;
		}

		/// <summary>
		/// Duplicates are found by comparing Symbol references. After adding, jokers are
		/// unhighlighted and numbers are highlighted only while exactly one reel is selected.
		/// </summary>
		private void AddReelItem(ReelItem reelItem) {
			//Check for Duplicates
			foreach (ReelItem ri in selectedReelItems) {
				if (ri.Symbol == reelItem.Symbol) {
					return;
				}
			}

			selectedReelItems.Add (reelItem);

			this.HighlightReelItemsJokers (false);
			if (this.selectedReelItems.Count==1)
			{
				HighlightReelItemsNumbers(true);
			}
			else
			{
				HighlightReelItemsNumbers(false);
			}
		}

		
		public bool HasUseableReelItem() {
			
			foreach (ReelItem ri in reelItems) {
				
				if (ri.IsUseable) {
					return true;
				}
			}
			return false;
		}
		
		public bool HasUnusedItemOfType(SymbolType symbolType)
		{
			// Returns false when no reel shows the type or every reel that shows it is used; reels
			// with a null Symbol are skipped.
			bool hasUnusedItem = false;
			
			foreach (ReelItem ri in reelItems) {
				if (ri.Symbol != null && ri.Symbol.symbolType == symbolType)
				{
					if(!ri.IsUsed)
					{
						hasUnusedItem = true;
						break;
					}
				}
			}
			
			return hasUnusedItem;
		}

		public void SetScrim(bool scrim)
		{
			foreach (ReelItem ri in reelItems)
			{
				ri.SetScrim(scrim);
			}
		}

		// The debug panel's reel cheats (ReelCheats) give the next spin their symbols, in the game's result too.
		private void ApplyReelCheats(SymbolData[] reelResults)
		{
			// The loop is bounded by both lengths, so results past seven columns, or a shorter
			// result array, are never indexed out of range.
			for (int i = 0; i < reelResults.Length && i < reelCheatsActive.Length; i++)
			{
				if (reelCheatsActive[i] && reelResults[i] != null)
				{
					int value;
					// The cheat symbol takes its default value from the game data; if none is
					// listed, it keeps the value that actually landed.
					if (!this.game.gameData.GameSymbolDefaultValues.TryGetValue(reelCheatSettings[i], out value))
					{
						value = reelResults[i].symbolValue;
					}
					reelResults[i] = new SymbolData(reelCheatSettings[i], value);
					// The cheat is cleared after use, so it affects only a single spin.
					reelCheatsActive[i] = false;
				}
			}
		}

		public void SetReelCheat(int reelNum, SymbolType type)
		{
			// Reel numbers outside 0 to 6 are ignored.
			if(reelNum >= 0 && reelNum < 7)
			{
				reelCheatsActive[reelNum] = true;
				reelCheatSettings[reelNum] = type;
			}
		}

		public bool CheckFriendInReels(FbUserInfo friend)
		{
			if (friend == null) return false;
			
			foreach (ReelItem ri in reelItems)
			{
				// Reels are compared with the == operator against the given friend; a null friend
				// returns false before the loop.
				if (ri.GetFriendData() != null && ri.GetFriendData() == friend)
				{
					return true;
				}
			}
			
			return false;
		}

		void OnFreeSpinAnimCompleteEvent(AnimationCurveAnim anim)
		{
			// The data is the SymbolData passed to StartAnimation, so its value is the number of
			// free spins to add to the hopper.
			SymbolData symbolData = anim.Data as SymbolData;
			if (symbolData != null)
			{
				UIManager.instance.hopperController.AddFreeSpins(symbolData.symbolValue);
			}	
			
			// The handler is removed before the object is destroyed, so each flight adds its spins
			// once.
			anim.AnimationCompleteEvent -= OnFreeSpinAnimCompleteEvent;
			
			GameObject.Destroy(anim.gameObject);
		}
	}
}
