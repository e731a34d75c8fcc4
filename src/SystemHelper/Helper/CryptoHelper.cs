using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SystemHelper.Helper
{
    /// <summary>
    /// The crypto rules shared by the client and its server: AES-128-CBC with PKCS7 padding, whose
    /// key and IV are both the MD5 of the UTF-8 key, the cipher text travelling as Base64; and the
    /// salted MD5 used for passwords and request signatures.
    /// </summary>
    public static class CryptoHelper
    {
        public static string EncryptString(string Key, string Text)
        {
            using (Aes AES = CreateAes(Key))
            using (ICryptoTransform Encryptor = AES.CreateEncryptor())
            {
                byte[] Plain = Encoding.UTF8.GetBytes(Text);
                return Convert.ToBase64String(Encryptor.TransformFinalBlock(Plain, 0, Plain.Length));
            }
        }

        /// <summary>
        /// A wrong key does not give the text back: mostly it fails the padding check and throws
        /// CryptographicException.
        /// </summary>
        public static string DecryptString(string Key, string Text)
        {
            using (Aes AES = CreateAes(Key))
            using (ICryptoTransform Decryptor = AES.CreateDecryptor())
            {
                byte[] Cipher = Convert.FromBase64String(Text);
                return Encoding.UTF8.GetString(Decryptor.TransformFinalBlock(Cipher, 0, Cipher.Length));
            }
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 of Salt followed by Text.
        /// </summary>
        public static string GetMD5Code(string Text, string Salt)
        {
            using (MD5 Hash = MD5.Create())
            {
                return string.Concat(Hash.ComputeHash(Encoding.UTF8.GetBytes(Salt + Text)).Select(B => B.ToString("x2")));
            }
        }

        static Aes CreateAes(string Key)
        {
            Aes AES = Aes.Create();
            using (MD5 Hash = MD5.Create())
            {
                AES.Key = Hash.ComputeHash(Encoding.UTF8.GetBytes(Key));
            }
            AES.IV = AES.Key;
            AES.Mode = CipherMode.CBC;
            AES.Padding = PaddingMode.PKCS7;
            return AES;
        }
    }
}
