/*
 * Describes a named query with its module, service and product, and supplies its display text.
 */
using System;

namespace GarroLix.Entities
{
    public class QueryItem
    {
        public Guid Id { get; set; }
        public String Module { get; set; }
        public String Service { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public String Product { get; set; }

        /// <summary>
        /// Shows Description when it has visible text, otherwise Name, which may itself be null.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(this.Description))
            {
                return this.Description;
            }

            return this.Name;
        }

    }
}
