/*
 * Keeps a local position per aspect type and moves this transform to the one stored for the chosen
 * type; stored entries can also be edited in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformAdjuster : MonoBehaviour {

	public AspectType targetPlatform;
	public List<PlatformAdjusterData> platformAdjusterDataList;
	
	Vector3 localPosition;
	
	public void SetAspectType(AspectType type)
	{
		targetPlatform = type;
		localPosition = GetPositionByPlatform(targetPlatform);
		transform.localPosition = localPosition;
	}
	
	public Vector3 GetPositionByPlatform(AspectType type) {
		if(platformAdjusterDataList != null && platformAdjusterDataList.Count > 0) {
			// Expects an entry for the type whenever the list has any; a null or empty list keeps
			// the current local position.
			PlatformAdjusterData data = platformAdjusterDataList.Find(x => (x.platform == type));
			
			return data.position;
		}
		
		return transform.localPosition;
	}
	
	public PlatformAdjusterData GetDataByPlatform(AspectType type) {
		return platformAdjusterDataList.Find(x => x.platform == type);
	}
	
	public void SetPlatformPosition(AspectType type, Vector3 position) {
		PlatformAdjusterData data = GetDataByPlatform(type);
		// The entry is a class, so this edits the list's own element.
		data.position = position;
	}
}


[System.Serializable]
public class PlatformAdjusterData {
	
	public AspectType platform;
	public Vector3 position;
}
