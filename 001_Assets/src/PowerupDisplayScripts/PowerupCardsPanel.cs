/*
 * Adjusts an NGUI clipping panel when the screen orientation changes. The first PanelData entry
 * whose orientation matches supplies a new clip width and height, and the clip centre stays where
 * it was. Then every listed scroll view, including one on this GameObject, is reset to its start
 * position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PowerupCardsPanel : MonoBehaviour
{
    public List<PanelData> panelDatas;
    public List<UIScrollView> UiScrollViews;

    public void OrientationChanged()
    {
        ScreenOrientation orientation = TransitionManager.GetCurrentScreenOrientation();

        PanelData data = panelDatas.Find((PanelData d) => {return d.orientation == orientation;});
        if (data != null)
        {
            UIPanel panel = GetComponent<UIPanel>();
            panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y,
                data.clippingSize.x, data.clippingSize.y);
        }

        UIScrollView uiScrollView = gameObject.GetComponent<UIScrollView>();
        // The Contains check stops repeated orientation changes from adding the same scroll view
        // twice.
        if (uiScrollView != null && !UiScrollViews.Contains(uiScrollView))
        {
            UiScrollViews.Add(uiScrollView);
        }

        foreach (UIScrollView u in UiScrollViews.Where(view=>view != null))
        {
            u.ResetPosition();
        }
    }
}

[Serializable]
public class PanelData
{
    public ScreenOrientation orientation;
    public Vector2 clippingSize;
}
