using System.Globalization;
using System.Text;

namespace Tools.Text
{
    public static class Text
    {
        /// <summary>
        /// Replaces national letters by their basic Latin letters (č -> c, Ř -> R); other characters stay.
        /// </summary>
        public static string ConvertNationalToBasic(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var sb = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
