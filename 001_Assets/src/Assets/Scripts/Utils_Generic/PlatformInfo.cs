/* file:PlatformInfo.cs
 */


public class PlatformInfo
{
    public AspectType type;
    public float aspect; // screen width/height

    /// <summary>
    /// Stores both values unchanged. PlatformManager compares aspect against the screen's
    /// long-side-over-short-side ratio.
    /// </summary>
    public PlatformInfo(AspectType type, float aspect)
    {
        this.type = type; 
        this.aspect = aspect;
    }
}
