/*
 * Round-trips saved text through EncryptionUtils' two forms, hex (EncryptText) and Base64
 * (BetterEncryptText), and checks that the Base64 form refuses a changed byte.
 */
using System;
using System.Text;
using Xunit;

namespace Slingo.Tests
{
    public class EncryptionTests
    {
        /// <summary>
        /// The same 32-byte key is used for every call.
        /// </summary>
        static readonly byte[] Key = Encoding.UTF8.GetBytes("0123456789abcdef0123456789abcdef");

        [Fact]
        public void SavedTextSurvivesBothEncryptionForms()
        {
            // The text includes a non-ASCII letter, so the UTF-8 round trip is tested too.
            string saved = "{\"coins\":1200,\"hearts\":5,\"name\":\"Zoë\"}";

            // EncryptText returns lowercase hex only.
            string hex = EncryptionUtils.EncryptText(saved, Key);
            Assert.Matches("^[0-9a-f]+$", hex);
            Assert.Equal(saved, EncryptionUtils.DecryptText(hex, Key));

#pragma warning disable CS0618
            string packed = EncryptionUtils.BetterEncryptText(saved, Key);
#pragma warning restore CS0618
            // The Base64 payload must not decode to the plain text.
            Assert.NotEqual(saved, Encoding.UTF8.GetString(Convert.FromBase64String(packed)));
            Assert.Equal(saved, EncryptionUtils.BetterDecryptText(packed, Key));
        }

        [Fact]
        public void TamperedTextIsRefused()
        {
#pragma warning disable CS0618
            byte[] packed = Convert.FromBase64String(EncryptionUtils.BetterEncryptText("coins=1200", Key));
#pragma warning restore CS0618
            // Flipping the low bit of the last byte must make BetterDecryptText throw with
            // "Verification failed".
            packed[packed.Length - 1] ^= 0x01;
            Exception e = Assert.Throws<Exception>(() => EncryptionUtils.BetterDecryptText(Convert.ToBase64String(packed), Key));
            Assert.Contains("Verification failed", e.Message);
        }
    }
}
