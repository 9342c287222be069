/*
 * Encrypts and decrypts with AES, deriving the 32-byte key and then the 16-byte IV from a
 * PasswordDeriveBytes instance. When no instance is passed, a default one is built for each call.
 * The string overloads convert text as UTF-8 and carry ciphertext as Base64, and they map null or
 * empty input to null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Galviren.Storage
{
    public class SecurePassword
    {
        public static string Encrypt(string strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            // Null or empty text yields null rather than an empty string. Decrypt behaves the same
            // way.
            if (string.IsNullOrEmpty(strData))
                return null;

            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(strData), passwordDeriveBytes));
        }
        public static string Decrypt(string strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            if (string.IsNullOrEmpty(strData))
                return null;

            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(strData), passwordDeriveBytes));
        }

        public static byte[] Encrypt(byte[] strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            // GetBytes continues from where the previous call on the same instance stopped. A
            // caller-supplied instance must therefore be fresh, and built from the same password
            // and salt, for each Encrypt or Decrypt call, or the key and IV will not match.
            var saltValueBytes = passwordDeriveBytes ?? GetDefaultPassword();

            var memoryStream = new MemoryStream();
            var aes = new AesManaged
            {
                Key = saltValueBytes.GetBytes(32),
                IV = saltValueBytes.GetBytes(16)
            };

            var cryptoStream = new CryptoStream(memoryStream,
                aes.CreateEncryptor(),
                CryptoStreamMode.Write);
            cryptoStream.Write(strData, 0, strData.Length);
            // Closing the CryptoStream flushes the final padded block into the MemoryStream.
            // ToArray still works on a closed MemoryStream.
            cryptoStream.Close();
            return memoryStream.ToArray();
        }

        public static byte[] Decrypt(byte[] strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            var saltValueBytes = passwordDeriveBytes ?? GetDefaultPassword();

            var memoryStream = new MemoryStream();
            var aes = new AesManaged
            {
                Key = saltValueBytes.GetBytes(32),
                IV = saltValueBytes.GetBytes(16)
            };
            // A mismatched key or IV usually shows up as a CryptographicException when Close
            // processes the padding.
            var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write);

            cryptoStream.Write(strData, 0, strData.Length);
            cryptoStream.Close();
            return memoryStream.ToArray();
        }
        /// <summary>
        /// A new instance is returned on each call, so its derived bytes start from the beginning
        /// every time and Encrypt and Decrypt get the same key and IV.
        /// </summary>
        private static PasswordDeriveBytes GetDefaultPassword()
        {
            return new PasswordDeriveBytes("<default-password>", new byte[] { 0x00, 0x00, 0x00, 0x00 });
        }
    }
}
