/*
 * Shows one objective row. The tick that matches isSuccess is enabled and the other is disabled,
 * and the description is set. Any reference that is not assigned is skipped.
 */
using UnityEngine;

public class ObjectiveEntryController : MonoBehaviour
{
    public UISprite successTick;
    public UISprite failureTick;
    public UILabel descriptionLabel;

    public void Configure(bool isSuccess, string description)
    {
        if (successTick != null)
        {
            this.successTick.enabled = isSuccess;
        }
        if (failureTick != null)
        {
            this.failureTick.enabled = !isSuccess;
        }
        if (descriptionLabel != null)
        {
            this.descriptionLabel.text = description;
        }
    }
}
