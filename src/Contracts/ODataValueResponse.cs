/*
 * Maps value and @odata.count; SourceCount is a plain int, so a response without a count leaves it
 * at zero.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace GarroLix.Contracts
{
    public class ODataValueResponse<T>
    {
        [JsonProperty("@odata.count")]
        public int SourceCount { get; set; }

        [JsonProperty("value")]
        public ICollection<T> Items { get; set; }
    }
}
