/*
 * One inventory row: shows a powerup's name and count, and turns its three buttons into events
 * that add one unit by cheat, consume one unit, or consume the whole count shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.events;

public class InventoryPanelItem : MonoBehaviour
{
	public Text PowerupNameText;
	public Text QuantityText;
	public Button AddButton;
	public Button ConsumeButton;
	public Button ZeroButton;
	
	public void Initialize( PowerupType powerupType, int quantity )
	{
		this.gameObject.name = "Inventory Item (" + powerupType + ")";
		PowerupNameText.text = powerupType.ToString();
		QuantityText.text = quantity.ToString();

		// Each listener captures powerupType, so a row always acts on the type it was initialized
		// with.
		AddButton.onClick.AddListener(
			delegate {
				AddPowerup( powerupType );
			} );
		
		ConsumeButton.onClick.AddListener(
			delegate {
				ConsumePowerup( powerupType );
			} );
			
		ZeroButton.onClick.AddListener(
			delegate {
				ZeroPowerup( powerupType );
			} );
	}

	void OnDestroy()
	{
		if ( AddButton != null ) {
			AddButton.onClick.RemoveAllListeners();
		}

		if ( ConsumeButton != null ) {
			ConsumeButton.onClick.RemoveAllListeners();
		}
	}

	public void UpdateQuantity( int quantity )
	{
		QuantityText.text = quantity.ToString();
	}
	
	void ConsumePowerup( PowerupType powerupType )
	{
		Dictionary<PowerupType, int> stock = new Dictionary<PowerupType, int>();
		stock[ powerupType ] = 1;
		EventDispatcher.TriggerEvent( new ConsumeInventoryLocalEvent( stock ) );
	}

	void ZeroPowerup( PowerupType powerupType )
	{
		Dictionary<PowerupType, int> stock = new Dictionary<PowerupType, int>();
		// Consumes exactly the number currently displayed: with "5" on screen, the event asks to
		// consume 5, the whole displayed stock.
		stock[ powerupType ] = int.Parse( QuantityText.text );
		EventDispatcher.TriggerEvent( new ConsumeInventoryLocalEvent( stock ) );
	}

	void AddPowerup( PowerupType powerupType )
	{
		// Adding goes through the cheat event path with a quantity of 1, not through a consume
		// event.
		EventDispatcher.TriggerEvent( new CheatEvent( new AddInventoryCheatParams( powerupType, 1 ) ) );
	}
}
