/*
 * Plain data holder pairing an objective type with score, ringos, friend name, picture and id.
 */
using UnityEngine;

public class ScoreObjective
{
	public ScoreObjectiveType objectiveType;

	public int score;
	public int ringos;
	
	public string friendName;
	public Texture picture;

	public string id;
}
