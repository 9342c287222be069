using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Galviren.Classes
{
    /// <summary>
    /// Stav pracovní pásky
    /// </summary>
    [DataContract()]
    [ComVisibleAttribute(false)]
    [Serializable()]
    public class JournalStateInfo
    {
        /// <summary>
        /// Informační zpráva
        /// </summary>
        [DataMember()]
        public string Message { get; set; }
        /// <summary>
        /// Počet dní v textové paměti pracovní pásky
        /// </summary>
        [DataMember()]
        public int? TextMemoryState { get; set; }
        /// <summary>
        /// Počet dní v běžné grafické paměti pracovní pásky
        /// </summary>
        [DataMember()]
        public int? BinaryMemoryState { get; set; }
    }
}
