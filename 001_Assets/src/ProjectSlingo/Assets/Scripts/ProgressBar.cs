/*
 * Draws a fill texture whose width eases toward the set progress each frame. Its UV offset keeps
 * scrolling, so the fill appears to move inside the border.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
    public UITexture FillTexture;
    public UISprite Border;
    private float MaxWidth;
    private float FillOffset;
    private float FillWidth;
    private float InitialFillWidth;

    private float DisplayedProgress;
    private float ActualProgress;

    private float TextureOffsetRate = 0.3f;
    private float LerpRate = 1;

    void Start() {
        InitialFillWidth = FillTexture.width;
		// The fill spans the border width less 20, so a border 220 wide gives a fill of 200 at
		// full progress.
		MaxWidth = Border.width - 20;
    }

    void Update() {
        // Each frame closes a fraction of the remaining gap, so the approach slows near the
        // target.
        DisplayedProgress = Mathf.Lerp(DisplayedProgress, ActualProgress, LerpRate *Time.deltaTime);

		FillWidth = DisplayedProgress*MaxWidth;
		FillTexture.width = (int)(FillWidth);
		
		FillOffset += TelmeVan.Development.MCM.Tweaks.GetFloat("TextureOffsetRate",TextureOffsetRate)*Time.deltaTime;
		FillOffset %= InitialFillWidth;
	
		// The UV width is the fill's share of its starting width, so the texture is cropped rather
		// than stretched.
		FillTexture.uvRect = new Rect(FillOffset,0,FillWidth/InitialFillWidth,1);
		
    }

    public void SetProgress(float progress) {
        if(progress > 1 || progress < 0) {
			Debug.LogWarning("Attempting to set progress to " + progress*100 + "%.");		    
        }

        progress = Mathf.Clamp(progress, 0, 1);

        // Progress only rises, and lower values are ignored.
        if(progress > ActualProgress) {
            ActualProgress = progress;
        }
    }

    public bool IsLerping() {
        return ActualProgress - DisplayedProgress > 0.01f;
    }
}
