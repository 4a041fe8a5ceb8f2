/*
 * Dialog helper with priority 5 whose listener hooks are overridden to do nothing.
 */
using UnityEngine;

public class ClaimRewardHelper : AbstractDialogHelper
{
    public ClaimRewardHelper()
    {
        priority = 5;
    }
    
    protected override void AddEventListeners()
    {
    }
    
    protected override void RemoveEventListeners()
    {
        
    }
}
