/*
 * Holds parameter values by name, starting as an empty dictionary.
 */
using System.Collections.Generic;

namespace GarroLix.Entities
{
    public class ParametersContent
    {
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();
    }
}
