/*
 * Error dialog helper that only sets priority 7 and adds no handlers of its own.
 */
using UnityEngine;




public class ErrorDialogueHelper : AbstractDialogHelper {

    public ErrorDialogueHelper()
        : base()
    {
        priority = 7;
    }
}
