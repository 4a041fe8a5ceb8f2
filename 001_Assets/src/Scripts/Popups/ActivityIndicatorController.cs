/*
 * Shows a blocking wait popup whose optional label appears only after a delay: Configure sets the
 * label's text and hides it, then a coroutine reveals it.
 */
using System.Collections;
using UnityEngine;

/// Blocking "please wait" dialog (DialogType.ACTIVITY_INDICATOR), shown on SHOW_ACTIVITY_INDICATOR.
public class ActivityIndicatorController : BasePopup
{
    public class InitData : IPopupData
    {
        public string LabelText;
        public int ShowLabelTextAfterSecs;
    }

    public UILabel label;

    private void Awake()
    {
        this.PopupDataType = typeof(InitData);
    }

    public override void Configure(IPopupData popupData)
    {
        base.Configure();
        PopupData = popupData;

        // Any other IPopupData type throws an InvalidCastException here.
        var data = (InitData) popupData;
        label.text = data.LabelText;
        label.gameObject.SetActive(false);

        // With null or empty text the label stays hidden for the popup's whole life.
        if (!string.IsNullOrEmpty(data.LabelText))
        {
            StartCoroutine(ShowLabelText(data.ShowLabelTextAfterSecs));
        }
    }

    private IEnumerator ShowLabelText(int delaySecs)
    {
        yield return new WaitForSeconds(delaySecs);
        label.gameObject.SetActive(true);
    }
}
