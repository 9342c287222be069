/*
 * Message envelope exchanged as indented JSON, holding a command, a sender key, target groups, a
 * free-form data bag and server and client state snapshots. Its dictionaries are created lazily,
 * so callers can add entries without null checks. Normalize runs on both the serialize and
 * deserialize paths, so sender key, group names and command text are cleaned the same way on each
 * side.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galviren
{
    public class Packet
    {
        public string CommandText { get; set; }

        public string Guid { get; set; }

        public int ClientAppType { get; set; }

        public string ClientVersion { get; set; }

        public string SourceClientKey { get; set; }

        public List<string> DestinationGroups { get; set; }

        public DateTime CreationTime { get; set; }

        private Dictionary<string, object> data;
        /// <summary>
        /// The getter never returns null: a null assigned here, for example from a JSON null, is
        /// replaced by a new empty dictionary on the next read.
        /// </summary>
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
            set
            {
                data = value;
            }
        }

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
            set
            {
                clientsState = value;
            }
        }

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
            set
            {
                stateValues = value;
            }
        }

        /// <summary>
        /// Normalizes this instance in place before writing, so serializing changes the packet;
        /// lazily created dictionaries are written as empty objects, not null.
        /// </summary>
        public string Serialize()
        {
            Normalize();
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public static Packet Deserialize(string data)
        {
            // A JSON literal null yields null here, and the next Normalize call then throws
            // NullReferenceException.
            var packet = JsonConvert.DeserializeObject<Packet>(data);
            packet.Normalize();
            return packet;
        }

        private void Normalize()
        {
            SourceClientKey = ToolsLocal.TrimOrEmpty(SourceClientKey);
            if (DestinationGroups == null)
            {
                DestinationGroups = new List<string>();
            }
            // Builds a new list, so after this a clone no longer shares DestinationGroups with its
            // source.
            DestinationGroups = DestinationGroups.Select(x => ToolsLocal.TrimOrEmpty(x)).ToList();
            if (Data == null)
            {
                Data = new Dictionary<string, object>();
            }
            CommandText = ToolsLocal.ToLowerOrEmpty(CommandText);
            if (StateValues == null)
            {
                StateValues = new Dictionary<string, object>();
            }
        }

        public Packet Clone()
        {
            // Shallow copy: the lists and dictionaries stay shared, so adding to Data on the clone
            // also changes the original.
            return MemberwiseClone() as Packet;
        }
    }
}
