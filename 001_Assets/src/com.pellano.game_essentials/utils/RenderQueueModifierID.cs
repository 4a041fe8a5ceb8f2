/// <summary>
/// INCREMENT is 0 and DECREMENT is 1, by declaration order.
/// </summary>
public enum RenderQueueModifierID
{
	INCREMENT,
	DECREMENT
}
