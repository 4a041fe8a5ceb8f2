/*
 * Fills in the minigame result callout and plays its entrance tweens. WIN uses the win labels and
 * prefixes the points text with "+". LOSE and every other result, such as SKIP, use the lose
 * labels, and the other group is deactivated. The skip layout shows a "skip" caption and the value
 * through the "minigame_coins" format. Each points label and wager label must have a
 * HOTweenComponent with tweeners named ScaleInPoints/AlphaInPoints and ScaleInWager/AlphaInWager.
 */
using System;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class WinLossCallout : MonoBehaviour
{
	public const string prefabPath = "Prefabs/Minigames/MiniGameWinLossCallout";

	public GameObject loseComponent;
	public UILabel losePointsLabel;
	public UILabel losePercentLabel;

	public GameObject winComponent;
	public UILabel winPointsLabel;
	public UILabel winPercentLabel;

	public IEnumerator Configure(int percent, int value, MiniGameResult result, bool waitForAnim = true)
	{
		HOTweenComponent pointsAnims = null;
		HOTweenComponent wageAnims = null;

		if (result == MiniGameResult.WIN)
		{
			loseComponent.SetActive(false);
			winPointsLabel.text = String.Format("+" + Localization.Localize("minigame_points"), value);
			winPercentLabel.text = String.Format(Localization.Localize("minigame_wager"), percent);
			pointsAnims = winPointsLabel.GetComponent<HOTweenComponent>();
			wageAnims = winPercentLabel.GetComponent<HOTweenComponent>();
		}
		else if (result == MiniGameResult.LOSE)
		{
			winComponent.SetActive(false);
			losePointsLabel.text = String.Format(Localization.Localize("minigame_points"), value);
			losePercentLabel.text = String.Format(Localization.Localize("minigame_wager"), percent);
			pointsAnims = losePointsLabel.GetComponent<HOTweenComponent>();
			wageAnims = losePercentLabel.GetComponent<HOTweenComponent>();
		}
		else
		{
			winComponent.SetActive(false);
			losePointsLabel.text = String.Format(Localization.Localize("minigame_skip"));
			losePercentLabel.text = String.Format(Localization.Localize("minigame_coins"), value);
			pointsAnims = losePointsLabel.GetComponent<HOTweenComponent>();
			wageAnims = losePercentLabel.GetComponent<HOTweenComponent>();
		}
			
		// get animations
		Holoville.HOTween.Tweener scaleWage = wageAnims.generatedTweeners.Find(t => t.id == "ScaleInWager");
		Holoville.HOTween.Tweener alphaWage = wageAnims.generatedTweeners.Find(t => t.id == "AlphaInWager");
		
		Holoville.HOTween.Tweener scalePoints = pointsAnims.generatedTweeners.Find(t => t.id == "ScaleInPoints");
		Holoville.HOTween.Tweener alphaPoints = pointsAnims.generatedTweeners.Find(t => t.id == "AlphaInPoints");
		
		// restart animations
		scalePoints.Restart();
		alphaPoints.Restart();
		
		scaleWage.Restart();
		alphaWage.Restart();
		
		// With waitForAnim, the coroutine ends only after the points scale tween completes.
		// Without it, it ends after one frame.
		if (waitForAnim)
		{
			yield return StartCoroutine(scalePoints.WaitForCompletion());
		}
		
		yield return null;
	}
}
