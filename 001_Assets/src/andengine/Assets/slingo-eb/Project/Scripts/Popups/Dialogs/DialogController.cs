/*
 * Links a level popup with an optional leaderboard. Start configures the BaseLevelPopup on the
 * same object with the stored level id, subscribes to its finished event and syncs the leaderboard
 * to the orientation. Configure runs Start again when the object is active. The orientation
 * decides which leaderboard object is visible, two editor helpers copy positions between the
 * leaderboards and anchor children, and a finished dialog asks PopupManager to pop this game
 * object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DialogController : MonoBehaviour {

    private LeaderboardController leaderboardController;
    private string currentLevelId;
    [HideInInspector]
    public bool wasInspectorInitialized = false;

    // Use this for initialization
    void Start () {
        if (GetComponent<BaseLevelPopup>() != null) 
        {
            GetComponent<BaseLevelPopup>().Configure(currentLevelId);
            // Removing before adding keeps a single subscription when Start runs again through
            // Configure.
            GetComponent<BaseLevelPopup>().DialogFinishedEvent -= OnDialogFinished;
            GetComponent<BaseLevelPopup>().DialogFinishedEvent += OnDialogFinished;
            UpdateOrientation();
        }
    }

    public void Configure(string levelId) 
    {
        if(levelId == null) 
        {
            levelId = DataManager.Instance.GetCurrentPlayer().CurrentLevelId;
        }

        currentLevelId = levelId;

        // Unity calls Start on its own only once, so an object that is already active needs Start
        // called directly to apply the new id. An inactive object relies on Unity's own Start call
        // when it is activated.
        if(gameObject.activeSelf) 
        {
            Start();
        }
    }

    public void SetLeaderboard(LeaderboardController leaderboardController) 
    {
        this.leaderboardController = leaderboardController;
        UpdateOrientation();
    }

    public void AssembleInEditor() 
    {
        if (leaderboardController != null)
        {
            // FindChild looks only at direct children by name; if either anchor is missing,
            // neither leaderboard is moved.
            Transform lControllerTransform = gameObject.transform.FindChild("LeaderboardTransformL");
            Transform pControllerTransform = gameObject.transform.FindChild("LeaderboardTransformP");
            if (lControllerTransform != null && pControllerTransform != null) 
            { 
                leaderboardController.leaderboardL.transform.position = lControllerTransform.position;
                leaderboardController.leaderboardP.transform.position = pControllerTransform.position;           
            }
        }

        // Set even when no leaderboard was moved.
        wasInspectorInitialized = true;
    }

    /// <summary>
    /// Reverse of AssembleInEditor: the anchor children take the leaderboards' current positions.
    /// </summary>
    public void UpdateTransforms() 
    {
        if (leaderboardController != null)
        {
            Transform lControllerTransform = gameObject.transform.FindChild("LeaderboardTransformL");
            Transform pControllerTransform = gameObject.transform.FindChild("LeaderboardTransformP");
            if (lControllerTransform != null && pControllerTransform != null)
            {
                lControllerTransform.position = leaderboardController.leaderboardL.transform.position;
                pControllerTransform.position = leaderboardController.leaderboardP.transform.position;
            }
        }
    }

    public void UpdateOrientation() 
    {
        // Only LandscapeLeft and Portrait are handled; any other orientation logs a warning and
        // leaves both leaderboards as they were. With no leaderboard set, nothing happens.
        ScreenOrientation orientation = TransitionManager.GetCurrentScreenOrientation();
        if(leaderboardController != null) 
        {
            if (orientation == ScreenOrientation.LandscapeLeft) 
            {
                if(leaderboardController.leaderboardL != null) 
                {
                    leaderboardController.leaderboardL.SetActive(true);
                }
                if(leaderboardController.leaderboardP != null) 
                {
                    leaderboardController.leaderboardP.SetActive(false);
                }
            } else if (orientation == ScreenOrientation.Portrait) 
            {
                if(leaderboardController.leaderboardL != null) 
                {
                    leaderboardController.leaderboardL.SetActive(false);
                }
                if(leaderboardController.leaderboardP != null) 
                {
                    leaderboardController.leaderboardP.SetActive(true);
                }
            } else 
            {
                Debug.LogWarning("Unexpected orientation in DialogCOntroller.UpdateOrientation()");
            }
        }
    }

    void OnDialogFinished() {
        // Passes this whole dialog game object, not just the popup component, to the pop request.
        PopupManager.Instance.RequestPop(gameObject, true);
    }
}
