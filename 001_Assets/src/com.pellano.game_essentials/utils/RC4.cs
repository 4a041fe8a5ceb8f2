/// <summary>
/// The RC4 stream cipher; encryption and decryption are the same operation.
/// </summary>
public class RC4
{
    public static byte[] Encrypt(byte[] key, byte[] data)
    {
        byte[] s = new byte[256];
        for (int i = 0; i < 256; i++)
            s[i] = (byte)i;
        // Key schedule that mixes the key bytes into the permutation; an empty key makes i %
        // key.Length throw.
        for (int i = 0, j = 0; i < 256; i++)
        {
            j = (j + s[i] + key[i % key.Length]) & 255;
            byte t = s[i]; s[i] = s[j]; s[j] = t;
        }
        byte[] result = new byte[data.Length];
        // Each byte is XORed with the next keystream byte, so running this again with the same key
        // restores the input.
        for (int n = 0, i = 0, j = 0; n < data.Length; n++)
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;
            byte t = s[i]; s[i] = s[j]; s[j] = t;
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
        }
        return result;
    }

    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        return Encrypt(key, data);
    }
}
