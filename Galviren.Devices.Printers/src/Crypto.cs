/*
 * Turns text or bytes into lowercase hex of a Rijndael encryption and back, always with the one
 * key and IV returned by the two static properties. Encrypt runs UTF-8 encoding, a 128-bit-block
 * PKCS7-padded transform and hex formatting. DecryptToBytes parses the hex pairs and inverts the
 * transform, and Decrypt decodes the result back to UTF-8 text.
 */
using static System.Convert;

namespace Galviren.Devices.Printers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    internal class Crypto
    {
        // Static methods
        private static byte[] CryptKey => FromBase64String("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=");
        private static byte[] CryptIV => FromBase64String("AAAAAAAAAAAAAAAAAAAAAA==");
        /// <summary>
        /// Null or empty input is returned unchanged and never reaches the cipher.
        /// </summary>
        internal static string Encrypt(string toEncrypt)
        {
            if(string.IsNullOrEmpty(toEncrypt))
                return toEncrypt;

            return Encrypt(Encoding.UTF8.GetBytes(toEncrypt));
        }
        internal static string Encrypt(byte[] toEncryptArray)
        {
            // PKCS7 always adds 1 to 16 bytes, so the output is a whole number of 16-byte blocks:
            // 5 input bytes become 16 cipher bytes, which is 32 hex characters.
            var rmCrypto = new RijndaelManaged() { BlockSize = 128, Key = CryptKey, IV = CryptIV, Padding = PaddingMode.PKCS7 }.CreateEncryptor();

            var resultArray = rmCrypto.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            // Each byte becomes two lowercase hex digits with no separator, the format that
            // DecryptToBytes parses back.
            return string.Join("", resultArray.Select((x) => x.ToString("x2")).ToArray());
        }


        internal static string Decrypt(string toDecrypt) => Encoding.UTF8.GetString(DecryptToBytes(toDecrypt));
        /// <summary>
        /// Null, empty or odd-length input yields an empty array rather than an exception. Any
        /// parse or cipher failure, such as a non-hex pair or bad padding, surfaces as
        /// ArgumentException.
        /// </summary>
        internal static byte[] DecryptToBytes(string toDecrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(toDecrypt))
                    return new byte[] { };

                if (toDecrypt.Length % 2 != 0)
                    return new byte[] { };

                var bytes = new List<byte>();
                // Two characters make one byte, so "0aff" gives 0x0A and 0xFF.
                for (int i = 0; i < toDecrypt.Length; i += 2)
                    bytes.Add(Convert.ToByte(toDecrypt.Substring(i, 2), 16));

                var toDecryptArray = bytes.ToArray();

                var rmCrypto = new RijndaelManaged() { BlockSize = 128, Key = CryptKey, IV = CryptIV, Padding = PaddingMode.PKCS7 }.CreateDecryptor();

                return rmCrypto.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            }
            catch (Exception)
            {
                throw new ArgumentException("Provided key is not valid.");
            }
        }
    }
}
