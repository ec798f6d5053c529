/*
 * Holds one flag, FillOneRowWhenEmpty, and serializes to XML under a CustomProperties root.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GarroLix.Contracts
{
    [XmlRoot(Namespace = GarroLix.Utilities.Constants.XmlNameSpace, ElementName = "CustomProperties")]
    public class CustomProperties
    {
        public bool FillOneRowWhenEmpty { get; set; }
    }
}
