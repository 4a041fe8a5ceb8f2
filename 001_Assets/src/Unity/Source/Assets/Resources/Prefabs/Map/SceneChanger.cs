/*
 * Drives a map screen's next or previous map control. Init works out from the current map number
 * which neighbouring map the control points to. EvaluateState combines that with the player's
 * furthest reached map to pick a locked, unlocked or coming-soon state, and UpdateView shows the
 * button or label to match. Start runs these three in order, and the player-data and gate-unlocked
 * events rerun EvaluateState so the control can unlock without a scene reload. AttemptSceneChange
 * loads the stored target scene.
 */
using UnityEngine;

using com.pellano.slingo.data;
using com.pellano.slingo.events;

public class SceneChanger : MonoBehaviour {
    public enum SceneChangerType {
        NEXT,
        PREVIOUS
    };

    private enum SceneChangerState {
        UNDEFINED,
        MAP_LOCKED,
        MAP_UNLOCKED,
        MAP_COMING_SOON
    }
    
    /** Labels **/
    public UILabel              Label;

    /** Scene Changing **/
    public UIButton             ChangeSceneButton;
    public SceneChangerType     Type;
    private string              ComingSoonMessage;
    private readonly string     LOC_COMING_SOON                 = "scene_changer_coming_soon";
    
    /** Info **/
    private int                 CurrentMapNumber                = -1;
    /// <summary>
    /// Starts as UNDEFINED, the enum's first value, so the first EvaluateState always sees a change
    /// and draws the view.
    /// </summary>
    private SceneChangerState   CurrentState;
    private SceneMode           TargetMapScene;
    private bool                TargetMapExists;

    
    /// <summary>
    /// Listeners added here are removed in OnDestroy, so the dispatcher stops calling this
    /// component once it is destroyed.
    /// </summary>
    private void Awake() {
        EventDispatcher.AddListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
        EventDispatcher.AddListener(SlingoEventType.GATE_UNLOCKED, OnGateUnlocked);
    }
    
    /// <summary>
    /// Order matters: EvaluateState reads CurrentMapNumber and TargetMapExists, which Init fills
    /// in.
    /// </summary>
    private void Start() {
        LocalizeText();
        Init();
        EvaluateState();
    }

    private void OnDestroy() {
        EventDispatcher.RemoveListener(SlingoEventType.PLAYER_DATA_CHANGED, OnPlayerDataChanged);
        EventDispatcher.RemoveListener(SlingoEventType.GATE_UNLOCKED, OnGateUnlocked);
    }
    
    private void LocalizeText() {
        ComingSoonMessage = Localization.Get(LOC_COMING_SOON);
    }
    
    private void Init() {
        // The map count is fixed here, so a NEXT changer on map 7 finds no target and later shows
        // the coming-soon label.
        int totalMaps = 7;
        CurrentMapNumber = MapManager.instance.GetCurrentMapNumber();
        
        // A map number of zero or less means the scene is not a map; the target fields are then
        // left unset.
        if(CurrentMapNumber > 0) {
            if(Type == SceneChangerType.NEXT) {
                // Example: NEXT on map 3 targets map 4; on map 7, 7 > 7 is false, so there is no
                // target. PREVIOUS on map 1 likewise has none.
                TargetMapExists = totalMaps > CurrentMapNumber;
                
                if(TargetMapExists) {
                    TargetMapScene = LookupSceneEnum(CurrentMapNumber + 1);
                }
            } else if(Type == SceneChangerType.PREVIOUS) {
                TargetMapExists = CurrentMapNumber > 1;

                if(TargetMapExists) {
                    TargetMapScene = LookupSceneEnum(CurrentMapNumber - 1);
                }
            }
        }
        else {
            Debug.LogError("Scene \"" + Application.loadedLevelName + "\" is not valid for use with SceneChanger.");
        }
    }
    
    /// <summary>
    /// NEXT is unlocked once the player's furthest reached map is at least the next map number,
    /// coming soon when there is no next map, and locked otherwise; PREVIOUS is always set
    /// unlocked.
    /// </summary>
    private void EvaluateState() {
        // Cache the current state to determine if we need to update the View.
        SceneChangerState cacheState = CurrentState;
        
        if(Type == SceneChangerType.NEXT) {
            if(TargetMapExists) {
                int MaxAvailableMapReached = DataManager.Instance.GetCurrentPlayer().MaximumAvailableMapReached;
                // Example: on map 3 with a furthest reached map of 4, 4 >= 4 unlocks; with 3 it
                // stays locked.
                if(MaxAvailableMapReached >= (CurrentMapNumber + 1)) {
                    CurrentState = SceneChangerState.MAP_UNLOCKED;
                }
                else {
                    CurrentState = SceneChangerState.MAP_LOCKED;
                }
            }
            else {
                CurrentState = SceneChangerState.MAP_COMING_SOON;
            }
        }
        else if (Type == SceneChangerType.PREVIOUS) {
            CurrentState = SceneChangerState.MAP_UNLOCKED;
        }

        // The view is only redrawn on a real change, so repeated events with the same outcome
        // leave it alone.
        if(CurrentState != cacheState) {
            UpdateView();
        }
    }
    
    /// <summary>
    /// The button is shown and enabled only when unlocked, and the label only when coming soon, so
    /// the locked state shows neither.
    /// </summary>
    private void UpdateView() {
        if(ChangeSceneButton) {
            if(CurrentState == SceneChangerState.MAP_UNLOCKED) {
                ChangeSceneButton.gameObject.SetActive(true);
                ChangeSceneButton.isEnabled = true;
            }
            else {
                ChangeSceneButton.gameObject.SetActive(false);
            }
        }
        
        if(Label) {
            if(CurrentState == SceneChangerState.MAP_COMING_SOON) {
                if(Label != null) {
                    Label.gameObject.SetActive(true);
                }
            }
            else {
                if(Label != null) {
                    Label.gameObject.SetActive(false);
                }
            }
        }
    }

    private void OnPlayerDataChanged(IEvent e) {
        EvaluateState();
    }

    private void OnGateUnlocked(IEvent e) {
        EvaluateState();
    }
    
    /// <summary>
    /// Called from the button; loading is skipped when the lookup fell back to SceneMode.NONE.
    /// </summary>
    public void AttemptSceneChange() {
        if(TargetMapScene != SceneMode.NONE) {
            LoadingManager.SwitchToScene(TargetMapScene);
        }
    }

    /// <summary>
    /// Builds the enum name from the map number, with no suffix for map 1: 1 gives "MapMode" and 4
    /// gives "MapMode4". A name with no matching member is logged and NONE is returned instead of
    /// the exception.
    /// </summary>
    private SceneMode LookupSceneEnum(int mapNumber) {
        string mapPostfix = mapNumber == 1 ? string.Empty : mapNumber.ToString();
        SceneMode mode = SceneMode.NONE;
        try {
            mode = (SceneMode)System.Enum.Parse(typeof(SceneMode), "MapMode" + mapPostfix);
        }
        catch(System.Exception) {
            Debug.LogWarning("SceneMode enum \"MapMode" + mapPostfix + "\" does not exist");
        }
        return mode;
    }
}
