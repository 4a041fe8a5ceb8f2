/*
 * Keeps a vertically scrolling map camera within the map's top and bottom limits and puts it on a
 * level node at startup. Once map nodes are ready, it works out the camera's half-width from the
 * drag bounds collider, picks a level, positions the camera there and starts listening for
 * resolution changes. Presses and drags on the background are tracked, so that on release, or once
 * vertical momentum drops to within ±10, a camera past the snap limits is eased back. UpdateCamera
 * sets the snap limits that CheckDragPosition and Update rely on.
 */
using UnityEngine;
using System.Collections;
using com.pellano.slingo.events;
using com.pellano.slingo.data;
using com.pellano.slingo.player;

[ExecuteInEditMode]
public class MapCamera : MonoBehaviour
{
    [SerializeField] private GameObject BackgroundGroup = null;
    [SerializeField] private Transform MaxMapPosition = null;
    [SerializeField] private Transform MinMapPosition = null;
    [SerializeField] private UIDraggableCamera dragCamera = null;
	[SerializeField] private UIViewport Viewport = null;
    [SerializeField] private float smoothing = 7f;

    private bool wasDragging = false;
    private bool wasMovingWithMomentum = false;
    private Vector3 cameraSnapMin;
    private Vector3 cameraSnapMax;
    private float HorizontalExtent;

	private void Awake()
	{
        if (BackgroundGroup != null)
        {
            UIEventListener.Get(BackgroundGroup).onPress += MapOnPress;
            UIEventListener.Get(BackgroundGroup).onDrag += MapOnDrag;
        }

        if(TransitionManager.GetCurrentScreenOrientation() == ScreenOrientation.LandscapeLeft)
        {
            // Sets a fixed starting position for landscape-left; InitializeCamera later replaces
            // it with a node or clamped position.
            transform.position = new Vector3(0.0f, 0.2f);
        }

        if (Application.isPlaying)
        {
            if (!MaxMapPosition)
            {
                Debug.LogError("MaxMapPosition should not be null");
            }

            if (!MinMapPosition)
            {
                Debug.LogError("MinMapPosition should not be null");
            }
        }
    }

    // Use this for initialization
    private void Start()
	{
        if (Application.isPlaying)
        {
            if(!MapManager.instance.MapNodesReady())
            {
                MapManager.instance.MapNodesLoadedEvent += OnMapNodesLoaded;
            }
            else
            {
                OnMapNodesLoaded();
            }
        }
    }

    private delegate void UpdateMethods();
    /// <summary>
    /// Starts with an empty handler so the event can be invoked every frame without a null check.
    /// </summary>
    private event UpdateMethods updateMethods = () => { return; };
    private void Update()
    {
        // Runs only after a release that left momentum, so the bounds check waits until coasting
        // has slowed to within ±10 on y.
        if(dragCamera.currentMomentum.y <= 10 && dragCamera.currentMomentum.y >= -10 && wasMovingWithMomentum)
        {
            CheckDragPosition();
            wasMovingWithMomentum = false;
        }
        updateMethods();
    }

    private void OnDestroy()
    {
        EventDispatcher.RemoveListener(SlingoEventType.RESOLUTION_CHANGED, OnResolutionChanged);
    }

    private void MapOnPress(GameObject go, bool pressed)
    {
        if (!pressed && wasDragging)
        {
            wasDragging = false;
            CheckDragPosition();
            // Non-zero momentum means the camera is still coasting, so Update repeats the check
            // once it slows.
            if (dragCamera.currentMomentum.y != 0.0f)
            {
                wasMovingWithMomentum = true;
            }
        }
    }

    private void MapOnDrag(GameObject go, Vector2 delta)
    {
        wasDragging = true;
    }

    private void CheckDragPosition()
    {
        var newPos = transform.position;
        if (newPos.y < cameraSnapMin.y)
        {
            StartCoroutine(SnapBackCamera(cameraSnapMin));
        }
        else if (transform.position.y > cameraSnapMax.y)
        {
            StartCoroutine(SnapBackCamera(cameraSnapMax));
        }
    }

    private IEnumerator SnapBackCamera(Vector3 targetPosition)
    {
        // Each frame closes a fraction smoothing × deltaTime of the remaining gap, e.g. 7 × 1/60 ≈
        // 0.117, so about 11.7%, until within 0.05 units.
        while (Vector3.Distance(transform.position, targetPosition) > 0.05f)
        {
            transform.position = Vector3.Lerp(transform.position, targetPosition, smoothing * Time.deltaTime);
            yield return null;
        }
    }

    private void OnMapNodesLoaded()
    {
        // Unsubscribing makes the handler run once when it came from the event; removing a handler
        // that was never added does nothing.
        MapManager.instance.MapNodesLoadedEvent -= OnMapNodesLoaded;
        EventDispatcher.AddListener(SlingoEventType.RESOLUTION_CHANGED, OnResolutionChanged);
        InitializeCamera();
    }

    private void InitializeCamera()
    {
        var box = dragCamera.rootForBounds.GetComponent<Collider>() as BoxCollider;
        float dragCameraHorizontalExtent = box.size.x;
        // Half the box width in world units, e.g. size.x 4 and lossyScale.x 0.5 give 1.
        HorizontalExtent = dragCameraHorizontalExtent * 0.5f * dragCamera.rootForBounds.lossyScale.x;

        Player current = DataManager.Instance.GetCurrentPlayer();
        // A null stat means the camera has not been set up yet this session, so the first call
        // uses the last unlocked level and later calls use the last played one.
        string cameraInitializedStat = current.GetSessionStat(SessionStatCodes.CAMERA_INIT);
        bool didCameraInitialize = false;

        // first time initializing the camera
        if(cameraInitializedStat == null)
        {
            didCameraInitialize = true;
            current.SetSessionStat(SessionStatCodes.CAMERA_INIT, "1");
        }

        string levelId = string.Empty;
        DataManager dataManager = DataManager.Instance;
        if (dataManager != null && dataManager.GetCurrentPlayer() != null)
        {
            if (didCameraInitialize)
            {
                levelId = dataManager.GetLevelIdByIndex(dataManager.GetLastUnlockedLevelIndex());
            }
            else
            {
                // get level id of last played level
                levelId = dataManager.GetCurrentPlayer().LastPlayedLevelId;
            }
        }

        Vector3 newCameraPosition = GetNodeTransformPosition(levelId);
        // Vector3.zero stands for "no node position", so the current position is kept; a node at y
        // 0 is treated the same way.
        if (newCameraPosition == Vector3.zero) newCameraPosition = transform.position;
        UpdateCamera(newCameraPosition);
    }

    private void OnResolutionChanged(IEvent evt)
    {
        UpdateCamera(transform.position);
    }

    private void UpdateCamera(Vector3 newCameraPosition)
    {
        if (dragCamera == null)
        {
            Debug.LogWarning("DragCamera is null");
            return;
        }
            
        // Scales the half-width by screen aspect to get the half-height, e.g. 1920 / 1080 × 1 ≈
        // 1.78.
        float VerticalCameraExtent = ((float)Screen.height / (float)Screen.width) * HorizontalExtent;
        if (Viewport != null)
		{
			Viewport.fullSize = VerticalCameraExtent;
		}

		if (dragCamera != null)
		{
			dragCamera.scale = new Vector2(0f, VerticalCameraExtent);
		}

        var cameraExtentOffset = new Vector3(0, VerticalCameraExtent, 0);
        // Insets the limits by the half-height so the view stays between the markers, e.g. markers
        // at 0 and 10 with 1.78 give allowed y from 1.78 to 8.22.
        cameraSnapMin = MinMapPosition.position + cameraExtentOffset;
        cameraSnapMax = MaxMapPosition.position - cameraExtentOffset;

        // if cam is outside of snap bounds, reset it to be safely inside
        if (newCameraPosition.y < cameraSnapMin.y)
        {
            // Clamping resets x and z to 0; if the limits overlap, the max check runs second and
            // wins.
            newCameraPosition = new Vector3(0f, cameraSnapMin.y);
        }
        if (newCameraPosition.y > cameraSnapMax.y)
        {
            newCameraPosition = new Vector3(0f, cameraSnapMax.y);
        }

        transform.position = newCameraPosition;
    }

    private Vector3 GetNodeTransformPosition(string nodeId)
    {
        Vector3 nodePosition = Vector3.zero;

        if (MapManager.instance.MapNodesReady())
        {
            MapNode node = MapManager.instance.GetNearestNodeForLevel(nodeId);
            // Only the token's y is used, so the camera stays centered horizontally.
            nodePosition = new Vector3(0, node.playerTokenTransform.position.y);
        }

        return nodePosition;
    }
}
