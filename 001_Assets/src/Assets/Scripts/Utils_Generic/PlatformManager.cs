/*
 * Classifies the screen's aspect ratio into one of a fixed set of categories and pushes that
 * category to every PlatformAdjuster under the UIRoot. Start collects the adjusters once, computes
 * the nearest category and broadcasts it unless no category matched. The adjuster array is cached
 * and shared by the property and BroadcastAspectType.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
	#region members
	private PlatformAdjuster[] platformAdjustersArray;

	private AspectType AspectType;

	public static readonly PlatformInfo[] platformInfoArray = {
		new PlatformInfo(AspectType.ASPECT_3_2, 3.0f / 2.0f),
		new PlatformInfo(AspectType.ASPECT_4_3, 4.0f / 3.0f),
		new PlatformInfo(AspectType.ASPECT_5_3, 5.0f / 3.0f),
		new PlatformInfo(AspectType.ASPECT_16_9, 16.0f / 9.0f),
		new PlatformInfo(AspectType.ASPECT_8_5, 8.0f / 5.0f),
	};
	#endregion
	public PlatformAdjuster[] PlatformAdjustersArray
	{
		get
		{
			// Looks the adjusters up on first access only. Later hierarchy changes are not picked
			// up unless the array is reassigned.
			if (this.platformAdjustersArray == null)
			{
				UIRoot uiroot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
				this.platformAdjustersArray = uiroot.GetComponentsInChildren<PlatformAdjuster>();
			}

			return this.platformAdjustersArray;
		}

		set
		{
			this.platformAdjustersArray = value;
		}
	}

	public AspectType GetAspectType()
	{
		return this.AspectType;
	}

	public void SetAspectType(AspectType type)
	{
		this.AspectType = type;
	}

	public void BroadcastAspectType(AspectType type)
	{
		this.AspectType = type;

		// Uses the field, not the property, so a broadcast before Start or the first property read
		// only updates the stored type.
		if (this.platformAdjustersArray != null)
		{
			if (this.platformAdjustersArray.Length > 0)
			{
				for (int i = 0; i < this.platformAdjustersArray.Length; i++)
				{
					PlatformAdjuster pa = this.platformAdjustersArray[i];
					pa.SetAspectType(this.AspectType);
				}
			}
		}
    }

	void Awake()
	{
	}

	void Start()
	{
		UIRoot uiroot = FindObjectOfType(typeof(UIRoot)) as UIRoot;

		if (this.platformAdjustersArray == null)
		{
			this.platformAdjustersArray = uiroot.GetComponentsInChildren<PlatformAdjuster>();
		}

		AspectType aspectType = ComputeAspectType();

		if (aspectType != AspectType.INVALID)
		{
			BroadcastAspectType(aspectType);
		}

		Debug.Log("platform type = " + this.AspectType);
	}

	// Score the platform info array, returning closest aspect.
	public static AspectType ComputeAspectType()
	{
		float aspect = 1f;

		float screenWidth = Screen.width;
		float screenHeight = Screen.height;

		// Dividing the longer side by the shorter maps portrait and landscape to the same
		// category. For example, 768x1024 and 1024x768 both give 1.333 and ASPECT_4_3.
		if (screenWidth > screenHeight)
		{
			aspect = screenWidth / screenHeight;
		}
		else
		{
			// let w be smallest dimension
			aspect = screenHeight / screenWidth;
		}

		AspectType type = AspectType.INVALID;
		// The nearest ratio wins, and on a tie the earlier array entry is kept because the test is
		// strict. A 2436x1125 screen gives 2.165, closest to 16:9 at 0.387 away. INVALID comes
		// back only if nothing is within 100, such as when a zero-size dimension makes the ratio
		// infinite or NaN.
		float minDistance = 100f;

		for (int i = 0; i < platformInfoArray.Length; i++)
		{
			PlatformInfo info = platformInfoArray[i];
			float distance = Mathf.Abs(info.aspect - aspect);

			if (distance < minDistance)
			{
				minDistance = distance;
				type = info.type;
			}
		}

		return type;
	}
}
