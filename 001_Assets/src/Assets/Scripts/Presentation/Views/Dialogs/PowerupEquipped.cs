/*
 * One equip slot: it shows the icon of its power-up data or a lock icon. Its unequip button raises
 * EquipClickedEvent only while the slot holds a purchase item.
 */
using UnityEngine;

public class PowerupEquipped : MonoBehaviour {

    public delegate void EquipClickedEventHandler( PowerupEquipped powerupEquipped );
    public event EquipClickedEventHandler EquipClickedEvent;
    

    public UILabel InstancesLabel;
    public UIButton UnequipButton;
    public bool IsLocked;
    public PrefabInstantiator SpriteLoaderContainer;
    
    private SpriteLoader Icon;

    private PurchaseItem PurchaseItem;
    private com.pellano.slingo.data.PowerupData PowerupData;

    void Awake() {
        // The icon loader comes from the container's instance and starts hidden until power-up
        // data or a lock is set.
        Icon = SpriteLoaderContainer.Instance.GetComponent<SpriteLoader>();
        Icon.gameObject.SetActive(false);

        EventDelegate.Add(UnequipButton.onClick, OnUnequipButton);
    }

    void Destroy() {
        EventDelegate.Remove(UnequipButton.onClick, OnUnequipButton);
    }

    public PurchaseItem GetPurchaseItem() { return PurchaseItem; }
    public com.pellano.slingo.data.PowerupData GetPowerupData() { return PowerupData; }

    public void SetLocked( bool locked ) {
        this.IsLocked = locked;
        
        if (InstancesLabel != null) {
            // Locking hides the count label and shows the lock icon; unlocking only re-shows the
            // label and leaves the icon as it was.
            InstancesLabel.gameObject.SetActive(!locked);
        }

        if (locked) {
            Icon.OnChangeState(PowerupType.PUP_LOCKED.ToString());
            Icon.gameObject.SetActive(true);
        } 
    }

    public void SetPurchaseItem(PurchaseItem item) {
        // Stores the item only; the icon follows SetPowerupData, which is why callers set both
        // together.
        this.PurchaseItem = item;
    }

    public void SetPowerupData(com.pellano.slingo.data.PowerupData item ) {
        this.PowerupData = item;

        // Null data hides the icon; otherwise the icon switches to the sprite state named after
        // the power-up type.
        if (item != null) {
            Icon.OnChangeState(item.Type.ToString());
            Icon.gameObject.SetActive(true);
        }
        else {
            Icon.gameObject.SetActive(false);
        }
    }

    private void OnUnequipButton() {
        if (PurchaseItem != null && EquipClickedEvent != null) {
            EquipClickedEvent(this);
        }
    }
}
