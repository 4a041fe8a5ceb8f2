/*
 * One row of the power-up selection list, showing the cost, owned count, equipped state and lock
 * for a purchase item. Configure must run before any count is read, since the counts come from the
 * player. Clicks raise PurchaseClickedEvent or EquipClickedEvent carrying the entry, and equip is
 * raised only if the last counted instances are above zero.
 */
using UnityEngine;

public class PowerupSelectEntry : MonoBehaviour {

    public delegate void PurchaseClickedEventHandler( PowerupSelectEntry powerupEntry );
    public event PurchaseClickedEventHandler PurchaseClickedEvent;

    public delegate void EquipClickedEventHandler( PowerupSelectEntry powerupEntry );
    public event EquipClickedEventHandler EquipClickedEvent;

    public UILabel CostLabel;
    public UILabel InstancesLabel;
    public UIButton EquipButton;
    public UIButton PurchaseButton;
    public UISprite BackgroundOn;
    public UISprite BackgroundOff;
    public UISprite EquipCheckMark;
    public UISprite Lock;
    public SpriteLoader PowerupSprite;
    
    private int InstanceCount;
    private bool Equipped;
    private bool Locked;
    private com.pellano.slingo.player.Player Player;

    private PurchaseItem PurchaseItem;
    private com.pellano.slingo.data.PowerupData PowerupData;


    private void Awake() {
        // Rows start unequipped and unlocked, with the empty power-up sprite.
        SetEquipped( false );
        Lock.gameObject.SetActive(false);
        PowerupSprite.OnChangeState( PowerupType.PUP_NONE.ToString() );
        AddEventListeners();
    }

    private void OnDestroy() {
        RemoveEventListeners();
    }

    public void Configure( PurchaseItem item, com.pellano.slingo.data.PowerupData data, com.pellano.slingo.player.Player player ) {
        Player = player;
        PowerupData = data;
        SetPurchaseItem( item );
    }

    public void DetermineEquipButtonAvailable() {
        if (Equipped) {

            EquipButton.isEnabled = false;
        }
        else {

            // Counts the instances owned plus those marked for purchase; any positive count
            // enables equipping.
            int itemCount = Player.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData);
            if (itemCount > 0) {
                EquipButton.isEnabled = true;
            }
            else {
                EquipButton.isEnabled = false;
            }
        }
    }

    public void SetEquipped( bool equipped ) {
        Equipped = equipped;
        
        // The on and off backgrounds are kept opposite, and the check mark follows the equipped
        // state.
        BackgroundOn.gameObject.SetActive( equipped );
        BackgroundOff.gameObject.SetActive( !equipped );
        EquipCheckMark.gameObject.SetActive( equipped );
    }

    public void SetLocked( bool locked ) {
        // Locking disables purchase, dims the sprite to 30% and shows the lock. Unlocking
        // re-enables purchase only, leaving the dimming and the lock in place. A later
        // UpdateInstanceCount sets the purchase button again from the count alone.
        this.Locked = locked;
        PurchaseButton.isEnabled = !locked;

        if (locked) {
            PowerupSprite.GetComponent<UISprite>().alpha = 0.30f;
            Lock.gameObject.SetActive(true);
        }
    }

    public bool GetLocked() {
        return Locked;
    }

    public void UpdateInstanceCount() {

        InstanceCount = GetInstanceCount();
        InstancesLabel.text = InstanceCount.ToString();
        // Purchase stays enabled only while none are owned or marked: a count of 0 enables it and
        // a count of 1 disables it.
        PurchaseButton.isEnabled = InstanceCount < 1;
    }

    public PurchaseItem GetPurchaseItem() { return PurchaseItem; }
    public com.pellano.slingo.data.PowerupData GetPowerUpData() { return PowerupData; }

    public int GetInstanceCount() {

        int count = Player.GetPowerupInstanceCountOwnedAndMarkedForPurchaseViaType(PowerupData);
        return count;
    }

    private void SetPurchaseItem( PurchaseItem item ) {
        
        PurchaseItem = item;

        // N0 adds group separators with no decimals in the current culture, so 1500 shows as
        // "1,500" in an English culture.
        CostLabel.text = string.Format("{0:N0}", item.cost);
        
        // If the row is already locked, the sprite is not switched to the item's description.
        if (!Locked) {
            PowerupSprite.OnChangeState( item.description );
        }

        UpdateInstanceCount();
    }

    private void AddEventListeners() {
        EventDelegate.Add( PurchaseButton.onClick, OnPurchaseButtonClick );
        EventDelegate.Add( EquipButton.onClick, OnEquipButtonClick );
    }

    private void RemoveEventListeners() {
        EventDelegate.Remove( PurchaseButton.onClick, OnPurchaseButtonClick );
        EventDelegate.Remove( EquipButton.onClick, OnEquipButtonClick );
    }

    private void OnPurchaseButtonClick() {
        if (PurchaseClickedEvent != null) {
            PurchaseClickedEvent(this);
        }
    }

    private void OnEquipButtonClick() {
        // Uses the count cached by the last UpdateInstanceCount, not a fresh one.
        if (InstanceCount > 0) {
            if (EquipClickedEvent != null) {
                EquipClickedEvent(this);
            }
        }
    }
}
