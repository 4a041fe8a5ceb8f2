/*
 * Keeps the material render queue of every child renderer one above or one below the queue of a UI
 * widget's draw call, so 3D content sorts around that widget. The value is recomputed each
 * FixedUpdate and written only when it changes. Renderers are collected once in Start, so children
 * added later are not updated. A static helper sets the sorting layer on sprite renderers.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
	public UIWidget m_relativeWidget;
	public RenderQueueModifierID m_renderModifierType;

	private Renderer[] _renderers;
	/// <summary>
	/// Starts at 0, so a computed queue of 0 is never written on the first pass.
	/// </summary>
	private int _lastQueue;

	public void Init ( UIWidget widgetToSortRelativeTo, RenderQueueModifierID renderModifier )
	{
		m_relativeWidget = widgetToSortRelativeTo;
		m_renderModifierType = renderModifier;
	}

	private void Start()
	{
		_renderers = GetComponentsInChildren<Renderer>();
	}

	private void FixedUpdate()
	{
		// The widget has no draw call until it is drawn, so nothing is done before then.
		if( m_relativeWidget == null || m_relativeWidget.drawCall == null )
		{
			return;
		}
		int modifiedQueue = m_relativeWidget.drawCall.renderQueue;
		// INCREMENT adds 1 and any other id subtracts 1: a draw call queue of 3000 gives 3001 or
		// 2999.
		modifiedQueue += m_renderModifierType == RenderQueueModifierID.INCREMENT ? 1 : -1;

		if ( _lastQueue != modifiedQueue )
		{
			_lastQueue = modifiedQueue;
			foreach( Renderer r in _renderers )
			{
				// Renderer.material gives each renderer its own material instance, so shared
				// materials elsewhere keep their queue.
				r.material.renderQueue = _lastQueue;
			}
		}
	}

	/// <summary>
	/// Sets the sorting layer on all contained sprite renderers including itself.
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="sortingLayerName">Sorting layer name.</param>
	public static void SetSortingLayerOnAll( GameObject root, string sortingLayerName )
	{
		SpriteRenderer[] srArray = root.GetComponentsInChildren<SpriteRenderer>();

		foreach( SpriteRenderer sr in srArray )
		{
			sr.sortingLayerName = sortingLayerName;
		}
	}
}
