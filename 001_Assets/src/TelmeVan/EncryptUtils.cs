/*
 * Encrypts text with AES into one base64 string that carries its own IV, and decrypts that string
 * back with the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TelmeVan.Cryptography
{
    /// <summary>
    /// AES text encryption: base64(iv ‖ AES-CBC(utf8 text)). A null iv draws a random one.
    /// </summary>
    public class EncryptUtils
    {
        public static string EncryptTextAES(string text, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                if (iv != null)
                    aes.IV = iv;
                else
                    aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // Aes.Create defaults to CBC with PKCS7 padding, so 5 UTF-8 bytes become one
                // 16-byte block. With the 16-byte IV in front, the result is 32 bytes, or 44
                // base64 characters.
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string DecryptTextAES(string text, byte[] key)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // BlockSize is 128 bits for AES, so the first 16 bytes are taken as the IV and the
                // rest as ciphertext.
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
