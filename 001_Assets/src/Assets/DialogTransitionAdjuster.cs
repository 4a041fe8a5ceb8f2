/*
 * Moves and scales the parent dialog to fit the current screen orientation. Start parks the dialog
 * far off screen, subscribes to the TransitionManager orientation event and calls the handler
 * once. Each event starts a coroutine that waits a frame and then offsets the dialog by the
 * negated local position of the landscape or portrait bounds mesh. It shrinks the dialog uniformly
 * when the cropped root height or width is smaller than that mesh's scale, then tells the
 * DialogController. OnDestroy removes the subscription.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogTransitionAdjuster : MonoBehaviour
{
	public MeshFilter landscapeBounds;
	public MeshFilter portraitBounds;

	// Keep track of which dialog is it
	GameObject targetDialog;
	DialogController dialogController;

	TransitionManager manager;

	public Camera mainCamera; 

	/// <summary>
	/// Fractions of the UI root's manual height (landscape) or width (portrait) that the dialog may
	/// fill.
	/// </summary>
	public float landscapeCrop = 0.85f;
	public float portraitCrop = 0.95f;

	void Start() 
	{
		// Assumes this component sits on a direct child of the dialog; the dialog's own parent
		// must carry the UIPanel read later.
		targetDialog = transform.parent.gameObject;
		// Move off screen initially
		targetDialog.transform.localPosition = new Vector3( 100000f, 0f, 0f );		

		dialogController = targetDialog.GetComponent<DialogController>();
		manager = (TransitionManager)FindObjectOfType( typeof( TransitionManager ) );
		if ( manager != null ) 
		{
			manager.OrientationChangedEvent += OnOrientationChanged;
			// Safe to run before mainCamera is assigned below, because the coroutine yields once
			// before it reads the camera.
			OnOrientationChanged( TransitionManager.GetCurrentScreenOrientation() );
		}

		mainCamera = Camera.main;
		if( mainCamera == null )
		{
			mainCamera =  FindObjectOfType<Camera>();
			if( mainCamera == null )
			{
				Debug.LogError( "Could not find main camera!" );
			}
		}
	}

	void OnDestroy() 
	{
		if ( manager != null ) {
			manager.OrientationChangedEvent -= OnOrientationChanged;
		}
	}

	void OnOrientationChanged(ScreenOrientation currentScreenOrientation)
	{
		// Coroutines can only be started on an active object, so events that arrive while this
		// object is inactive are skipped.
		if ( gameObject.activeSelf == true ) 
		{
			StartCoroutine( PerformOrientationUpdate( currentScreenOrientation ) );
		}
	}
	
	/// <summary>
	/// Only LandscapeLeft and Portrait are handled; any other orientation leaves the offset at zero
	/// and the scale at 1.
	/// </summary>
	IEnumerator PerformOrientationUpdate(ScreenOrientation currentScreenOrientation) 
	{
		//Wait until end of frame to get other updated re-sizings
		yield return 0;

		// Now that it has been generated at the proper location, move it to zero
		targetDialog.transform.localPosition = Vector3.zero;

		UIPanel parentPanel = targetDialog.transform.parent.GetComponent<UIPanel>();
		float boundaryHeight = 0f;
		float boundaryWidth  = 0f;

		float xOffset = 0f;
		float yOffset = 0f;
		float newScale = 1f;

		if ( currentScreenOrientation == ScreenOrientation.LandscapeLeft )
		{
			xOffset = -landscapeBounds.transform.localPosition.x;
			yOffset = -landscapeBounds.transform.localPosition.y;

			Camera curCamera = Camera.main ?? mainCamera;

			if( curCamera != null )
			{
				// TransitionManager sets the orthographic size to 1 or 1.34, so this guard skips
				// sizing only when the camera is smaller than that.
				if( curCamera.orthographicSize >= 1f && parentPanel != null )
				{
					boundaryHeight = parentPanel.root.manualHeight * landscapeCrop;
				}
			}
			else
			{
				Debug.LogError( "Could not find main camera.");
			}

			// A zero boundary means nothing was measured, so the scale stays 1.
			if( Mathf.Approximately( boundaryHeight, 0f ) == false  )
			{
				if (boundaryHeight < landscapeBounds.transform.localScale.y) 
				{
					// This only shrinks, never enlarges: with manualHeight 720 and crop 0.85 the
					// boundary is 612, so a bounds scale of 800 gives 612 / 800 = 0.765.
					newScale = boundaryHeight / landscapeBounds.transform.localScale.y;
				}
			}
		}
		else if ( currentScreenOrientation == ScreenOrientation.Portrait)
		{
			xOffset = -portraitBounds.transform.localPosition.x;
			yOffset = -portraitBounds.transform.localPosition.y;

			Camera curCamera = Camera.main ?? mainCamera;
			if( curCamera != null )
			{
				if( curCamera.orthographicSize >= 1f && parentPanel != null )
				{
					boundaryWidth = parentPanel.root.manualWidth * portraitCrop;
				}
			}
			else
			{
				Debug.LogError( "Could not find main camera.");
			}

			if( Mathf.Approximately( boundaryWidth, 0f ) == false  )
			{
				// Portrait uses width the same way: with manualWidth 1080 and crop 0.95 the
				// boundary is 1026, so a bounds scale of 1200 gives 0.855.
				if (boundaryWidth < portraitBounds.transform.localScale.x) {
					newScale = boundaryWidth / portraitBounds.transform.localScale.x;
				}
			}
		}
		Debug.Log ("Boundaries - Height: " + boundaryHeight + " , width: " + boundaryWidth);
		// Specify how far to move the dialog
		targetDialog.transform.localPosition = new Vector3( xOffset, yOffset, 0 ) ;

		// Resize this based on available area
		targetDialog.transform.localScale = new Vector3( newScale, newScale, newScale );

		// Let the dialog know, so it can adjust additional properties such as layer masks
		if( dialogController != null )
		{
			dialogController.UpdateOrientation();
		}
	}
}
