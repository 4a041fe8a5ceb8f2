/// <summary>
/// Kinds of node on the map: a playable level or a gate.
/// </summary>
public enum MapNodeType
{
	LEVEL,
	GATE
}
