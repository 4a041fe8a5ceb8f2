/*
 * Purchase confirmation popup with two modes. Setup stores the mode and fills the message and
 * button text; in the restored mode the restored amount is formatted into the message. Start
 * configures the base popup. For a completed purchase only, Start also begins a timer that
 * dismisses the popup after autoDismissSeconds. The okay button is wired to OnClose through the
 * base listener hooks.
 */
using System;
using System.Collections;
using UnityEngine;

public class PurchaseCompleteController : BasePopup
{
    public UILabel title;
    public UILabel message;
    public UIButton okayButton;
    public UILabel okayButtonText;
    private Type type;
    public float autoDismissSeconds = 3f;

    private void Awake()
    {
        base.PopupType = DialogType.PURCHASE_COMPLETE;
    }

    private void Start()
    {
        base.Configure();
        // Setup must run before Start. Otherwise type keeps its default value, COMPLETED, and the
        // auto-dismiss timer starts.
        if (this.type == Type.COMPLETED)
        {
            StartCoroutine(this.AutoClose(this.autoDismissSeconds));
        }
    }

    public void Setup(Type type, int amount)
    {
        this.type = type;
        switch (type)
        {
            case Type.COMPLETED:
                this.message.text = Localization.Localize("store_powerup_confirm_dialog_caption");
                this.okayButtonText.text = Localization.Localize("okay");
                break;

            case Type.RESTORED:
                this.message.text = string.Format(Localization.Localize("store_powerup_restored_dialog_caption"), amount);
                this.okayButtonText.text = Localization.Localize("okay");
                break;
        }
    }

    private IEnumerator AutoClose(float closeAfterSecs)
    {
        // The wait uses scaled game time, so it lasts as long as autoDismissSeconds only when the
        // time scale is 1.
        yield return new WaitForSeconds(closeAfterSecs);
        StartCoroutine(this.Dismiss());
    }

    protected override void AddEventListeners()
    {
        EventDelegate.Add(this.okayButton.onClick, OnClose);
    }

    protected override void RemoveEventListeners()
    {
        EventDelegate.Remove(this.okayButton.onClick, OnClose);
    }

    public enum Type
    {
        COMPLETED,
        RESTORED
    }
}
