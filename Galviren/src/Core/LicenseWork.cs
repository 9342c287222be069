/*
 * Decodes license codes into License objects and computes the one-byte check value that they are
 * validated against. A code is a string of character pairs, and each pair is mapped through two
 * fixed alphabets to a number. The first pair, unmasked with a value derived from the app id,
 * yields the hash. The later pairs, unmasked with multiples of that hash, carry the expiry date
 * and the device type. Each decode is bound to one app id, and DecodeLicenceCandidates tries every
 * supported id in turn.
 */
using System;
using System.Collections.Generic;

namespace Galviren.Core
{
    
    public class LicenseWork
    {
        // zaklad znakov pre kodovanie:
        const string HiChars = "r7mY6vL09pJxK3Bg";
        const string LoChars = "AcZ8EUWs4M5NTV1d";

        // appId aplikácie, pre ktorú bola licencia vydaná.
        internal const byte AppIdLegacy = 80;
        internal const byte AppIdCurrent = 81;

        /// <summary>
        /// This prefix is prepended to every hashed text, so the check value always depends on it.
        /// </summary>
        private const string hashPrefix = "galviren";

        // appId v poradí pokusu: najprv aktuálne, potom staré.
        internal static readonly byte[] SupportedAppIds = new byte[] { AppIdCurrent, AppIdLegacy };

        /// <summary>
        /// Selects which field GetLicProp returns.
        /// </summary>
        internal enum LicProp
        {
            Hash = 1,
            ExspDate = 2,
            DeviceType = 3
        }

        internal License DecodeLicence(string sString, string hashSource, byte appId)
        {
            byte   decHash;
            // Each field decodes the code again from the start; the hash comes from the first pair
            // alone.
            decHash = GetLicProp<byte>(sString, LicProp.Hash, appId);
            var decDate = GetLicProp<System.DateTime>(sString, LicProp.ExspDate, appId);
            byte decType = GetLicProp<byte>(sString, LicProp.DeviceType, appId);

            // The decoded record is checked against GetHash of hashSource under the same app id
            // that was used to decode it.
            return new License(sString, decDate, decHash, decType, LicenseState.None, 0) { AppId = appId }.ValidLicense(GetHash(hashSource, appId), 45);
        }

        /// <summary>
        /// Dekóduje kód licencie pre všetky podporované appId v poradí pokusu.
        /// Vracia aj nevalidné licencie.
        /// </summary>
        internal List<License> DecodeLicenceCandidates(string sString, string hashSource)
        {
            var result = new List<License>();
            // The current id is tried first, so its candidate precedes the legacy one in the list.
            foreach (var appId in SupportedAppIds)
            {
                // A decode that throws for one id is skipped, so the list can hold zero, one or
                // two licenses.
                try
                {
                    result.Add(DecodeLicence(sString, hashSource, appId));
                }
                catch
                {
                    // formát nesedí na daný appId - skúse ďalší
                }
            }
            return result;
        }

        internal byte GetHash(string toHash, byte appId)
        {
            // The prefix is added and the text lower-cased before special characters are stripped,
            // so "AB-1" and "ab1" give the same value.
            toHash = (hashPrefix + (toHash ?? string.Empty)).ToLowerInvariant();

            // Normalize: remove "special" characters
            toHash = RemoveSpecialChars(toHash);

            // The sum starts at 1 and wraps modulo 256 after every character, and is then
            // multiplied by the app id modulo 256. For example, if the prefixed, stripped text's
            // codes sum to 300, the running value is 301 % 256 = 45; with app id 81 the result is
            // 3645 % 256 = 61.
            byte result = 1;
            foreach (char ch in toHash)
            {
                result = (byte)((result + Asc(ch)) % 256);
            }

            result = (byte)((result * appId) % 256);
            return result;
        }

        private const string SpecialChars = " -.,?/\\;:#@$%^&*()[]{}|";

        /// <summary>
        /// Drops every character listed in SpecialChars, including space and backslash, and keeps
        /// everything else.
        /// </summary>
        private static string RemoveSpecialChars(string text)
        {
            var sb = new System.Text.StringBuilder(text.Length);

            foreach (var ch in text)
            {
                if (SpecialChars.IndexOf(ch) < 0)
                    sb.Append(ch);
            }

            return sb.ToString();
        }

        // Mapuje znak na bajt v kódovaní CP1250. ASCII (< 128) ide priamo.
        private static System.Text.Encoding _cp1250;
        private static bool _cp1250Tried;

        /// <summary>
        /// ASCII characters map to themselves. Other characters go through code page 1250 to get a
        /// single byte, and if that encoding is unavailable or a conversion throws, the low byte of
        /// the char is used instead.
        /// </summary>
        private static byte Asc(char ch)
        {
            if (ch < 128)
                return (byte)ch;

            // Code page 1250 is requested only once, and the outcome is cached, including a
            // failure.
            if (!_cp1250Tried)
            {
                try { _cp1250 = System.Text.Encoding.GetEncoding(1250); }
                catch { _cp1250 = null; }
                _cp1250Tried = true;
            }

            if (_cp1250 == null)
                return (byte)ch;

            try { return _cp1250.GetBytes(new[] { ch })[0]; }
            catch { return (byte)ch; }
        }

        /// <summary>
        /// Reads the pairs from the end of the string. In each pair, the first char is looked up in
        /// LoChars as the low nibble and the second in HiChars as the high nibble, and earlier
        /// pairs become more significant bytes. For example, a low char at LoChars index 3 and a
        /// high char at HiChars index 2 give 2*16+3 = 35. A char outside its alphabet makes the
        /// whole result 0, a negative total from overflow is clamped to 0, and with an odd length
        /// the first char is never read.
        /// </summary>
        private int Kod2Dec(string sKod)
        {
            int nDec = 0;
            for (int i = sKod.Length - 1; i >= 1; i = i - 2)
            {
                char cDec = sKod[i - 1];
                char cHex = sKod[i];
                int nDec1 = LoChars.IndexOf(cDec);
                int nHex = HiChars.IndexOf(cHex);
                if (nDec1 == -1 || nHex == -1)
                    return 0;
                nDec = (nDec * 256) + (nHex * 16 + nDec1);
            }
            return (nDec < 0 ? 0 : nDec);
        }

        /// <summary>
        /// Ziska Property licencie vždy pre dany appId
        /// </summary>
        internal T GetLicProp<T>(string sString, LicProp nGet, byte appId)
        {
            int nAppId = appId;
            String decoded = "";
            int hexkod = 0, dechod = 0;

            // Get first 2 chars:
            hexkod = Kod2Dec(sString.Substring(0, 2));
            // The first pair is XORed with (33 + app id) % 256. That single byte is the hash, and
            // it is also the key for every later pair.
            dechod = (33 + nAppId) % 256;

            decoded += (char)(hexkod ^ dechod);
            int result = (int)decoded[0];
            if (nGet == LicProp.Hash)
            {
                if (typeof(T) == typeof(byte))
                    return (T)(object)(byte)result;
                else
                    return (T)(object)(int)result;
            }
            decoded = string.Empty;
            for (int i = 2; (i < sString.Length); i = i + 2)
            {
                hexkod = Kod2Dec(sString.Substring(i, 2));
                // The pair at string index i is pair number (i+2)/2, so it is XORed with that
                // number times the hash, modulo 256. For example, the pair at index 2 uses 2*hash
                // and the pair at index 4 uses 3*hash.
                dechod = ((i + 2) / 2) * result % 256;
                decoded += (char)(hexkod ^ dechod);
            }
            if (nGet == LicProp.ExspDate)
            {
                try
                {
                    // The first two decoded bytes form one value: the high bits hold the year
                    // offset from 1990, the next 4 bits the month, and the low 5 bits the day. For
                    // example, 17000 gives offset 33, month 3 and day 8. An impossible date, or a
                    // code too short to hold two bytes, falls back to a fixed date.
                    int intNG = decoded[0] * 256 + decoded[1];
                    int year = intNG / 32 / 16 + 1990;
                    int month = intNG / 32 % 16;
                    int day = intNG % 32;
                    return (T)(object)new DateTime(year, month, day);
                }
                catch
                {
                    return (T)(object)new DateTime(2006, 1, 1);
                }
            }
            // The third decoded byte is the device type. A code too short to hold it throws here,
            // outside any catch, and DecodeLicenceCandidates treats that throw as a non-matching
            // app id.
            int intResult = decoded[2];
            if (nGet == LicProp.DeviceType)
            {
                if (typeof(T) == typeof(byte))
                    return (T)(object)(byte)intResult;
                else
                    return (T)(object)intResult;
            }
            // Reached only for a LicProp value outside the three handled ones.
            throw new InvalidOperationException("Unknow type for return value");
        }
    }
}
