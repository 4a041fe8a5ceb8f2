/*
 * Final-spins dialog helper at priority 1; both listener overrides are empty and replace whatever
 * the base class would hook.
 */
using UnityEngine;

public class FinalSpinsHelper : AbstractDialogHelper {
    
    public FinalSpinsHelper()
        : base()
    {
        priority = 1;
    }
    
    //no button events listeners
    protected override void AddEventListeners()
	{
        
    }

    protected override void RemoveEventListeners()
	{
        
    }
}
