using System.Collections.Generic;

/// <summary>
/// Command to enter Slingorama bonus round
/// </summary>
public class SlingoramaCheat : BaseCheat {
	public SlingoramaCheat() {
		commandName = "slingoramatime";
		description = "Start SlingoramaTime";
		targetScene = SceneMode.ClassicMode;
	}
	
	public override void OnCommand(List<string> args = null) 
	{
		// Ignores args and does not check targetScene before starting the bonus game.
		SlingoKingdom.instance.StartBonusGame();
	}
}
