using System.Collections.Generic;

/// <summary>
/// Before, we were passing parameters to the BIManager RoundEnd function to send the data.
/// As we added more and more parameters, it became harder to manage. This class will gather
/// all the data needed and we'll pass it to a RoundEnd function insteads, encapsulating
/// the parameters we pass. In addition, it will allow us to do some logic in the getters/setters,
/// instead of doing it inside the ScoreManager.
/// </summary>
public class RoundEndBIData
{
	public string RoundId;
	public bool Success;
	public bool IsReplay;

	public bool PatternComplete;
	public int FullCard;

	public int Ringos;
	public int Score;

	public int SpendLevel;
	public string MinigameName;
	public bool MinigameWon;
	public int MinigameBet;
	public bool MinigameSkip;

	public Dictionary<string, int> FinalSpins;

	public int GoldPromo;
	public int GoldPurchase;

	public Dictionary<PowerupType, int> PowerupsUsed;
	public int CoinsWon;
	public int SpinnersWon;

	public int RewardedVideoSpinsEarned { get; set; }

	public int TotalSpinsUsed;
	public int NextGoal;

	/// <summary>
	/// Delegating to Reset gives a new instance and a reused one the same defaults.
	/// </summary>
	public RoundEndBIData()
	{
		Reset();
	}

	public void Reset()
	{
		// Strings reset to empty rather than null, so readers can concatenate without null checks.
		RoundId = string.Empty;
		Success = false;
		IsReplay = false;

		PatternComplete = false;
		FullCard = 0;
		Ringos = 0;
		Score = 0;

		SpendLevel = 0;
		MinigameName = string.Empty;
		MinigameWon = false;
		MinigameBet = 0;
		MinigameSkip = false;

		// New dictionaries are allocated rather than cleared, so references taken before Reset
		// keep the previous round's entries.
		FinalSpins = new Dictionary<string, int>();

		GoldPromo = 0;
		GoldPurchase = 0;

		PowerupsUsed = new Dictionary<PowerupType, int>();
		CoinsWon = 0;
		SpinnersWon = 0;
		TotalSpinsUsed = 0;
		NextGoal = 0;
		RewardedVideoSpinsEarned = 0;
	}
}
