/*
 * A query item list that also holds an API version string; the constructor copies the given items
 * in.
 */
namespace GarroLix.Entities
{
    using System;
    using System.Collections.Generic;

    public class QueryItemCollection : List<QueryItem>
    {
        public QueryItemCollection(IEnumerable<QueryItem> items) : base(items)
        {

        }
        public String ApiVersion { get; set; }

    }
}
