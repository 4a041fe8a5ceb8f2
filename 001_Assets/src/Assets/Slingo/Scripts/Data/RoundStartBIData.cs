/*
 * Holds a round's id, replay flag and purchased spinners and powerups. The constructor creates
 * both lists empty.
 */
using System.Collections.Generic;

public class RoundStartBIData
{
	public string RoundId;
	public bool IsReplay;
	public List<PurchaseItem> SpinnersPurchased;
	public List<PurchaseItem> PowerupsPurchased;

	public RoundStartBIData()
	{
		SpinnersPurchased = new List<PurchaseItem>();
		PowerupsPurchased = new List<PurchaseItem>();
	}
}
