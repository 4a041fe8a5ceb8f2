/*
 * Keeps the row of power-up slots: each slot holds a purchase item and its power-up data, slots at
 * or past PupSlotCount are locked, and the queries report what is equipped. A click on a filled
 * slot comes up from PowerupEquipped. When unequipping is allowed, the bar records that slot's
 * power-up data and raises UnequipClickedEvent with the slot index, and UnequipPowerup clears a
 * slot by index. Configure must run first so that slot clicks reach the bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupEquipBar : MonoBehaviour {

    public delegate void UnequipClickedEventHandler( int slot );
    /// <summary>
    /// Raised with the clicked slot's index in EquipmentSlots, and only while AllowUnequip is true.
    /// </summary>
    public event UnequipClickedEventHandler UnequipClickedEvent;
    
    public bool AllowUnequip { get; set; }
    public List<PowerupEquipped> EquipmentSlots;

    private int PupSlotCount;
    /// <summary>
    /// Power-up data of the slot last clicked for unequipping, returned by
    /// GetLastPowerupDataRemoved.
    /// </summary>
    private com.pellano.slingo.data.PowerupData LastPowerupEquipItemRemoved;
    private com.pellano.slingo.player.Player Player;


    private void OnDestroy() {
        for( int i=0; i<EquipmentSlots.Count; i++) {
            // Unsubscribes what Configure subscribed, then drops the references.
            EquipmentSlots[i].EquipClickedEvent -= OnEquipClickedEvent;
        }
        Player = null;
        LastPowerupEquipItemRemoved = null;
        EquipmentSlots = null;
    }

    public void Configure( com.pellano.slingo.player.Player player ) {
        Player = player;

        // Nothing is set up unless there are both slots and a player.
        if (EquipmentSlots != null && Player != null) {

            DataManager dataManager = DataManager.Instance;
            int lastUnlockedLevelIndex = dataManager.GetLastUnlockedLevelIndex();

            for (int i = 0; i < EquipmentSlots.Count; i++) {
                // Slots are locked by list position: with PupSlotCount 2, slots 0 and 1 are open
                // and the rest are locked.
                EquipmentSlots[i].SetLocked( i >= PupSlotCount );
                EquipmentSlots[i].EquipClickedEvent += OnEquipClickedEvent;
            }
        }
    }

    public com.pellano.slingo.data.PowerupData GetLastPowerupDataRemoved() {
        return LastPowerupEquipItemRemoved;
    }

    public PowerupEquipped GetPowerupEquipped( int powerupId ) {

        PowerupEquipped powerupEquipped = null;

        if (EquipmentSlots != null) {
            // Returns the first slot whose item has the given id, or null if there is none or no
            // slot list.
            powerupEquipped = EquipmentSlots.Find( x => {
                return x.GetPurchaseItem() != null && x.GetPurchaseItem().id == powerupId;
            });
        }

        return powerupEquipped;
    }

    public bool ContainsPurchaseItem( PurchaseItem purchaseItem ) {

        PowerupEquipped item = GetPowerupEquipped( purchaseItem.id );
        return item != null;
    }

    public bool IsFull() {
        bool isFull = false;

        int equippedPowerupsCount = 0;
        foreach( PowerupEquipped equipmentSlot in EquipmentSlots ) {
            if (equipmentSlot.GetPurchaseItem() != null) {
                equippedPowerupsCount++;
            }
        }

        // Full when the filled slots reach PupSlotCount: 2 filled with a count of 3 is not full.
        isFull = equippedPowerupsCount >= PupSlotCount;

        return isFull;
    }

    public void RemovePurchaseItem( PurchaseItem purchaseItemToRemove ) {

        for( int i=0; i<EquipmentSlots.Count; i++ ) {

            PowerupEquipped powerupEquipped = EquipmentSlots[i];
            PurchaseItem purchaseItem = powerupEquipped.GetPurchaseItem();
            // Only the first matching slot is cleared, and its item and data are cleared together.
            if (purchaseItem != null && purchaseItem.id == purchaseItemToRemove.id) {
                powerupEquipped.SetPurchaseItem(null);
                powerupEquipped.SetPowerupData(null);
                break;
            }
        }
    }

    public void AddPurchaseItem( PurchaseItem purchaseItem, com.pellano.slingo.data.PowerupData powerupData ) {

        // An id that is already equipped is ignored, so this method never puts one power-up in two
        // slots. The item goes into the first slot in list order that has no item; if every slot
        // is filled, nothing happens.
        if (ContainsPowerupId((int)purchaseItem.id) == false) {

            int slotToInsert = -1;
            for( int i=0; i<EquipmentSlots.Count; i++ ) {
                if (EquipmentSlots[i] != null && EquipmentSlots[i].GetPurchaseItem() == null) {
                    slotToInsert = i;
                    break;
                }
            }

            if (slotToInsert > -1) {
                EquipmentSlots[slotToInsert].SetPurchaseItem(purchaseItem);
                EquipmentSlots[slotToInsert].SetPowerupData(powerupData);
            }
        }
    }

    private bool ContainsPowerupId( int powerupId ) {
        return GetEquippedPowerupIds().Contains( (int) powerupId);
    }

    public List<int> GetEquippedPowerupIds() {

        List<int> equippedIds = new List<int>();

        for (int i = 0; i < EquipmentSlots.Count; i++) {
            if (EquipmentSlots[i] != null && EquipmentSlots[i].GetPurchaseItem() != null) {
                equippedIds.Add((int)EquipmentSlots[i].GetPurchaseItem().id);
            }
        }

        return equippedIds;
    }

    public List<PowerupType> GetEquippedPowerupTypes() {

        List<PowerupType> equippedTypes = new List<PowerupType>();

        for (int i = 0; i < EquipmentSlots.Count; i++) {
            if (EquipmentSlots[i] != null && EquipmentSlots[i].GetPurchaseItem() != null) {
                // Relies on each filled slot also holding power-up data, which AddPurchaseItem
                // sets together with the item.
                equippedTypes.Add( EquipmentSlots[i].GetPowerupData().Type );
            }
        }

        return equippedTypes;
    }

    private void OnEquipClickedEvent( PowerupEquipped equippedPowerup ) {
        if (AllowUnequip == true) {

            // Recorded before the event is raised, so listeners can already read it through
            // GetLastPowerupDataRemoved.
            LastPowerupEquipItemRemoved = equippedPowerup.GetPowerupData();

            if (UnequipClickedEvent != null) {
                UnequipClickedEvent(EquipmentSlots.IndexOf(equippedPowerup));
            }
        }
    }


    public void UnequipPowerup( int slot) {
        // The List indexer throws ArgumentOutOfRangeException for a slot outside the list.
        PowerupEquipped slotEquipItem = EquipmentSlots[slot];
        slotEquipItem.SetPurchaseItem(null);
        slotEquipItem.SetPowerupData(null);
    }
}
