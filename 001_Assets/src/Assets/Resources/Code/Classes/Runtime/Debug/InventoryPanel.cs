/*
 * Lists a row for each powerup type with its stock count and keeps the counts in step with local
 * inventory update events. Rows are built once in Start from a template, which is then destroyed.
 * Start and each later enable ask for a fresh local inventory, so the counts refill.
 */
using UnityEngine;
using System.Collections.Generic;
using com.pellano.slingo.events;

public class InventoryPanel : DebugPanel
{
	public InventoryPanelItem InventoryItemTemplate;

	Dictionary<PowerupType, InventoryPanelItem> InventoryPanelItems;

	void Start()
	{
		InventoryPanelItems = new Dictionary<PowerupType, InventoryPanelItem>();

		string[] powerTypeNames = System.Enum.GetNames( typeof( PowerupType ) );

		// The position in the name list is cast straight to PowerupType, so enum values must match
		// their declaration order; index 0 and index 8 get no row.
		for ( int i = 1; i < powerTypeNames.Length; i++ ) {
			if ( i == 8 )
				continue;

			GameObject inventoryItemGO = Instantiate( InventoryItemTemplate.gameObject ) as GameObject;
			inventoryItemGO.transform.SetParent( InventoryItemTemplate.transform.parent, false );
			InventoryPanelItem inventoryItem = inventoryItemGO.GetComponent<InventoryPanelItem>();
			inventoryItem.Initialize( (PowerupType) i, 0 );

			InventoryPanelItems[ (PowerupType) i ] = inventoryItem;
		}

		Destroy( InventoryItemTemplate.gameObject );

		EventDispatcher.AddListener( SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal );
		EventDispatcher.TriggerEvent( new RequestInventoryLocalEvent() );
	}

	void OnEnable()
	{
		EventDispatcher.TriggerEvent( new RequestInventoryLocalEvent() );
	}

	void OnDestroy()
	{
		EventDispatcher.RemoveListener( SlingoEventType.INVENTORY_UPDATED_LOCAL, OnInventoryUpdatedLocal );
	}

	void OnInventoryUpdatedLocal( IEvent evt )
	{
		InventoryUpdatedLocalEvent inventoryEvent = (InventoryUpdatedLocalEvent) evt;

		foreach ( PowerupType powerType in inventoryEvent.PowerupStock.Keys ) {
			// Stock entries for types without a row are ignored.
			if ( InventoryPanelItems.ContainsKey( powerType ) ) {
				InventoryPanelItems[ powerType ].UpdateQuantity( inventoryEvent.PowerupStock[ powerType ] );
			}
		}
	}
}
