/// <summary>What RequestHandlerMiniJson needs of a request: the server's answer and where to hand it.</summary>
public interface IElreviaGameRequest
{
    string response { get; set; }
    void OnComplete();
    void OnFailure();
}
