/*
 * Dialog helper that only changes the base priority, to 6.
 */
using UnityEngine;

public class ActivityIndicatorHelper : AbstractDialogHelper
{
    public ActivityIndicatorHelper()
    {
        priority = 6;
    }
}
