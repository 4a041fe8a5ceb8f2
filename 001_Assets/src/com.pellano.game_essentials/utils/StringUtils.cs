public class StringUtils
{
    /// <summary>Hex text ("0a1f...") to its bytes.</summary>
    public static byte[] StringToByteArray(string hex)
    {
        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
        return bytes;
    }

    /// <summary>Replaces the placeholders {0}, {1}, ... of a localized text with the arguments.</summary>
    public static string Substitute(string text, params string[] args)
    {
        for (int i = 0; i < args.Length; i++)
            text = text.Replace("{" + i + "}", args[i]);
        return text;
    }

    /// <summary>The number of a map node id: "L12" is 12, "G3" is 3.</summary>
    public static int NodeIdToInt(string nodeId)
    {
        return int.Parse(nodeId.Substring(1));
    }
}
