using Galviren.Models;

namespace Galviren
{
    /// <summary>
    /// Znakova sada, ktora ma byt pouzita pri exporte.
    /// </summary>
    public enum TextConvertType
    {
        /// <summary>
        /// Znakova sada je zadana v textovom formate.
        /// </summary>
        [LocalizedDescription("TextConvertType_None")]
        None = 0,
        /// <summary>
        /// Znakova sada Windows 1250.
        /// </summary>
        [LocalizedDescription("TextConvertType_Windows1250")]
        Windows1250 = 1250,
        /// <summary>
        /// The values Nordic to Cyrillic2 are the standard code page numbers and can be passed
        /// straight to an encoding lookup.
        /// </summary>
        [LocalizedDescription("TextConvertType_Nordic")]
        Nordic = 865,
        /// <summary>
        /// Latin1 uses Windows code page 1252, not an ISO Latin number.
        /// </summary>
        [LocalizedDescription("TextConvertType_Latin1")]
        Latin1 = 1252,
        /// <summary>
        /// Latin2 uses DOS code page 852, while Windows1250 above is the Windows counterpart.
        /// </summary>
        [LocalizedDescription("TextConvertType_Latin2")]
        Latin2 = 852,
        [LocalizedDescription("TextConvertType_Euro")]
        Euro = 858,
        [LocalizedDescription("TextConvertType_Cyrillic1251")]
        Cyrillic1251 = 1251,
        [LocalizedDescription("TextConvertType_Cyrillic855")]
        Cyrillic855 = 855,
        /// <summary>
        /// Cyrillic2 is DOS code page 866, separate from Cyrillic855 and Cyrillic1251.
        /// </summary>
        [LocalizedDescription("TextConvertType_Cyrillic2")]
        Cyrillic2 = 866,
        /// <summary>
        /// Znakova sada je zadana hexa adresami v tabulkach ve formatu string.
        /// </summary>
        [LocalizedDescription("TextConvertType_Custom")]
        Custom = 1,
        /// <summary>
        /// Anglicky jazyk.
        /// </summary>
        [LocalizedDescription("TextConvertType_Ascii")]
        Ascii = 2
    }
}
