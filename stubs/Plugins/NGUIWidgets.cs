// Stand-in for NGUI (Tasharen Entertainment): the widgets and panels (UIRect, UIWidget, UILabel, UISprite,
// UITexture, UIPanel, UIRoot, UIAtlas, UIDrawCall, UIViewport). Nothing is drawn: widgets hold their state.
// References to other objects are properties here, so the prefab loader does not fill them with blank children.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }
	public UIRoot root { get { return GetComponentInParent<UIRoot>(); } }
	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	/// <summary>Forgets the cached anchor targets (nothing is cached here).</summary>
	public void ResetAnchors() { }
	/// <summary>Places the rectangle from its anchors at once.</summary>
	public void UpdateAnchors() { if (isAnchored) OnAnchor(); }
	protected virtual void OnAnchor() { }

	/// <summary>The anchor target's position in the space of the given transform (this rectangle's, if null).</summary>
	public Vector3 GetLocalPos(AnchorPoint ac, Transform trans)
	{
		if (ac.target == null) return transform.localPosition;
		return trans != null ? trans.InverseTransformPoint(ac.target.position) : ac.target.position;
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color { get; set; } = Color.white;
	public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
	public int width { get; set; } = 100;
	public int height { get; set; } = 100;
	public int depth { get; set; }
	public Pivot pivot { get; set; } = Pivot.Center;
	public virtual Texture mainTexture { get; set; }
	/// <summary>No draw calls: nothing is drawn.</summary>
	public UIDrawCall drawCall { get { return null; } }
	public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2(p % 3 * 0.5f, p < 3 ? 1f : p < 6 ? 0.5f : 0f);
		}
	}

	/// <summary>The corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			return new[] { transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0, y1)),
				transform.TransformPoint(new Vector3(x1, y1)), transform.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	public void SetDimensions(int w, int h) { width = w; height = h; }
	public void MarkAsChanged() { }
	public void Invalidate(bool includeChildren) { }
	/// <summary>Takes the size of its art; art is missing here, so only a texture's size is known.</summary>
	public virtual void MakePixelPerfect() { }

	// Each side is placed relative to its target (a widget's rectangle or a plain transform's point), as NGUI does.
	protected override void OnAnchor()
	{
		Transform parent = transform.parent;
		Vector3[] own = corners(transform, parent);
		float left = side(leftAnchor, parent, 0, own[0].x), right = side(rightAnchor, parent, 0, own[2].x);
		float bottom = side(bottomAnchor, parent, 1, own[0].y), top = side(topAnchor, parent, 1, own[2].y);
		Vector2 po = pivotOffset;
		width = Mathf.RoundToInt(right - left);
		height = Mathf.RoundToInt(top - bottom);
		transform.localPosition = new Vector3(left + po.x * (right - left), bottom + po.y * (top - bottom), transform.localPosition.z);
	}

	static float side(AnchorPoint a, Transform parent, int axis, float current)
	{
		if (a.target == null) return current;
		Vector3[] c = corners(a.target, parent);
		float min = axis == 0 ? c[0].x : c[0].y, max = axis == 0 ? c[2].x : c[2].y;
		return Mathf.LerpUnclamped(min, max, a.relative) + a.absolute;
	}

	static Vector3[] corners(Transform t, Transform space)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		Vector3[] world = w != null ? w.worldCorners : new[] { t.position, t.position, t.position, t.position };
		if (space != null) for (int i = 0; i < 4; i++) world[i] = space.InverseTransformPoint(world[i]);
		return world;
	}
}

public class UIBasicSprite : UIWidget { }

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
	public Color effectColor { get; set; } = Color.black;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas { get; set; }
	public string spriteName { get; set; } = "";
}

public class UITexture : UIBasicSprite
{
	public override Texture mainTexture { get; set; }
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
	public override void MakePixelPerfect() { if (mainTexture != null) SetDimensions(mainTexture.width, mainTexture.height); }
}

public class UIAtlas : MonoBehaviour { }

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
	public int renderQueue { get; set; } = 3000;
}

public class UIPanel : UIRect
{
	public override float alpha { get; set; } = 1f;
	public int depth { get; set; }
	public int sortingOrder { get; set; }
	public UIDrawCall.Clipping clipping { get; set; }
	public Vector4 baseClipRegion { get; set; }
	public Vector2 clipOffset { get; set; }
	[Obsolete("Use 'baseClipRegion' instead")]
	public Vector4 clipRange { get { return baseClipRegion; } set { baseClipRegion = value; } }
	/// <summary>Asks for the draw calls to be rebuilt (nothing is drawn here).</summary>
	public void SetDirty() { }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;

	/// <summary>NGUI's world scale: 2 / the root's height in pixels, so that the screen is 2 world units high.</summary>
	void Awake() { float size = 2f / manualHeight; transform.localScale = new Vector3(size, size, size); }
}

public class UIViewport : MonoBehaviour
{
	public float fullSize = 1f;
}
