/*
 * Builds a cubic Hermite spline through the player-token points of the map nodes, in the order the
 * config lists them, and moves a GameObject along it from one node to another at a set speed.
 * Initialize must run before any move, since it fills the control points and derives the tangents
 * and segment lengths the move code reads. MoveCoroutine tracks a segment index plus a fraction,
 * spending each frame's travel through ComputeNewFraction and turning index and fraction into a
 * position with GetPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControlPoint {
    public MapNode node;
    public float lengthFromPrev;
    public Vector3 tangent = Vector3.zero;
    public float fractionFromStart = -1;
    public int splineIndex = -1;

    public Vector3 Position {
        get {
            if (node != null && node.playerTokenTransform != null) {
                return node.playerTokenTransform.position;
            } 
            return Vector3.zero;
        }
    }
}

public class PlayerTokenSpline : MonoBehaviour {

	public Transform draggablePanelTransform;
	
	private List<ControlPoint> controlPoints = new List<ControlPoint>();
	
	/// <summary>
	/// Same points keyed by config node id, so a move can find where its start and end sit on the
	/// spline.
	/// </summary>
	private Dictionary<string, ControlPoint> controlPointsDict = new Dictionary<string, ControlPoint>();
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Initialize() {
		
		foreach(string nodeId in DataManager.Instance.GetSlingoConfig().MapNodes)
		{
			if(MapManager.instance.ContainsMapNode(nodeId))
            {
				MapNode node = MapManager.instance.GetNearestNodeForLevel(nodeId);
				AddControlPoint(node, nodeId);
			}
		}
		if (controlPoints.Count < 2) {
			Debug.LogError("Can't initialize spline with less than 2 points");
		}
		
		ComputeControlPointParameters();
	}
	
	private void AddControlPoint(MapNode node, string nodeName) {
		ControlPoint cp = new ControlPoint();
		cp.node = node;
		cp.tangent = Vector3.zero;
		cp.splineIndex = controlPoints.Count;
		controlPoints.Add(cp);
		
		// Dictionary.Add throws on a repeated key, so each node id may appear only once.
		controlPointsDict.Add(nodeName, cp);
	}
	
	private void ComputeControlPointParameters() {
		ComputeTangents();
		ComputeLengths();
	}
	
	private void ComputeTangents() {		
		int indexStart = 1, indexEnd = controlPoints.Count - 1;
		for (int i = indexStart; i < indexEnd; i++) {
			int itemBefore = i - 1;
			int itemAfter = i + 1;
			
			Vector3 p0 = controlPoints[itemBefore].Position;
			Vector3 p2 = controlPoints[itemAfter].Position;
			
			// An interior tangent is half the gap between its neighbours: points at x 0, 4 and 10
			// give the middle one a tangent of 5, while the ends take 4 and 6 from their single
			// neighbour.
			controlPoints[i].tangent = (p2 - p0) / 2.0f;
		}
		
		controlPoints[0].tangent = controlPoints[1].Position - controlPoints[0].Position;
		controlPoints[indexEnd].tangent = controlPoints[indexEnd].Position - controlPoints[indexEnd - 1].Position;
	}
	
	private void ComputeLengths() {
		controlPoints[0].lengthFromPrev = 0.0f;
		
		int indexStart = 1, indexEnd = controlPoints.Count;
		for (int i = 1; i < indexEnd; i++) {
			Vector3 point2 = controlPoints[i].Position;
			Vector3 tangent2 = controlPoints[i].tangent;
			
			int item1 = i - 1;
			Vector3 point1 = controlPoints[item1].Position;
			Vector3 tangent1 = controlPoints[item1].tangent;

			// Each segment is measured as the sum of 10 straight chords along its curve.
			controlPoints[i].lengthFromPrev = ComputeLength(point1, tangent1, point2, tangent2, 10);
		}
		
		float totalLength = 0;
		int length = controlPoints.Count;
		for (int i = indexStart; i < length; i++) {
			totalLength += controlPoints[i].lengthFromPrev;
		}
		
		float sumOfLengths = 0.0f;
		for (int i = 1; i < length; i++) {
			sumOfLengths += controlPoints[i].lengthFromPrev;
			// Example: segment lengths 3 and 1 give a total of 4, so the second and third points
			// get 0.75 and 1.
			controlPoints[i].fractionFromStart = sumOfLengths / totalLength;
		}
	}
	
	public Vector3 GetPosition(int splineIndex, float fraction) {
		// Fraction 0 returns the point itself without reading the next one, which lets a move end
		// on the last point.
		if (fraction == 0.0f) {
			return controlPoints[splineIndex].Position;
		}
		
		int nextItem = splineIndex + 1;
		
		Vector3 point1 = controlPoints[splineIndex].Position;
		Vector3 tangent1 = controlPoints[splineIndex].tangent;
		Vector3 point2 = controlPoints[nextItem].Position;
		Vector3 tangent2 = controlPoints[nextItem].tangent;
		
		// The result passes through a Vector2, so z comes back as 0.
		Vector2 point = HermiteInterpolation(point1, tangent1, point2, tangent2, fraction);
		
		return point;
	}
	
	public void Move(GameObject gameObject, string startNode, string endNode, float velocity) {
		StartCoroutine(MoveCoroutine(gameObject, startNode, endNode, velocity));
	}
	
	public IEnumerator MoveCoroutine(GameObject gameObject, string startNode, string endNode, float velocity) {
		ControlPoint startPoint = controlPointsDict[startNode];
		ControlPoint endPoint = controlPointsDict[endNode];
		
		//set the tracker to the start node
		gameObject.transform.localPosition = startPoint.Position;
		
		//initial position trackers
		int targetIndex = endPoint.splineIndex;
		int currentIndex = startPoint.splineIndex;
		float currentFraction = 0.0f;
		
		//set direction
		int direction = 1;
		if (targetIndex < currentIndex) {
			direction = -1;
		}
		
		//enter the loop while moving the tracker
		bool isMoving = true;
		while (isMoving) {
			yield return null;
			
			float totalTranslation = direction * velocity * Time.deltaTime;
			// One frame's travel may cross several segments; each pass spends part of it until it
			// is used up or the target index is reached.
			while (Mathf.Abs(totalTranslation) > 0 && currentIndex != targetIndex) {
				currentFraction = ComputeNewFraction(currentIndex, currentFraction, ref totalTranslation);
				
				if (Mathf.Abs(currentFraction) >= 1) {
					currentIndex += direction;
					currentFraction = 0;
				}
			}
			
			// Reaching the target index snaps to the target point exactly, dropping any travel
			// left over.
			if (currentIndex == targetIndex) {
				currentFraction = 0.0f;
				isMoving = false;
			}
			
			if (currentFraction >= 0) {
				gameObject.transform.position = GetPosition(currentIndex, currentFraction);
			}
			else { //negative fraction means to the left of the current control point
				// Example: fraction -0.25 places the object three quarters of the way along the
				// segment that starts at currentIndex - 1.
				gameObject.transform.position = GetPosition(currentIndex -1, 1.0f + currentFraction);
			}
		}
	}

	float ComputeNewFraction(int startIndex, float startFraction, ref float remainingTranslation) {
		int direction = (remainingTranslation >= 0) ? 1 : -1;
		int nextItem = startIndex + direction;
		
		ControlPoint startPoint = controlPoints[startIndex];
		ControlPoint endPoint = controlPoints[nextItem];
		
		// Forward uses the segment ending at the next point, backward the one ending at this
		// point; each length is stored on the later point of its segment.
		float length = (remainingTranslation >= 0) ? endPoint.lengthFromPrev : startPoint.lengthFromPrev;
		float remainingLength = length * (1 - startFraction);

		float newFraction;
		
		// Forward example: length 10, start 0.4 and travel 8 leave 6 to the end, so 2 travel
		// remains and 1 is returned for the caller to step on; with travel 4 the result is 0.8.
		// Negative backward travel takes the second branch, pushing the fraction below 0 until it
		// reaches -1.
		if (remainingLength <= remainingTranslation) { 
			remainingTranslation = remainingTranslation - (direction * remainingLength);
			newFraction = 1.0f * direction;
		}
		else {
			newFraction = startFraction + (remainingTranslation / length);
			remainingTranslation = 0;
		}
		
		return newFraction;
	}

	static Vector3 HermiteInterpolation(Vector3 point1, Vector3 tangent1, Vector3 point2, Vector3 tangent2, float t) {
		float tsquared = t * t;
		float tcubed = tsquared * t;
		float twicesquared = tsquared * 2;
		float twicecubed = tcubed * 2;
		
		// Cubic Hermite weights: t = 0 gives point1 and t = 1 gives point2, with the tangents
		// shaping the curve between them.
		float a0 = twicecubed - (3 * tsquared) + 1;
		float a1 = -twicecubed + (3 * tsquared);
		float a2 = tcubed - twicesquared + t;
		float a3 = tcubed - tsquared;
		
		Vector3 point = a0 * point1 + a1 * point2 + a2 * tangent1 + a3 * tangent2;
		
		return point;
	}
	
	static float ComputeLength(Vector3 point1, Vector3 tangent1, Vector3 point2, Vector3 tangent2, int numSteps) {
		Vector3 prevPoint = point1;
		float length = 0;
		for(int step = 1; step <= numSteps; step++) {
			float t = (step / (float) numSteps);
			Vector3 thisPoint = HermiteInterpolation(point1, tangent1, point2, tangent2, t);
			length += (thisPoint - prevPoint).magnitude;
			
			prevPoint = thisPoint;
		}
		return length;
	}
}
