/*
 * Pins the string encryption to a fixed ciphertext for a fixed key and text, and checks the order
 * of salt and text in the MD5 helper.
 */
using System.Security.Cryptography;
using SystemHelper.Helper;
using Xunit;

namespace SystemHelper.Tests
{
    public class CryptoHelperTests
    {
        [Fact]
        public void EncryptStringFollowsTheContractAndOnlyItsKeyDecrypts()
        {
            string Cipher = CryptoHelper.EncryptString("SolteNix", "你好 SolteNix");

            // AES-128-CBC, key = IV = MD5 of the key, as the server computes it.
            Assert.Equal("DK0BLwpncWQpgEZoBXQLFQ==", Cipher);
            Assert.Equal("你好 SolteNix", CryptoHelper.DecryptString("SolteNix", Cipher));
            string Back = null;
            // A wrong key may fail on padding and throw, which leaves Back null, or it may decrypt
            // to other bytes; either passes.
            try
            {
                Back = CryptoHelper.DecryptString("Another", Cipher);
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual("你好 SolteNix", Back);
        }

        [Fact]
        public void GetMD5CodeHashesTheSaltBeforeTheText()
        {
            // Swapped arguments would not match this digest.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptoHelper.GetMD5Code("c", "ab"));
        }
    }
}
