// Stand-in for Unity's standard assets image effect ColorCorrectionCurves: a camera component holding its curves
// and saturation. Nothing is drawn, so UpdateParameters (which bakes the curves into ramp textures) bakes nothing.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	public enum ColorCorrectionMode { Simple, Advanced }
	public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	public float saturation = 1f;
	public ColorCorrectionMode mode;
	public void UpdateParameters() { }
}
