/*
 * Drives one tutorial step's scene effects. Awake records named scene objects and their parents.
 * ConstructTutorial activates the step, waits the delay, plays "PopIn" tweens and sounds, and
 * hides or reparents the recorded objects under movedObjects. It also pulls listed grid cells into
 * the same group and hooks buttons to TutorialManager.OnActionClicked. DeconstructTutorial plays
 * "PopOut", puts objects back under their recorded parents and unhooks the buttons, then
 * deactivates the step after destroyDelay. The two private lists are parallel and must always grow
 * together.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepController : MonoBehaviour
{
    public float delay;
    public float destroyDelay = 1.50f;
    public Transform movedObjects;
    public bool hideMovedObjects;

    public List<HOTweenComponent> tweens;
    public List<string> actionGameObjectName;
    public List<Vector2> actionGridCoord;
    public List<UIButton> actionButtons;
    public GameObject inputBlocker;

    /// <summary>
    /// Entry i of movedObjectParents is the original parent of entry i here. Restoring relies on
    /// that shared index.
    /// </summary>
    private List<Transform> currentMovedObjects;
    private List<Transform> movedObjectParents;
    /// <summary>
    /// Set by DeconstructTutorial so that a construction still waiting out its delay stops.
    /// </summary>
    private bool isDeconstructed = false;

    protected void Awake()
    {
        currentMovedObjects = new List<Transform>();
        movedObjectParents = new List<Transform>();
        // Names are resolved once, at Awake. Objects not found are skipped, and objects created
        // later are never picked up.
        for (int i = 0; i < actionGameObjectName.Count; i++)
        {
            GameObject actionObj = GameObject.Find(actionGameObjectName[i]);
            if (actionObj != null)
            {
                Transform currentObj = actionObj.transform;
                currentMovedObjects.Add(currentObj);
                movedObjectParents.Add(currentObj.parent);
            }
        }
    }

    public void ConstructTutorial()
    {
        gameObject.SetActive(true);
        if (inputBlocker != null)
        {
            // The blocker stays off during the delay and is turned on once construction carries
            // on.
            inputBlocker.SetActive(false);
        }

        TutorialManager.Instance.TriggerTutorialGameObjectShowEvent();
        StartCoroutine(ConstructWithDelay());
    }

    private IEnumerator ConstructWithDelay()
    {
        bool playScrimSound = false;
        TutorialData data = TutorialManager.Instance.GetCurrentTutorial();
        // Writes the current orientation back to Screen.orientation. DeconstructTutorial and
        // OnDestroy later set AutoRotation.
        var o_ScreenOrientation = Screen.orientation;
        Screen.orientation = o_ScreenOrientation;
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // If DeconstructTutorial ran during the wait, stop here so nothing is moved after being
        // restored.
        if (isDeconstructed)
        {
            yield break;
        }
        if (inputBlocker != null)
        {
            inputBlocker.SetActive(true);
        }
        for (int i = 0; i < tweens.Count; i++)
        {
            if (tweens[i] != null)
            {
                HOTweenComponent tweenComponent = tweens[i];
                // Each listed tween component must hold a tweener with id "PopIn". Two named
                // parents also play a sound.
                var tween = tweenComponent.generatedTweeners.Find(t => t.id == "PopIn");
                tween.Restart();

                if (tweenComponent.name == "WordBubbleAnimParent")
                {
                    AudioManager.instance.Play("GSKNISDialogBubble");
                }

                if (tweenComponent.name == "CherubAnimParent")
                {
                    AudioManager.instance.Play("GSKMapTutorialCherubVO");
                }
            }
        }
        // Hides each recorded object, or reparents it under movedObjects. Toggling active runs
        // OnDisable and OnEnable on its components.
        for (int i = 0; i < currentMovedObjects.Count; i++)
        {
            Transform action = currentMovedObjects[i];
            if (hideMovedObjects)
            {
                action.gameObject.SetActive(false);
            }
            else if (movedObjects != null)
            {
                action.parent = movedObjects.transform;
                action.gameObject.SetActive(false);
                action.gameObject.SetActive(true);
            }
            playScrimSound = true;
        }
        // Grid cells are added to the same parallel lists, after the named objects, so
        // deconstruction restores them too. They are reparented whatever hideMovedObjects is set
        // to.
        for (int i = 0; i < actionGridCoord.Count; i++)
        {
            Vector2 coord = actionGridCoord[i];
            CellItem cell = UIManager.instance.matrixController.GetCellItemFromGridPosition(coord);
            Transform actionTransform = cell.transform;
            currentMovedObjects.Add(actionTransform);
            movedObjectParents.Add(actionTransform.parent);
            actionTransform.parent = movedObjects.transform;
        }
        // A second pass over every moved object, cells included, keeps each one's previous active
        // state. Deactivating resets its Animator, so daubed cells get the "Daub" trigger again.
        // "Step6" waits 0.1 s per object. "Step2" waits 0.5 s and then pulses scale to 1.3 twice,
        // yoyo, over 0.4 s per loop. Three objects in "Step2" therefore add about 1.5 s of
        // waiting.
        for (int i = 0; i < currentMovedObjects.Count; i++)
        {
            Transform cellTransform = currentMovedObjects[i];
            bool wasActive = cellTransform.gameObject.activeSelf;
            cellTransform.gameObject.SetActive(false);
            cellTransform.gameObject.SetActive(wasActive);
            CellItem cell = cellTransform.gameObject.GetComponent<CellItem>();
            if (cell != null)
            {
                if (cell.IsDaubed)
                {
                    cell.TileAnimator.SetTrigger("Daub");
                }
            }
            if (data.frame == "Step6")
            {
                yield return new WaitForSeconds(0.1f);
            }
            else if (data.frame == "Step2")
            {
                yield return new WaitForSeconds(0.5f);
                HOTween.To(cellTransform, 0.4f, new TweenParms().Prop("localScale", new Vector3(1.3f, 1.3f, 1f)).Loops(2, LoopType.Yoyo));
            }
            playScrimSound = true;
        }
        for (int i = 0; i < actionButtons.Count; i++)
        {
            UIButton button = actionButtons[i];
            if (button != null)
            {
                if (TutorialManager.Instance != null)
                {
                    // Adds the handler on every construction. Deconstruction removes it again.
                    EventDelegate.Add(button.onClick, new EventDelegate.Callback(TutorialManager.Instance.OnActionClicked));
                }
            }
        }
        if (playScrimSound)
        {
            AudioManager.instance.Play("GSKGameplayTutorialScrim");
        }

        // Ends the coroutine one frame after the last step.
        yield return null;
    }

    public void DeconstructTutorial()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
        // Components without a "PopOut" tweener, or with no tweener list, are skipped.
        for (int i = 0; i < tweens.Count; i++)
        {
            HOTweenComponent tweenComponent = tweens[i];
            if (tweenComponent == null)
            {
                continue;
            }
            Tweener tween = null;
            if (tweenComponent.generatedTweeners != null)
            {
                tween = tweenComponent.generatedTweeners.Find(t => t.id == "PopOut");
            }
            if (tween != null)
            {
                tween.Restart();
            }
        }
        for (int i = 0; i < currentMovedObjects.Count; i++)
        {
            Transform action = currentMovedObjects[i];
            if (hideMovedObjects)
            {
                action.gameObject.SetActive(true);
            }
            else if (movedObjects != null)
            {
                // The parent comes from the same index in movedObjectParents. The Daub trigger is
                // replayed after toggling, for the same reason as during construction.
                action.parent = movedObjectParents[i].transform;
                action.gameObject.SetActive(false);
                action.gameObject.SetActive(true);
                CellItem cell = action.gameObject.GetComponent<CellItem>();
                if (cell != null)
                {
                    if (cell.IsDaubed)
                    {
                        cell.TileAnimator.SetTrigger("Daub");
                    }
                }
            }
        }
        for (int i = 0; i < actionButtons.Count; i++)
        {
            UIButton button = actionButtons[i];
            if (button != null)
            {
                EventDelegate.Remove(button.onClick, new EventDelegate.Callback(TutorialManager.Instance.OnActionClicked));
            }
        }
        // Set before the hide event and delayed deactivation, so any construction still pending
        // stops.
        isDeconstructed = true;
        TutorialManager.Instance.TriggerTutorialGameObjectHideEvent();
        StartCoroutine(WaitAndDeactivate());
    }

    /// <summary>
    /// Gives the "PopOut" tweens destroyDelay seconds, 1.5 by default, before the step object is
    /// deactivated.
    /// </summary>
    private IEnumerator WaitAndDeactivate()
    {
        yield return new WaitForSeconds(destroyDelay);
        this.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        // Restores AutoRotation even if the step was never deconstructed.
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
}
