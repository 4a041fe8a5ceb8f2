/*
 * Animates three countdown arcs and their glows. UseCharge plays the out tween of the next arc in
 * order, and Reset rewinds all three to their start.
 */
using com.pellano.slingo.events;
using UnityEngine;

public class BoosterCountdownController : MonoBehaviour
{
	public HOTweenComponent[] CountdownArcs;
	public HOTweenComponent[] CountdownArcGlows;

	private int charges = 3;

	void Start()
	{

	}

	public void Reset()
	{
		charges = 3;
		for (int i = 0; i < charges; i++)
		{
			var tweener = CountdownArcs[i].generatedTweeners.Find(t => t.id == "CoolDownArc01_OUT");
			tweener.GoTo(0.0f);
			var glowtweener = CountdownArcGlows[i].generatedTweeners.Find(t => t.id == "GlowFlashStart_OUT");
			glowtweener.GoTo(0.0f);
		}
	}

	public void UseCharge()
	{
		if (charges > 0)
		{
			// With charges at 3, index 0 plays; at 1, index 2 plays; at 0 nothing happens.
			var tweener = CountdownArcs[3 - charges].generatedTweeners.Find(t => t.id == "CoolDownArc01_OUT");
			tweener.Restart();
			var glowtweener = CountdownArcGlows[3 - charges].generatedTweeners.Find(t => t.id == "GlowFlashStart_OUT");
			glowtweener.Restart();
			charges--;
		}
	}

	public void UseCharge(IEvent e)
	{
		UseCharge();
	}
}
