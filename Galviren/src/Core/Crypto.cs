/*
 * Encrypts bytes or UTF-8 text with Rijndael (AES with a 128-bit block) using PKCS7 padding and a
 * fixed key and IV, and returns the ciphertext as a lowercase hex string. Decryption reverses
 * this: it parses the hex two characters at a time, decrypts with the same key and IV, and
 * optionally decodes the result as UTF-8. Every failure during decryption is reported as one
 * ArgumentException with a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Galviren.Core
{
    public class Crypto
    {
        /// <summary>
        /// The key and IV are expression-bodied, so the Base64 text is decoded again on every read
        /// and each cipher object gets its own new arrays.
        /// </summary>
        static byte[] CryptKey => Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=");
        static byte[] CryptIV => Convert.FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");

        /// <summary>
        /// Encrypt string with AES to Hex string format
        /// </summary>
        /// <param name="toEncrypt">string data</param>
        /// <returns>Hex string</returns>
        public static string Encrypt(string toEncrypt)
        {
            // Null or empty text is returned unchanged instead of being encrypted. Passing an
            // empty byte array to the other overload would instead produce one full padding block.
            if(string.IsNullOrEmpty(toEncrypt)) return toEncrypt;
            return Encrypt(Encoding.UTF8.GetBytes(toEncrypt));
        }
        /// <summary>
        /// Encrypt bytes data with AES to Hex string format
        /// </summary>
        /// <param name="toEncryptArray">byte[] data</param>
        /// <returns>Hex string</returns>
        public static string Encrypt(byte[] toEncryptArray)
        {
            using (RijndaelManaged rDel = new RijndaelManaged {BlockSize = 128, Key = CryptKey, IV = CryptIV, Padding = PaddingMode.PKCS7})
            {
                ICryptoTransform cTransform = rDel.CreateEncryptor();
                // PKCS7 always adds padding, so the output is rounded up to the next multiple of
                // 16 bytes. For example, 5 input bytes give 16 bytes (32 hex characters), and 16
                // input bytes give 32 bytes (64 hex characters).
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                // Each byte becomes exactly two lowercase hex digits, which is the pairing that
                // DecryptToBytes relies on when it reads the string back.
                return string.Join("", resultArray.Select(x => x.ToString("x2")).ToArray());
            }
        }

        /// <summary>
        /// Decrypt string
        /// </summary>
        /// <param name="toDecrypt">string in hex format</param>
        /// <returns>string UTF8 encoded</returns>
        public static string Decrypt(string toDecrypt)
        {
            // For empty or odd-length input, DecryptToBytes returns an empty array, so the result
            // here is an empty string rather than an exception.
            return Encoding.UTF8.GetString(DecryptToBytes(toDecrypt));
        }

        /// <summary>
        /// Decrypt string
        /// </summary>
        /// <param name="toDecrypt">string in hex format</param>
        /// <returns>byte[]</returns>
        public static byte[] DecryptToBytes(string toDecrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(toDecrypt)) return new byte[0];

                // An odd length cannot be split into whole hex pairs. For example, "abc" returns
                // an empty array instead of raising an error.
                if (toDecrypt.Length % 2 != 0)
                    return new byte[0];

                List<byte> resBytes = new List<byte>();
                for (int i = 0; i < toDecrypt.Length; i+=2)
                {
                    // Base-16 parsing accepts either letter case. A non-hex pair such as "zz"
                    // throws a FormatException, which the catch below converts.
                    resBytes.Add(Convert.ToByte(toDecrypt.Substring(i, 2), 16));
                }

                byte[] toDecryptArray = resBytes.ToArray();

                using (RijndaelManaged rDel = new RijndaelManaged { BlockSize = 128, Key = CryptKey, IV = CryptIV, Padding = PaddingMode.PKCS7 })
                {
                    ICryptoTransform cTransform = rDel.CreateDecryptor();
                    return cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                }
            }
            catch (Exception)
            {
                // Bad hex, wrong padding and any other failure all become this ArgumentException.
                // The original exception and its message are discarded.
                throw new ArgumentException("Provided key is not valid.");
            }
        }
    }
}
