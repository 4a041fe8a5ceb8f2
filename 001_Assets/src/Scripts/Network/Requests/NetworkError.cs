/// <summary>A request that got no usable answer: the transport's or the HTTP error.</summary>
public class NetworkError
{
    public string message;

    public NetworkError(string message)
    {
        this.message = message;
    }
}
