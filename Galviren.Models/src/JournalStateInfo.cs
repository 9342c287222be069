/*
 * A message and two nullable memory-state numbers, mapped to the JSON names sprava, textovy and
 * binarny and to data-contract members.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Galviren
{
    [Serializable]
    [DataContract]
    public class JournalStateInfo
    {
        [DataMember]
        [JsonProperty("sprava")]
        [System.ComponentModel.DefaultValue("")]
        public string Message { get; set; }

        /// <summary>
        /// DefaultValue(100) only tells serializers about a default; a new instance still holds
        /// null.
        /// </summary>
        [DataMember]
        [JsonProperty("textovy")]
        [System.ComponentModel.DefaultValue(100)]
        public int? TextMemoryState { get; set; }

        [DataMember]
        [JsonProperty("binarny")]
        [System.ComponentModel.DefaultValue(100)]
        public int? BinaryMemoryState { get; set; }
    }
}
