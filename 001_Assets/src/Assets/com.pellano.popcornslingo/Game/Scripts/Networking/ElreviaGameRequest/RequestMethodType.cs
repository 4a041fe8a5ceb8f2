/// <summary>
/// The HTTP methods a game request can use; POST is the only member.
/// </summary>
public enum RequestMethodType
{
    POST,
}
