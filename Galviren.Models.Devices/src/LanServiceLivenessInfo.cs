/*
 * Holds liveness data for a LAN service instance: its codes, identity, server address and port,
 * last-seen time and TTL.
 */
using System;
using System.Collections.Generic;

namespace Galviren
{
    public class LanServiceLivenessInfo
    {
        public List<string> Codes { get; set; } = new List<string>();
        public string InstanceId { get; set; }

        /// <summary>
        /// Název zařízení
        /// </summary>
        public string DeviceName { get; set; }
        public DateTime LastSeenUtc { get; set; }
        public int TtlSeconds { get; set; }
        public string ServerIp { get; set; }
        public int Port { get; set; }

        public override string ToString()
        {
            // The quoted name with its trailing space is left out when DeviceName is empty.
            // LastSeenUtc is converted to local time and shown as hours:minutes:seconds.
            string nameSegment = string.IsNullOrEmpty(this.DeviceName) ? string.Empty : $"'{this.DeviceName}' ";
            return $"{nameSegment}{this.InstanceId} {this.ServerIp}:{this.Port}, naposledy {this.LastSeenUtc.ToLocalTime():HH:mm:ss} (TTL {this.TtlSeconds} s)";
        }
    }
}
