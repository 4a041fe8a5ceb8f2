/*
 * Popup that shows a power-up's localized title, an instance count, fixed caption and button text,
 * and the icon for the power-up type. Its action button only closes it. The click handler is
 * attached in Configure, so the button does nothing before Configure runs, and OnDestroy detaches
 * it.
 */
using com.pellano.slingo.data;
using com.pellano.slingo.player;
using UnityEngine;

public class StorePowerupConfirmController : BasePopup
{
    public static string prefabPath = "Prefabs/Popups/PowerUpDialog3";

    public UILabel Title;

    public UILabel Caption;

    public UILabel InstanceCounter;

    public UILabel ActionButtonLabel;

    public UIButton ActionButton;

    public SpriteLoader Icon;

    private PowerupData PowerupData;

    private void OnDestroy()
    {
        RemoveStoreEventListeners();
    }

    public void Configure(int InstanceCount, PowerupData data, Player player)
    {
        PowerupData = data;
        InstanceCounter.text = InstanceCount.ToString();
        // The key is the lower-cased type name plus "_title"; a type named Bomb gives
        // "bomb_title".
        Title.text = Localization.Localize(PowerupData.Type.ToString().ToLower() + "_title");
        Caption.text = Localization.Localize("store_powerup_confirm_dialog_caption");
        ActionButtonLabel.text = Localization.Localize("store_powerup_confirm_dialog_button_label");
        Icon.OnChangeState(PowerupData.Type.ToString());
        AddStoreEventListeners();
    }

    private void AddStoreEventListeners()
    {
        EventDelegate.Add(ActionButton.onClick, OnClose);
    }

    private void RemoveStoreEventListeners()
    {
        EventDelegate.Remove(ActionButton.onClick, OnClose);
    }
}
