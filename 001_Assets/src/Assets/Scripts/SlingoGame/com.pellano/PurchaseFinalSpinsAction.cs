/// <summary>
/// An action that is taken when a player attempts to buy final spins
/// </summary>
using System;
using System.Collections.Generic;
public class PurchaseFinalSpinsAction: IDisposable, IPurchaseAction
{
	public delegate void PurchaseActionCompleteDelegate(int spins);
	public event PurchaseActionCompleteDelegate PurchaseActionCompleteEvent;

	private int SpinsToPurchase;
	private int Cost;
	

	/// <summary>
	/// Initialize takes a reference to the PurchaseItem object that has the details about what action 
	/// needs to be taken. This method is expected to called once right after instantiation.
	/// </summary>
	public void Initialize(int numSpinners, int cost)
	{
		this.SpinsToPurchase = numSpinners;
		Cost = cost;
	}

	/// <summary>
	/// Execute, as mentioned earlier, is called within the PurchasePopupController as a visual treatment.
	/// </summary>
	public void Execute()
	{
		// The cost is charged only in premium gold, keyed by the enum's name string.
		Dictionary<string, int> d = new Dictionary<string, int> {
			{CurrencyType.PREMIUM_GOLD.ToString(), Cost},
		};
		// Currency is reduced before the spins are added, and listeners hear only after both
		// steps.
		NetworkWrapper.Instance.ReduceCurrency(d, "gameplay_extra_spins");
		SlingoKingdom.instance.currentGame.gameData.AddExtraSpins(SpinsToPurchase, SpinType.EXTRA_PREMIUM);
		if (PurchaseActionCompleteEvent != null)
		{
			PurchaseActionCompleteEvent(SpinsToPurchase);
		}
	}

	/// <summary>
	/// Returns the final spins that will be purchased
	/// </summary>
	public int GetSpins()
	{
		return SpinsToPurchase;
	}

	/// <summary>
	/// Dropping every subscriber stops the action from keeping handler owners reachable.
	/// </summary>
	public void Dispose() 
	{
		PurchaseActionCompleteEvent = null;
	}
}
