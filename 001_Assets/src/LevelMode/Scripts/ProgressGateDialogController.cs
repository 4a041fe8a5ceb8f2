/*
 * Gate-unlocked dialog. Start sets the localized texts and hooks the action button, and OnDestroy
 * unhooks it. Configure shows the collected progress against the required amount, sizes the
 * progress bar and keeps the data. Closing, from the button or directly, plays a click, sends the
 * unlock request with that data and dismisses the dialog. The fade-in plays a sound once the
 * dialog is fully visible.
 */
using System.Collections;
using UnityEngine;

public class ProgressGateDialogController : BasePopup
{
    public static string prefabPath = "Prefabs/Popups/GateUnlocked";
    public UILabel title;
    public UILabel caption;
    public UIButton actionButton;
    public UILabel actionButtonLabel;
    public UILabel ringosUnlockedLabel;
    public UISprite progressBar;
    private GateDialogData data;

    private void Awake()
    {
        base.PopupType = DialogType.GATE;
    }

    private void Start()
    {
        this.title.text = Localization.Localize("gate_progress_unlock_dialog_title");
        this.caption.text = Localization.Localize("gate_progress_unlock_dialog_caption");
        this.actionButtonLabel.text = Localization.Localize("gate_progress_unlock_dialog_action_button_label");

        EventDelegate.Add(actionButton.onClick, OnActionButtonClick);
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(actionButton.onClick, OnActionButtonClick);
    }

    protected override IEnumerator FadeIn()
    {
        yield return StartCoroutine(Fade(0, 1f));
        AudioManager.instance.Play("GSKDialogGateUnlockClick");
    }

    public void Configure(GateDialogData gateDialogData)
    {
        this.ringosUnlockedLabel.text = string.Format(Localization.Localize("gate_unlock_dialog_rings_collected"), gateDialogData.progress, gateDialogData.progressRequirement);
        // The bar width is 720 times the ratio of progress to requirement, so full progress gives
        // a width of 720.
        this.progressBar.width = (int)(720 * (gateDialogData.progress / gateDialogData.progressRequirement));
        this.data = gateDialogData;
    }

    private void OnActionButtonClick()
    {
        // The action button goes through the same close path as the close control, so both send
        // the unlock request.
        this.OnClose();
    }

    public override void OnClose()
    {
        AudioManager.instance.Play("GSKGenericClick");
        // Configure must run before closing, because the unlock request sends the stored data.
        NetworkWrapper.Instance.UnlockGateRequest(this.data);
        StartCoroutine(Dismiss());
    }
}
