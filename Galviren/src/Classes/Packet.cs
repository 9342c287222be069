using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Galviren.Classes
{
    /// <summary>
    /// JSON message passed between clients. The collection getters never return null, because
    /// reading one creates an empty instance.
    /// </summary>
    public class Packet
    {
        // pre commandy, ktore sluzia ako roztrediky na prikazy, nazvy poli v Data musia byt case insensitive
        // lepsie je mapovat na string
        public string CommandText { get; set; }

        public string Guid { get; set; }
        public int ClientAppType { get; set; }
        public string ClientVersion { get; set; }
        public string SourceClientKey { get; set; }
        public List<string> DestinationGroups { get; set; }
        public DateTime CreationTime { get; set; }

        private Dictionary<string, object> data;
        public Dictionary<string, object> Data
        {
            get
            {
                if (data == null)
                {
                    data = new Dictionary<string, object>();
                }
                return data;
            }
            set => data = value;
        }


        #region stav klienta

        public ServerStateData ServerState { get; set; }

        private Dictionary<string, ClientStateData> clientsState;
        public Dictionary<string, ClientStateData> ClientsState
        {
            get
            {
                if (clientsState == null)
                {
                    clientsState = new Dictionary<string, ClientStateData>();
                }
                return clientsState;
            }
            set => clientsState = value;
        }


        // pre moznost poslat vacsie mnozstvo hodnot, napr ak sa ma poslat 
        // packetom viac kluc/hodnota pre nejakeho jeho prijemcu
        private Dictionary<string, object> stateValues;
        public Dictionary<string, object> StateValues
        {
            get
            {
                if (stateValues == null)
                {
                    stateValues = new Dictionary<string, object>();
                }
                return stateValues;
            }
            set => stateValues = value;
        }

        #endregion stav klienta


        /// <summary>
        /// Normalizes before writing, so sent JSON always has a lowercase command and trimmed keys.
        /// </summary>
        public string Serialize()
        {
            // viac bytov prazdnych probieli (je v nasej natuativnej komunikacii), ak sa odosiela z html javascript
            // nevedia z TVP to extrahovat a znacka ako nevalidny
            Normalize();
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Throws on a null result, for example JSON text "null", because Normalize is called on
        /// it.
        /// </summary>
        public static Packet Deserialize(string data)
        {
            Packet res = JsonConvert.DeserializeObject<Packet>(data);
            res.Normalize();
            return res;
        }

        // normalizuje vsetky hodnoty v packete, aby bol korektne poslany
        private void Normalize()
        {
            // Missing values become empty strings, so receivers never have to check for null.
            this.SourceClientKey = this.SourceClientKey.TrimOrEmpty();
            if (this.DestinationGroups == null)
            {
                this.DestinationGroups = new List<string>();
            }
            // opravi hodnoty tak, ze nebudu null
            this.DestinationGroups = this.DestinationGroups.Select(x => x.TrimOrEmpty()).ToList();
            if (this.Data == null)
            {
                this.Data = new Dictionary<string, object>();
            }
            // commandy mali by vzdy byt case insenzitive, preto sa chova vzdy s commandom, ze je lowercase
            this.CommandText = this.CommandText.ToLowerOrEmpty();
            if (this.StateValues == null)
            {
                this.StateValues = new Dictionary<string, object>();
            }
        }


        /// <summary>
        /// Shallow copy: the lists and dictionaries stay shared, so changing Data on the clone also
        /// changes the original.
        /// </summary>
        public Packet Clone()
        {
            //shallow copy should be enough
            return this.MemberwiseClone() as Packet;
        }
    }
}
