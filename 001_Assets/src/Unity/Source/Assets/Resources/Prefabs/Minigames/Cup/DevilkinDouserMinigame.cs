/*
 * Runs the douser minigame over the Slingo matrix. StartGame builds a grid of cells matching the
 * matrix, places one devilkin for each pest cell at random empty positions, and gives the player
 * three shots. Each press on the grid spends a shot and plays a splash, and a press on a devilkin
 * also douses it and removes a random pest from the matrix. A devilkin that peeks away is placed
 * again in a random empty cell. After the last shot or the last devilkin, the game ends and the
 * powerup's End is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using com.pellano.slingo.data.powerups;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;

public class DevilkinDouserMinigame : MonoBehaviour {

    public static readonly string PrefabPath = "Prefabs/Minigames/DevilkinDouserMiniGame";

    public DevilkinCellItem DevilkinItemPrefab;
    public GameObject SplashAnimPrefab;
    public UIGrid DevilkinGrid;
    public UIWidget Messaging;

    /// <summary>
    /// isActive gates all shooting, and isShowingSplashAnim allows only one splash at a time.
    /// </summary>
    private bool isActive = false;
    private bool isShowingSplashAnim = false;

    /// <summary>
    /// Indexed [column, row] and filled by CreateDevilkinCells.
    /// </summary>
    private DevilkinCellItem[,] cellItems;
    private Matrix currentMatrix;
    private int numCols;
    private int numRows;
    private DevilkinDouser powerup;
    private Animator animator;
    private int devilkinCountAtGameStart;
    private int devilkinCountDoused;
    private int shotsRemaining;

    private static readonly Vector3 sevenBySevenScale = new Vector3(0.7f, 0.7f, 0.7f);

    private void Awake() {
        if (Messaging != null) {
            Messaging.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unhooks the cell and grid handlers that CreateDevilkinCells and StartGame attached.
    /// </summary>
    private void OnDestroy() {
        for (int x = 0; x < numCols; ++x) {
            for (int y = 0; y < numRows; ++y) {
                DevilkinCellItem cell = cellItems[x, y];
                cell.DevilkinClickedEvent -= OnDevilkinClickedEvent;
                cell.DevilkinPeekedEvent -= OnDevilkinPeekedEvent;
            }
        }

        cellItems = null;

        if (DevilkinGrid != null) {
            UIEventListener.Get(DevilkinGrid.gameObject).onPress -= OnGridPressed;
        }
    }

    /// <summary>
    /// Meant to run once per instance, since CreateDevilkinCells destroys the cell template after
    /// cloning it.
    /// </summary>
    public void StartGame(Matrix matrix, DevilkinDouser powerup = null) {
        isActive = true;
        isShowingSplashAnim = false;
        currentMatrix = matrix;
        devilkinCountDoused = 0;
        shotsRemaining = 3;

        // The devilkin count is the matrix's pest count at start. Later hits remove pests from the
        // matrix, but this number stays fixed.
        devilkinCountAtGameStart = currentMatrix.matrixData.PestCells.Count;
        CreateDevilkinCells();
        for (int i = 0; i < devilkinCountAtGameStart; ++i) {
            ActivateNewCell();
        }

        this.powerup = powerup;

        Messaging.gameObject.SetActive(true);
        Holoville.HOTween.HOTween.From(Messaging, 0.5f, new Holoville.HOTween.TweenParms().Prop("alpha", 0));

        // Listen for any touches, regardless of if touched widget has a collider or not.
        UIEventListener.Get(DevilkinGrid.gameObject).onPress += OnGridPressed;
    }

    private void CreateDevilkinCells() {
        numCols = currentMatrix.matrixData.numCols;
        numRows = currentMatrix.matrixData.numRows;

        cellItems = new DevilkinCellItem[numCols, numRows];
        // Example: a grid with 7 rows uses 145-unit cells, and cells shrink to 0.7 scale when
        // either dimension is 7; other grids use 206-unit cells at full scale.
        DevilkinGrid.maxPerLine = numRows;
        DevilkinGrid.cellWidth = numRows == 7 ? 145 : 206;
        DevilkinGrid.cellHeight = numRows == 7 ? 145 : 206;

        for (int col = 0; col < numCols; ++col) {
            for (int row = 0; row < numRows; ++row) {
                GameObject cell = NGUITools.AddChild(DevilkinGrid.gameObject, DevilkinItemPrefab.gameObject);
                cell.transform.localScale = Vector3.one;

                if (numCols == 7 || numRows == 7) {
                    cell.transform.localScale = sevenBySevenScale;
                }

                cell.transform.localPosition = Vector3.zero;
                cell.SetActive(true);

                DevilkinCellItem cellItem = cell.GetComponent<DevilkinCellItem>();
                cellItem.DevilkinClickedEvent += OnDevilkinClickedEvent;
                cellItem.DevilkinPeekedEvent += OnDevilkinPeekedEvent;
                cellItems[col, row] = cellItem;
            }
        }

        DevilkinGrid.Reposition();
        Destroy(DevilkinItemPrefab.gameObject);
    }

    /// <summary>
    /// Starts at the pest count and drops by one per hit; shooting and respawning stop at zero.
    /// </summary>
    private int DevilkinCountUndoused {
        get {
            return devilkinCountAtGameStart - devilkinCountDoused;
        }
    }

    private void ActivateNewCell() {
        DevilkinCellItem devilkinItem = GetAvailableDevilkinCellItem();
        devilkinItem.AddDevilkin("D01");
    }

    /// <summary>
    /// Picks random cells until it finds one with no devilkin id, so at least one empty cell must
    /// exist or the loop never ends.
    /// </summary>
    private DevilkinCellItem GetAvailableDevilkinCellItem() {
        DevilkinCellItem chosenDevilkinItem;
        bool foundEmptyDevilkinCellItem = true;
        do {
            foundEmptyDevilkinCellItem = true;
            int randCol = RandomProvider.GetThreadRandom().Next(0, numCols);
            int randRow = RandomProvider.GetThreadRandom().Next(0, numRows);
            chosenDevilkinItem = cellItems[randCol, randRow];
            string devilkinId = chosenDevilkinItem.GetDevilkinId();
            if (!String.IsNullOrEmpty(devilkinId))
                foundEmptyDevilkinCellItem = false;
        } while (!foundEmptyDevilkinCellItem);
        return chosenDevilkinItem;
    }

    /// <summary>
    /// A press anywhere on the grid counts as a shot, so missing a devilkin still costs one.
    /// </summary>
    private void OnGridPressed(GameObject go, bool isPressed) {
        if (isPressed && IsAllowedToShoot()) {
            shotsRemaining--;
            // The last touch's screen position is turned into world space so the splash appears
            // where the player pressed.
            Vector2 pos = UICamera.currentCamera.ScreenToWorldPoint((Vector3)UICamera.lastTouchPosition);
            ShowSplashAnim(pos);
        }
    }

    private bool IsAllowedToShoot() {
        // Example: with one shot left but a splash still playing, the press is refused; once the
        // splash has ended, the same press is allowed.
        bool allowed = isActive && !isShowingSplashAnim && shotsRemaining > 0 && DevilkinCountUndoused > 0;
        return allowed;
    }

    /// <summary>
    /// Spawns the splash under this object, moves it to the touch point, then reparents it into the
    /// grid. The flag is set first so that further shots are refused until DoneSplashAnim runs.
    /// </summary>
    private void ShowSplashAnim(Vector2 pos) {
        isShowingSplashAnim = true;

        GameObject splashAnimObject = NGUITools.AddChild(gameObject, SplashAnimPrefab);
        splashAnimObject.transform.position = pos;
        splashAnimObject.transform.parent = DevilkinGrid.transform;
        animator = splashAnimObject.GetComponent<Animator>();
        animator.enabled = true;

        AudioManager.instance.Play("GSKPwrupDevilkinSplash");

        StartCoroutine(WaitForSplashAnim());
    }

    private IEnumerator WaitForSplashAnim() {
        yield return StartCoroutine(animator.WaitAnimatorFinish("Base Layer.DevilkinDouserSplashAnim"));

        DoneSplashAnim();
    }

    /// <summary>
    /// Destroys the finished splash, reopens shooting and notifies listeners. When shots or
    /// devilkins are used up, the game ends half a second later.
    /// </summary>
    private void DoneSplashAnim() {
        animator.enabled = false;
        animator.gameObject.SetActive(false);
        NGUITools.Destroy(animator.gameObject);
        animator = null;

        isShowingSplashAnim = false;

        EventDispatcher.TriggerEvent(new DevilkinDouserSplashEvent());

        if (shotsRemaining <= 0 || DevilkinCountUndoused <= 0) {
            StartCoroutine(DelayBeforeEnding(0.5f));
        }
    }

    private IEnumerator DelayBeforeEnding(float seconds) {
        yield return new WaitForSeconds(seconds);
        EndGame();
    }

    private void EndGame() {
        isActive = false;
        powerup.End();
    }

    /// <summary>
    /// A hit spends a shot just as a miss does, counts the douse, and removes a pest from the
    /// Slingo matrix.
    /// </summary>
    private void OnDevilkinClickedEvent(DevilkinCellItem cellItem) {
        if (IsAllowedToShoot()) {
            shotsRemaining--;
            devilkinCountDoused++;
            const bool fireEvent = true;
            cellItem.RemoveDevilkin(fireEvent, true);
            RemoveDevilkinFromSlingoGame();
            Vector2 pos = UICamera.currentCamera.ScreenToWorldPoint((Vector3)UICamera.lastTouchPosition);
            ShowSplashAnim(pos);
        }
    }

    private void RemoveDevilkinFromSlingoGame() {
        Dictionary<CellCoordinate, DevilkinPest> devilkinCells = currentMatrix.matrixData.PestCells;
        // Next(Count) returns an index from 0 to Count-1, so with three pests any of the three
        // keys may be removed, regardless of which cell was clicked.
        int numDevilkinToRemove = RandomProvider.GetThreadRandom().Next(devilkinCells.Count);

        List<CellCoordinate> devilkinCellKeys = new List<CellCoordinate>(devilkinCells.Keys);
        currentMatrix.RemoveDevilkinPest(devilkinCellKeys[numDevilkinToRemove]);
    }

    /// <summary>
    /// The peeked devilkin leaves its cell without firing an event. While shots and undoused
    /// devilkins remain, a devilkin is added to a random empty cell.
    /// </summary>
    private void OnDevilkinPeekedEvent(DevilkinCellItem cellItem) {
        const bool fireEvent = false;
        cellItem.RemoveDevilkin(fireEvent, false);
        if (shotsRemaining > 0 && DevilkinCountUndoused > 0) {
            ActivateNewCell();
        }
    }
}
