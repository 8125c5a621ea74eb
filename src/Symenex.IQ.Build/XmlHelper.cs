using System.Text;
using System.Xml;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// XML text helpers.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// The text without the characters XML 1.0 does not allow (control characters other than tab,
        /// line feed and carriage return, unpaired surrogates, U+FFFE and U+FFFF), such as Word's
        /// field, cell and note marks.
        /// </summary>
        public static string ProcessInvalidXmlCharacters(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            StringBuilder stringBuilder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                {
                    stringBuilder.Append(text, i++, 2);
                }
                else if (XmlConvert.IsXmlChar(text[i]))
                {
                    stringBuilder.Append(text[i]);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
