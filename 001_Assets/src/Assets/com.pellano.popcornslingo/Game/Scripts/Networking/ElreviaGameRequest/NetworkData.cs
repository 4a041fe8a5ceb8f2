/// <summary>Encoding of the "data" form field: the JSON text is sent as it is.</summary>
public static class NetworkData
{
    public static string PrepareDataToSend(string data)
    {
        return data;
    }
}
