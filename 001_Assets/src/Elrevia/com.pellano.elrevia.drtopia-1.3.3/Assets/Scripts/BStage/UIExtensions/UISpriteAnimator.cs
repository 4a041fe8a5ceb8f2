/*
 * Every frame, in the editor as well, copies the serialized mLocalScale x and y into the sprite's
 * width and height, floored to whole pixels; 120.9 becomes 120.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimator : MonoBehaviour
{
    public UISprite uiSprite;

    [SerializeField, HideInInspector]
    public Vector3 mLocalScale = Vector3.one;

    // --------------------------------
    // Function
    // --------------------------------
    void Update()
    {
        if(uiSprite != null)
        {
            uiSprite.width = Mathf.FloorToInt(mLocalScale.x);
            uiSprite.height = Mathf.FloorToInt(mLocalScale.y);
        }
    }
}
