/*
 * Abstract popup lifecycle. Configure localizes text, registers listeners, collects UIPanels,
 * recentres the background, activates the object and fades all panels from alpha 0 to 1, then
 * calls OnFadeInComplete. OnClose, from the close button or the Escape/back key, starts Dismiss.
 * Dismiss fades from 1 to 0, runs OnFadeOutComplete, fires DialogFinishedEvent, clears its
 * subscribers and asks PopupManager to pop the object. Listeners are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.ui.popups;

public abstract class BasePopup : MonoBehaviour
{
    //---------------------------------------------------==
    // Events
    //---------------------------------------------------==

    public delegate void DialogFinishedEventHandler();
    /// <summary>
    /// Cleared right after it fires in Dismiss, so each subscriber is called at most once per
    /// popup.
    /// </summary>
    public event DialogFinishedEventHandler DialogFinishedEvent;

    //---------------------------------------------------==
    // Public Properties
    //---------------------------------------------------==

    public DialogType PopupType
    {
        get;
        protected set;
    }

    //---------------------------------------------------==
    // Public Properties (Assets)
    //---------------------------------------------------==

    public UISprite background;

    public UIButton closeButton;

    //---------------------------------------------------==
    // Public Properties (Settings)
    //---------------------------------------------------==

    public Type PopupDataType
    {
        get;
        protected set;
    }

    public float fadeInOutTime = 0.5f;

    public IPopupData PopupData
    {
        get;
        protected set;
    }

    protected List<UIPanel> panels = new List<UIPanel>();

    //---------------------------------------------------==
    // MonoBehaviour Methods
    //---------------------------------------------------==

    private void Start()
    {
    }

    private void Update()
    {
        // Pops the current dialog when the user presses the back button on Android

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back only works while a close button exists, is enabled and is active.
            if (closeButton != null && closeButton.isEnabled && closeButton.gameObject.activeSelf)
            {
                OnClose();
            }
        }
    }

    //---------------------------------------------------==
    // Flow
    //---------------------------------------------------==

    public virtual void OnClose()
    {
        AudioManager.instance.Play("GSKGenericClick");
        StartCoroutine(Dismiss());
    }

    protected virtual void Configure()
    {
        LocalizeText();
        AddEventListeners();
        FetchPanels();

        if(background != null)
        {
            // Moves the parent to the negated local offset of the background. Example: a
            // background at (100, -50) puts the parent at (-100, 50), so at unit scale the
            // background sits at the grandparent's origin.
            background.transform.parent.transform.localPosition = new Vector3(-background.transform.localPosition.x, -background.transform.localPosition.y);
        }

        // Activation must come first, because Unity can't start a coroutine on an inactive object.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        StartCoroutine(FadeIn());
    }

    public virtual void Configure(IPopupData popupData)
    {

    }

    protected virtual void LocalizeText()
    {
    }

    protected virtual void AddEventListeners()
    {
    }

    protected virtual void RemoveEventListeners()
    {

    }

    protected virtual void FetchPanels()
    {
        panels.AddRange(gameObject.GetComponentsInChildren<UIPanel>());
    }

    protected virtual void OnToggleChange()
    {
        AudioManager.instance.Play("GSKGenericClick");
    }

    public virtual void OnActionClick()
    {
        AudioManager.instance.Play("GSKGenericClick");
    }

    protected void SetPanelAlpha(float alpha)
    {
        if (panels == null)
        {
            return;
        }

        foreach (UIPanel panel in panels)
        {
            panel.alpha = alpha;
        }
    }


    /// <summary>
    /// This is where subclasses' listeners, such as the friend-data listener in BaseLevelPopup, are
    /// unhooked.
    /// </summary>
    private void OnDestroy()
    {
        RemoveEventListeners();
    }

    public virtual void OnFocusGained()
    {
    }

    public virtual void OnFocusLost()
    {
    }

    //---------------------------------------------------==
    // Fade In and Fade Out Methods
    //---------------------------------------------------==

    protected IEnumerator Fade(float start, float end)
    {
        // Alpha moves linearly with elapsed time. Example: 0.5 s with 0.2 s frames sets 0, 0.4,
        // 0.8, then the final call sets 1, because the loop exits before the factor reaches 1.
        // With zero time it sets the end value at once.
        float time = 0;
        while (time < this.fadeInOutTime)
        {
            float factor = (time / this.fadeInOutTime);
            float newAlpha = Mathf.Lerp(start, end, factor);
            SetPanelAlpha(newAlpha);
            time += Time.deltaTime;
            yield return null;
        }
        SetPanelAlpha(end);
    }

    protected virtual IEnumerator FadeIn()
    {
        AudioManager.instance.Play("GSKDialogGenericOpen");
        yield return StartCoroutine(Fade(0f, 1f));
        OnFadeInComplete();
    }
    
    protected virtual void OnFadeInComplete() {}
    protected virtual void OnFadeOutComplete() {}

    protected virtual IEnumerator Dismiss()
    {
        yield return StartCoroutine(Fade(1f, 0f));
        OnFadeOutComplete();
        DispatchFinishedEvent();
        DialogFinishedEvent = null;
        // The pop comes after the finished event, so subscribers run while the popup still exists.
        PopupManager.Instance.RequestPop(this.gameObject, true);
    }

    protected void DispatchFinishedEvent()
    {
        if (DialogFinishedEvent != null)
        {
            DialogFinishedEvent();
        }
    }
}
