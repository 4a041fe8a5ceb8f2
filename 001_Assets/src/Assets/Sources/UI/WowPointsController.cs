/*
 * Shows and hides the points, bonus points and reward labels during wild animations. Awake hides
 * the object and caches each child's tween and label. Callers set the label text and then play a
 * construct tween, which activates the object. PlayDeconstruct later fades the labels, resets them
 * for reuse and hides the object again.
 */
using System.Collections;
using UnityEngine;

public class WowPointsController : MonoBehaviour
{
	public GameObject points;
	public GameObject bonusPoints;
    public GameObject rewardValue;

	HOTweenComponent pointsAnim;
	HOTweenComponent bonusPointsAnim;
    HOTweenComponent rewardValueAnim;

	UILabel pointsLabel;
	UILabel bonusPointsLabel;
    UILabel rewardValueLabel;

	/// <summary>
	/// Caches necessary components
	/// </summary>
	void Awake ()
	{
		// Starts hidden; only the construct methods activate it.
		gameObject.SetActive (false);	
		pointsAnim = points.GetComponent<HOTweenComponent>();
		bonusPointsAnim = bonusPoints.GetComponent<HOTweenComponent>();
        rewardValueAnim = rewardValue.GetComponent<HOTweenComponent>();

		pointsLabel = points.GetComponent<UILabel>();
		bonusPointsLabel = bonusPoints.GetComponent<UILabel>();
        rewardValueLabel = rewardValue.GetComponent<UILabel>();
	}

	/// <summary>
	/// Sets the points and bonus points label text
	/// </summary>
	/// <param name="pts">Points For Daub</param>
	/// <param name="bpts">Bonus points</param>
	public void SetPointsLabels(string pts, string bpts)
	{
		// Null or empty input gives an empty label, and the bonus gets a + prefix, so 300 becomes
		// +300.
		pointsLabel.text = !string.IsNullOrEmpty(pts)? pts : string.Empty;
		bonusPointsLabel.text = !string.IsNullOrEmpty(bpts)? "+" + bpts : string.Empty;
	}

    public void SetRewardLabel(string value)
    {
        rewardValueLabel.text = !string.IsNullOrEmpty(value) ? value : string.Empty;
        // Clearing both points labels leaves only the reward visible.
        pointsLabel.text = string.Empty;
        bonusPointsLabel.text = string.Empty;
    }

	/// <summary>
	/// Plays the construction tween
	/// </summary>
	public void PlayConstruct()
	{
		// Alpha is restored because the deconstruct tweens fade the labels out.
		pointsLabel.alpha = 1f;
		bonusPointsLabel.alpha = 1f;

		// If either tween component is missing, nothing is activated or played.
		if (bonusPointsAnim != null && pointsAnim != null) {
            gameObject.SetActive(true);          
			StartCoroutine(AnimationUtils.PlayTweenAndWait(this, pointsAnim, "ScaleInPoints"));
			StartCoroutine(AnimationUtils.PlayTweenAndWait(this, bonusPointsAnim, "ScaleInBonusPoints"));
		}
	}

    public void PlayRewardConstruct()
    {
        rewardValueLabel.alpha = 1f;

        if (rewardValueAnim != null)
        {
            gameObject.SetActive(true);
            // Uses the ScaleInPoints tween name on the reward's own tween component.
            StartCoroutine(AnimationUtils.PlayTweenAndWait(this, rewardValueAnim, "ScaleInPoints"));
        }
    }

	/// <summary>
	/// Plays the deconstruct tween
	/// </summary>
	public void PlayDeconstruct()
	{
		// Skipped when the object is inactive, so calling it with nothing shown does nothing.
		if (bonusPointsAnim != null && pointsAnim != null && gameObject.activeSelf){
			StartCoroutine (Deconstruct());
		}
	}
	
	IEnumerator Deconstruct()
	{			
		StartCoroutine(AnimationUtils.PlayTweenAndWait(this, pointsAnim, "AlphaOutPoints"));
        StartCoroutine(AnimationUtils.PlayTweenAndWait(this, rewardValueAnim, "AlphaOutPoints"));
        // The three fades run together, and only the bonus fade is awaited before the reset.
        yield return StartCoroutine(AnimationUtils.PlayTweenAndWait(this, bonusPointsAnim, "AlphaOutBonusPoints"));
		
		//Setting back to its original transform scale for reuse purpose
		points.transform.localScale = Vector2.zero;
		bonusPoints.transform.localScale = Vector3.zero;
        rewardValue.transform.localScale = Vector3.zero;
		pointsLabel.alpha = 1f;
		bonusPointsLabel.alpha = 1f;
        rewardValueLabel.alpha = 1f;
		
		gameObject.SetActive(false);
	}
}
