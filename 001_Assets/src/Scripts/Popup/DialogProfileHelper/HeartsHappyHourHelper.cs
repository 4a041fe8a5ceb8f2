/*
 * Hearts happy hour dialog helper with no priority or listener changes of its own.
 */
using UnityEngine;

public class HeartsHappyHourHelper : AbstractDialogHelper 
{
    public HeartsHappyHourHelper()
        : base()
    {        
        
    }
}
