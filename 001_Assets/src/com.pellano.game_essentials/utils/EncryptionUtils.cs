using System;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

/// <summary>
/// Each scheme uses UTF-8 for text on both sides.
/// </summary>
public class EncryptionUtils
{
    const int NONCE_LENGTH = 16;
    const int KEY_LENGTH = 32;
    const int IV_LENGTH = 16;

    /// <summary>
    /// Decrypts the text using RC4.
    /// </summary>
    /// <returns>The text after decryption.</returns>
    /// <param name="contentToDecrypt">The content to decrypt in string form.</param>
    /// <param name="encryptKey">The encryption key for the decryption.</param>
    public static string DecryptText( string contentToDecrypt, byte[] encryptKey )
	{
		// convert string to byte[]
		byte[] inputBytes = StringUtils.StringToByteArray( contentToDecrypt );
        string returnValue = Encoding.UTF8.GetString(RC4.Decrypt(encryptKey, inputBytes));
        return returnValue;
	}

    /// <summary>
    /// Uses RC4 to encrypt the text.
    /// </summary>
    /// <returns>The text encrypted.</returns>
    /// <param name="contentToEncrypt">The content to encrypt.</param>
    /// <param name="encryptKey">The encryption key to use.</param>
	public static string EncryptText( string contentToEncrypt, byte[] encryptKey )
	{
        // Each byte becomes two lowercase hex characters, so 5 bytes give 10 characters (0xAB
        // gives "ab").
        byte[] outputBytes = RC4.Encrypt(encryptKey, Encoding.UTF8.GetBytes(contentToEncrypt));

		// convert back to string
		StringBuilder sb = new StringBuilder();
		int length = outputBytes.Length;
        for (int i = 0; i < length; ++i)
        {
			// X2 to get 2 chars with hex format of byte
            sb.Append(outputBytes[i].ToString("X2"));
        }
		
		// return lowered case
		return sb.ToString().ToLower();
	}

    /**
     * Embed nonce into packet, and convert from byte[] to base64 string.
     *      RC4 cipher keyed with nonce + key,
     *      SHA-1 hash of the data prepended for verification
     */
    [Obsolete("Use EncryptUtils.EncryptTextAES() for future encryption.")]
    public static string BetterEncryptText( string plainText, byte[] encryptKey, byte[] nonce = null )
    {
        byte[] planeTextBytes = Encoding.UTF8.GetBytes(plainText);

        // Generate a nonce
        if (nonce == null)
        {
            nonce = new byte[NONCE_LENGTH];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(nonce);
        }

        if (nonce.Length != NONCE_LENGTH)
        {
            throw new Exception("Nonce must be of length " + NONCE_LENGTH);
        }
            

        // Combine nonce and key
        byte[] pbkdf2Result = new byte[NONCE_LENGTH + encryptKey.Length];
        Buffer.BlockCopy(nonce, 0, pbkdf2Result, 0, NONCE_LENGTH);
        Buffer.BlockCopy(encryptKey, 0, pbkdf2Result, NONCE_LENGTH, encryptKey.Length);

        // Calculate SHA-1 of data
        SHA1 sha1Fingerprint = new SHA1CryptoServiceProvider();
        byte[] sha1HashData = sha1Fingerprint.ComputeHash(planeTextBytes);
        byte[] hashedData = new byte[sha1HashData.Length + planeTextBytes.Length];
        Buffer.BlockCopy(sha1HashData, 0, hashedData, 0, sha1HashData.Length);
        Buffer.BlockCopy(planeTextBytes, 0, hashedData, sha1HashData.Length, planeTextBytes.Length);

        // Encrypt
        byte[] encryptedResult = RC4.Encrypt(pbkdf2Result, hashedData);

        // Embed nonce
        byte[] nonceEmdeddedResult = new byte[NONCE_LENGTH + encryptedResult.Length];
        Buffer.BlockCopy(nonce, 0, nonceEmdeddedResult, 0, NONCE_LENGTH);

        Buffer.BlockCopy(encryptedResult, 0, nonceEmdeddedResult, NONCE_LENGTH, encryptedResult.Length);

        return Convert.ToBase64String(nonceEmdeddedResult);
    }

    /**
     * Extract nonce from packet, convert from base64 to byte[].
     *      RC4 cipher keyed with nonce + key,
     *      SHA-1 hash of the data verified after decryption
     */
    public static string BetterDecryptText( string cipherText, byte[] encryptKey )
    {
        byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

        // Extract nonce
        byte[] nonce = new byte[NONCE_LENGTH];
        Buffer.BlockCopy(cipherTextBytes, 0, nonce, 0, NONCE_LENGTH);

        // Combine nonce and key
        byte[] pbkdf2Result = new byte[NONCE_LENGTH + encryptKey.Length];
        Buffer.BlockCopy(nonce, 0, pbkdf2Result, 0, NONCE_LENGTH);
        Buffer.BlockCopy(encryptKey, 0, pbkdf2Result, NONCE_LENGTH, encryptKey.Length);

        byte[] cipherData = new byte[cipherTextBytes.Length - NONCE_LENGTH];
        Buffer.BlockCopy(cipherTextBytes, NONCE_LENGTH, cipherData, 0, cipherData.Length);

        // Decrypt
        byte[] plaintTextPlusHashData = RC4.Decrypt(pbkdf2Result, cipherData);

        byte[] sha1HashData = new byte[20];
        byte[] plainTextBytes = new byte[plaintTextPlusHashData.Length - 20];

        Buffer.BlockCopy(plaintTextPlusHashData, 0, sha1HashData, 0, 20);
        Buffer.BlockCopy(plaintTextPlusHashData, 20, plainTextBytes, 0, plaintTextPlusHashData.Length - 20);

        // Calculate SHA-1 of data
        SHA1 sha1Fingerprint = new SHA1CryptoServiceProvider();
        byte[] sha1Confirm = sha1Fingerprint.ComputeHash(plainTextBytes);

        // A hash mismatch throws, so a wrong key or altered data raises an exception instead of
        // returning text.
        for (int i = 0; i < 20; ++i)
        {
            if (sha1Confirm[i] != sha1HashData[i])
            {
                throw new Exception("Decryption fail. Verification failed.");
            }
        }

        return Encoding.UTF8.GetString(plainTextBytes);
    }

}
