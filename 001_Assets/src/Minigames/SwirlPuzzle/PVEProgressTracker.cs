/*
 * Moves this object along the straight line from start to finish. Setting Progress (0 to 1)
 * recomputes a target point on that line, and Update steps toward it each frame by at most
 * maxMoveDistance world units.
 */
using System;

using UnityEngine;

public class PVEProgressTracker : MonoBehaviour {

    public Transform start;
    public Transform finish;
    public float progress = 0f;
    Vector3 targetPosition;

    public float maxMoveDistance = 1f;

    public float Progress {
        get {
            return this.progress;
        }
        set {
            this.SetProgress(value);
        }
    }

    private void Awake() {
    
	}
	
    private void Start () {
        this.SetProgress(0f, true);
    }

	private void Update () {

        this.transform.position = Vector3.MoveTowards(this.transform.position, this.targetPosition, this.maxMoveDistance);
	}


    private void SetProgress(float progress, bool immediate = false) {

        if(progress < 0f || progress > 1f) {
            Debug.LogError("PVEProgressTracker.SetProgress(): progress out of bounds!");
        }


        this.progress = progress;
        // Vector3.Lerp clamps t to 0..1, so an out-of-range value is stored and logged but the
        // target still lands on an endpoint. For example, 0.25 between x=0 and x=8 gives x=2.
        this.targetPosition = Vector3.Lerp(this.start.position, this.finish.position, this.progress);

        if(immediate) {
            this.transform.position = this.targetPosition;
        }

    }
}
