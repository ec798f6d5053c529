/*
 * Carries a page of items with a total count, and builds OData query addresses for the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace GarroLix.Contracts
{
    public class ODataResponse<T>
    {
        private int? _count;


        /// <summary>
        /// A null count from JSON falls back to the number of items already in Items, if any.
        /// </summary>
        [JsonProperty("count")]
        public int? Count { get => this._count; set => this._count = value ?? this.Items?.Count; }

        [JsonProperty("items")]
        public ICollection<T> Items { get; set; }


        /// <summary>
        /// Trims slashes from service and inserts the other parts verbatim, so selectFields must
        /// carry its own $select=. For example, people/, $select=name, active eq true and $top=10
        /// give people/odata?$select=name&amp;$filter=active eq
        /// true&amp;$top=10&amp;$inlinecount=allpages.
        /// </summary>
        public static string OdataUrl(string service, string selectFields, string filterFields, params string[] otherFields)
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                throw new ArgumentNullException(nameof(service));
            }

            if (string.IsNullOrWhiteSpace(selectFields))
            {
                throw new ArgumentNullException(nameof(selectFields));
            }

            var others = string.Empty;

            if (!string.IsNullOrWhiteSpace(filterFields))
            {
                filterFields = "&$filter=" + filterFields;
            }

            if (otherFields.Length > 0)
            {
                others = "&" + string.Join("&", otherFields);
            }

            return $"{service.Trim('/')}/odata?{selectFields}{filterFields}{others}&$inlinecount=allpages";
        }
    }
}
