using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SpritePairData
{
	public Vector2 manualOffset;
	// maps to an enum.  
	public string enumString;
	public UIAtlas atlas;
	// and then the sprite name in the enum.
	public string spriteName;
	public Color spriteColor;
	
	public bool isAnimated;
	public bool pixelPerfect;
	public float scale;
	
	public bool loop;
	public int firstFrame;
	public int lastFrame;
	public int framesPerSecond = 24;
	public string namePrefix = string.Empty;
	public float startDelay;
	public float endDelay;
}

/// <summary>
/// Because of ExecuteInEditMode, state changes also apply in the editor.
/// </summary>
[ExecuteInEditMode]
public class SpriteLoader : MonoBehaviour {
		
	public UISprite		targetSprite;
	public List<SpritePairData> pairList;
	public string enumTypeName;
	public System.Type enumType;
	
	public bool UseLoaderColor = true;
	public bool HDResolutionHack = true;
	
	private string[] targetStates;
	private int currentStateIndex;

	private Vector3 originalPos;

	/// <summary>
	/// A single state is wrapped as a one-item sequence.
	/// </summary>
	public void OnChangeState(string state)
	{
		string[] statesArray = { state };
		
		OnChangeState(statesArray);
	}
	
	public void OnChangeState(string[] states)
	{
		// A null or empty list keeps the current sequence and index unchanged.
		if (states == null || states.Length == 0)
			return;
			
		targetStates = states;
		currentStateIndex = 0;
		ApplyNextState();
	}
	
	public void ApplyNextState()
	{
		// The scale is read before MakePixelPerfect and restored below when data.scale is 0 or
		// less.
		Vector2 cachedScale = targetSprite.transform.localScale;
		// The first entry whose enumString matches is used. With no match, nothing on the sprite
		// changes.
		SpritePairData data = pairList.Find(x => { return x.enumString == targetStates[currentStateIndex];} );
				
		if (targetSprite != null && data != null)
		{
			targetSprite.spriteName = data.spriteName;

			// Enabling color change
			if(UseLoaderColor == true)
			{
				targetSprite.color = data.spriteColor;
			}
			targetSprite.MakePixelPerfect();
			if (!data.pixelPerfect)
			{
				// scale adjustment logic here.
				if (data.scale > 0f)
				{
					float additiveScale = 1;
					
					// HD Resolution Hack:  We've got some sprites in HD Atlases that we want the option to scale up, so that they show up properly on SD Devices.
					if (HDResolutionHack == true && AtlasManager.instance.screenResolution == ResolutionType.HD)
					{
						// On HD this doubles the scale, so a scale of 1.5 becomes 3.
						additiveScale = 2;
					}
					targetSprite.transform.localScale = new Vector2(data.scale * additiveScale, data.scale * additiveScale); 
				}
				else
				{
					targetSprite.transform.localScale = cachedScale;
				}
				
				targetSprite.Invalidate(false);
			}
			
			// manual offset
			if (data.manualOffset != Vector2.zero)
			{	
				// kill the anchors, to be safe. They'll get re-set.
				if (targetSprite.isAnchored)
				{
					targetSprite.leftAnchor.target = null; 	targetSprite.leftAnchor.absolute = 0;
					targetSprite.topAnchor.target = null;	targetSprite.topAnchor.absolute = 0;
					targetSprite.rightAnchor.target = null;	targetSprite.rightAnchor.absolute = 0;
					targetSprite.bottomAnchor.target = null;targetSprite.bottomAnchor.absolute = 0;
					
					// update anchors, reset cached layout positions, and posit in new place.
					targetSprite.Invalidate(false);
					
					// force us to cache the LOCAL pos before we set parents and start meddling with anchors
					targetSprite.ResetAnchors();
					targetSprite.UpdateAnchors();
				}
				
				// cache local position, so we can use it later to compute new offsets
				if (originalPos == Vector3.zero)
				{
					originalPos = targetSprite.GetLocalPos(targetSprite.leftAnchor, this.transform.parent);
				}
			 
				// apply anchoring
				targetSprite.leftAnchor.target = this.transform.parent;
				// Each edge is the cached centre plus the offset, plus or minus half the size. For
				// example, x offset 10, original x 100 and width 50 give left 85 and right 135.
				// Odd sizes round down, so width 51 uses 25.
				targetSprite.leftAnchor.absolute = (int)(data.manualOffset.x + originalPos.x - (targetSprite.width / 2));
	
				targetSprite.topAnchor.target = this.transform.parent;
				// Top adds half the height and bottom subtracts it. For example, y offset 0,
				// original y 40 and height 20 give top 50 and bottom 30.
				targetSprite.topAnchor.absolute = (int)(data.manualOffset.y + originalPos.y + (targetSprite.height / 2));
			
				targetSprite.rightAnchor.target = this.transform.parent;
				targetSprite.rightAnchor.absolute = (int)(data.manualOffset.x + originalPos.x + (targetSprite.width / 2));
	
				targetSprite.bottomAnchor.target = this.transform.parent;
				targetSprite.bottomAnchor.absolute = (int)(data.manualOffset.y + originalPos.y - (targetSprite.height / 2));
				
				// update anchors, reset cached layout positions, and posit in new place.
				targetSprite.Invalidate(false);
				targetSprite.ResetAnchors();
				targetSprite.UpdateAnchors();
				
				
			}
			// anchor bypass, if anchored
			else if (targetSprite.isAnchored)
			{
				// remove all anchors, we're not animating.
				targetSprite.leftAnchor.target = null; 	
				targetSprite.topAnchor.target = null;	
				targetSprite.rightAnchor.target = null;	
				targetSprite.bottomAnchor.target = null;
			}
		
			// update anchors, reset cached layout positions, and posit in new place.
			targetSprite.Invalidate(false);
			targetSprite.ResetAnchors();
			targetSprite.UpdateAnchors();
			
			
			// only animate if we have to, it's horribly unsafe otherwise.
			if (data.isAnimated)
			{
				// The animation component is reused if present, or added once. Its completion
				// moves the sequence to the next state.
				UISpriteAnimation anim = gameObject.GetComponent<UISpriteAnimation>();
				
				if (anim == null)
				{
					anim = gameObject.AddComponent<UISpriteAnimation>();
				}
				
				anim.framesPerSecond = data.framesPerSecond;
				anim.namePrefix = data.namePrefix;
				anim.loop = data.loop;
				anim.firstFrame = data.firstFrame;
				anim.lastFrame = data.lastFrame;
				anim.startDelay = data.startDelay;
				anim.endDelay = data.endDelay;
				StartCoroutine(anim.PlayWithCallback(OnAnimComplete));
			}
		}
	}
		
	private void OnAnimComplete()
	{
		// States advance one at a time, each after the previous animation ends. A state that is
		// not animated stops the chain there.
		if (currentStateIndex < targetStates.Length - 1)
		{
			currentStateIndex += 1;
			ApplyNextState();
		}
		
		// This is sent after every finished animation, including ones in the middle of a sequence.
		SendMessageUpwards("OnSpriteLoaderAnimComplete", SendMessageOptions.DontRequireReceiver);
	}
}
