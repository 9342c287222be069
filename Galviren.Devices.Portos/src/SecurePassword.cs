/*
 * Encrypts and decrypts data with AES, deriving the key and IV from a PasswordDeriveBytes
 * instance, or from a built-in default when none is given. The string overloads wrap the byte
 * overloads with UTF-8 and Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Galviren.Devices.Portos
{
    public class SecurePassword
    {
        /// <param name="strData">Data to encrypt</param>
        /// <param name="passwordDeriveBytes">Already defined password with derived bytes, if null takes default</param>
        public static string Encrypt(string strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            // Null or empty input yields null rather than empty cipher text, and Decrypt mirrors
            // this.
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
            // PasswordDeriveBytes continues its output across GetBytes calls. A caller-supplied
            // instance must therefore be fresh and set up identically for Encrypt and Decrypt;
            // reusing one instance makes Decrypt derive different bytes.
            var password = passwordDeriveBytes ?? GetDefaultPassword();
            using (MemoryStream memoryStream = new MemoryStream())
            using (Aes aes = Aes.Create())
            {
                // The key is drawn before the IV, and Decrypt must keep the same order. With the
                // default 256-bit key and 128-bit block, this takes 32 bytes and then the next 16.
                aes.Key = password.GetBytes(aes.KeySize / 8);
                aes.IV = password.GetBytes(aes.BlockSize / 8);

                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(strData, 0, strData.Length);
                    // Closing flushes the final padded block into memoryStream before ToArray;
                    // reading earlier would drop that block. ToArray still works on the closed
                    // stream.
                    cryptoStream.Close();

                    return memoryStream.ToArray();
                }
            }
        }

        public static byte[] Decrypt(byte[] strData, PasswordDeriveBytes passwordDeriveBytes = null)
        {
            var password = passwordDeriveBytes ?? GetDefaultPassword();
            using (MemoryStream memoryStream = new MemoryStream())
            using (Aes aes = Aes.Create())
            {
                aes.Key = password.GetBytes(aes.KeySize / 8);
                aes.IV = password.GetBytes(aes.BlockSize / 8);

                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(strData, 0, strData.Length);
                    cryptoStream.Close();

                    return memoryStream.ToArray();
                }
            }
        }

        private static PasswordDeriveBytes GetDefaultPassword()
        {
            return new PasswordDeriveBytes("DEFAULT_PASSWORD_PLACEHOLDER", new byte[] { 0x00, 0x00, 0x00, 0x00 });
        }
    }
}
