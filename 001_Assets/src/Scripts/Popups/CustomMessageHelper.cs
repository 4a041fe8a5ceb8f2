/*
 * Dialog helper with no overrides, so it keeps priority 1 and no-op listener hooks.
 */
using UnityEngine;

public class CustomMessageHelper : AbstractDialogHelper
{
    public CustomMessageHelper()
    {
    }
}
