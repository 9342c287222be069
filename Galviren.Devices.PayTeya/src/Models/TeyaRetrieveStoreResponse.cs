/*
 * Models for two JSON answers of the Teya API, read with Newtonsoft.Json: the merchant's stores,
 * each with an optional address and paging, and the terminals of one store. Both derive from
 * TeyaErrorResponse, so an error answer can be read into the same type as the data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Galviren.Devices.PayTeya.Models
{
    /// <summary>
    /// The merchant's stores, read to fill the store picker and the receipt's store lines.
    /// </summary>
    public class TeyaRetrieveStoreResponse : TeyaErrorResponse
    {
        [JsonProperty("stores")]
        public List<Store> Stores { get; set; }

        /// <summary>
        /// If the answer has a null pagination, it is skipped on read and left out on write, so
        /// callers must expect Pagination to be null.
        /// </summary>
        [JsonProperty("pagination", NullValueHandling = NullValueHandling.Ignore)]
        public TeyaPagination Pagination { get; set; }

        public class Store
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// A store without an address keeps Address null, so each reader of the address lines
            /// has to check it first.
            /// </summary>
            [JsonProperty("address", NullValueHandling = NullValueHandling.Ignore)]
            public StoreAddress Address { get; set; }
        }

        public class StoreAddress
        {
            [JsonProperty("street_address_line1")]
            public string StreetAddressLine1 { get; set; }

            [JsonProperty("street_address_line2")]
            public string StreetAddressLine2 { get; set; }

            [JsonProperty("city")]
            public string City { get; set; }

            [JsonProperty("zipcode")]
            public string Zipcode { get; set; }
        }
    }

    /// <summary>
    /// The terminals of one store.
    /// </summary>
    public class TeyaRetrieveTerminalResponse : TeyaErrorResponse
    {
        [JsonProperty("terminals")]
        public List<Terminal> Terminals { get; set; }

        public class Terminal
        {
            /// <summary>
            /// Terminals use the keys terminal_id and terminal_name, not the id and name that Store
            /// uses.
            /// </summary>
            [JsonProperty("terminal_id")]
            public string TerminalId { get; set; }

            [JsonProperty("terminal_name")]
            public string TerminalName { get; set; }
        }
    }
}
