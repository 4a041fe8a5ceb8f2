/*
 * Error popup. Configure sets the title from the error's title key, or from a default key when
 * that is empty, shows the raw message text and stores a callback. A fatal error hides the close
 * button, which leaves only the action button. Clicking the action button dismisses the popup and
 * then runs the stored callback, if one was given.
 */
using com.pellano.slingo.events;
using System;
using System.Collections;
using UnityEngine;

public class MessagingController : BasePopup
{
    public UILabel title;
    public UILabel caption;
    public UILabel buttonLabel;
    private Action action;

    private void Awake()
    {
        base.PopupType = DialogType.ERROR;
    }

    public void Configure(ErrorMessagingData.ErrorDefinition data, Action action)
    {
        Debug.Log("Configure:: " + data.ErrorMessage);
        if (string.IsNullOrEmpty(data.ErrorTitle))
        {
            title.text = Localization.Get("error_title");
        }
        else
        {
            title.text = Localization.Get(data.ErrorTitle);
        }
        caption.text = data.ErrorMessage;
        buttonLabel.text = Localization.Get("okay");
        this.action = action;
        if (data.Fatal)
        {
            closeButton.gameObject.SetActive(false);
        }
    }

    private IEnumerator PostDismissAction()
    {
        yield return StartCoroutine(Dismiss());
        if (action != null)
        {
            action();
        }
    }

    public override void OnActionClick()
    {
        StartCoroutine(PostDismissAction());
    }
}
