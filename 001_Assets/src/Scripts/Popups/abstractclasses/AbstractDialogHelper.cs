/*
 * Base for dialog helpers. Initialize stores the prefab and dialog, then calls AddEventListeners.
 * Destroy calls RemoveEventListeners while dialog is still set, then clears dialog, destroys the
 * object and drops the prefab. Subclasses override the hooks, which look up components through
 * dialog, and can change priority, which defaults to 1.
 */
using System.Collections;
using System.Collections.Generic;
using com.pellano.slingo.events;
using UnityEngine;

public abstract class AbstractDialogHelper : IDialogProfileHelper
{
    protected GameObject dialog;  
    protected UnityEngine.Object prefab;
    protected int priority = 1;
    
    protected AbstractDialogHelper()
    {        
    }
    
    public virtual void Initialize(UnityEngine.Object prefab, GameObject go)
    {
        this.prefab = prefab;

        dialog = go;
        AddEventListeners();
    }

    private IEnumerator OnDestroy()
    {
        yield return new WaitForEndOfFrame();
        Resources.UnloadUnusedAssets();
    }
    
    public virtual void Destroy(GameObject go)
    {
        RemoveEventListeners();
        this.dialog = null;
        GameObject.Destroy(go);
        this.prefab = null;
    }
    
    public virtual int GetPriority()
    {
        return this.priority;
    }
    
    protected virtual void AddEventListeners()
    {
    }
    
    protected virtual void RemoveEventListeners()
    {
    }
}
