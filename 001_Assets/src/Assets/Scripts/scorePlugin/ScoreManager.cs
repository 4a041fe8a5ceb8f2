/*
 * Shows the current game's score with a half-second count-up, a progress bar and threshold stars.
 * UpdateScore reads the score from the running game, starts the count and the label tweens, then
 * calls UpdateArt. Update advances the count each frame while animating.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using com.pellano.slingo.engine.game;

public class ScoreManager : MonoBehaviour 
{
	public UILabel score;
	public UILabel scoreShadow;
	public UISlider processBar;
	public UISprite background;
	
	public System.Collections.Generic.List<ScoreStar> stars;
	
	int[] scoreRequirements = new int[]{1000,3000,6000};
	
	int currentScore = 1;
	int oldScore;
	
	bool animating;
	float timer;
	

	public void Initialize(int[] starPointRequirements)
	{
		// Any array not exactly three long becomes all zeros, so every threshold counts as met.
		if (starPointRequirements.Length != 3)
		{
			starPointRequirements = new int[3];
		}
		scoreRequirements = starPointRequirements;
		for(int i = 0; i < stars.Count-1; i++)
		{
			stars[i].Initialize();
		}
		UpdateScore();
	}

	void Update()
	{
		if (animating)
		{
			// The timer runs from 0 to 0.5 s and the lerp factor is twice that, so counting from
			// 1000 to 3000 shows 2000 at timer 0.25.
			timer = Mathf.Clamp (timer + Time.deltaTime, 0f, 0.5f);
			int s = Convert.ToInt32 (  Mathf.Lerp ((float)oldScore, (float)currentScore, timer*2f )  );
			score.text = s.ToString("N0");
			scoreShadow.text = s.ToString("N0");
			
			if (timer >= 0.5f)
			{
				animating = false;
			}
		}
	}

	public void UpdateScore()
	{
		SlingoGame slingoGame = SlingoKingdom.instance.currentGame;
		if (slingoGame != null)
		{
			
			oldScore = currentScore;
			currentScore = slingoGame.gameData.GetCurrentScore();
			
			timer = 0f;
			animating = true;
			
			score.GetComponent<HOTweenComponent>().generatedTweeners[0].GoToAndPlay(0f);			
			scoreShadow.GetComponent<HOTweenComponent>().generatedTweeners[0].GoToAndPlay(0f);
			
		}
		
		UpdateArt();
	}
	
	public void UpdateText()
	{
		
		score.text = currentScore.ToString("N0");
		scoreShadow.text = currentScore.ToString("N0");
		
		if (oldScore != currentScore)
		{
			animating = true;
		}
	}
	
	public void UpdateArt()
	{
		
		// The bar fills against the third threshold: 3000 of 6000 gives 0.5, and scores beyond it
		// clamp to full.
		float res = (float)currentScore / (float)scoreRequirements[2];
		
		processBar.value = Mathf.Clamp01(res);
		
		for( int i = 0; i < stars.Count; i++)
		{
			// Star i pairs with threshold i.
			if( currentScore >= scoreRequirements[i])
			{
				stars[i].TurnOn();
			}else
			{
				stars[i].TurnOff();
			}
		}
	}
	
}
