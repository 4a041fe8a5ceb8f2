/*
 * Fakes an NGUI touch at a world position. The point is projected to screen space with the main
 * camera and written into touch slot 0. It is then raycast, and the object it hits gets a press
 * and a release through UICamera.ProcessTouch.
 */
using UnityEngine;

public class TouchUtils
{
	
	public static UICamera uiCamera;
	
	public static void CreateTouch( Vector3 worldPoint )
	{
		if( uiCamera == null )
		{
			uiCamera = GameObject.FindObjectOfType<UICamera>();
		}

		Vector3 scrPt = Camera.main.WorldToScreenPoint( worldPoint );

		// take care of UI touch
		UICamera.RemoveTouch(0);
		UICamera.MouseOrTouch mt = UICamera.GetTouch(0);
		mt.pos = scrPt;

		Ray ray = UICamera.currentCamera.ScreenPointToRay(scrPt);
		RaycastHit hit;
		Physics.Raycast(ray, out hit);
		UICamera.lastHit = hit;
		// With no collider under the point, lastHit holds the empty hit and touch 0 keeps its new
		// position, but nothing is pressed.
		if (hit.collider == null)
			return;
		
		mt.current = hit.collider.gameObject;
		mt.pressedCam = Camera.main;
		UICamera.currentTouch = mt;
		UICamera.hoveredObject = hit.collider.gameObject;
		uiCamera.ProcessTouch(true, true);
	}
}
