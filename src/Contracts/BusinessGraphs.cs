/*
 * Data contracts exchanged with the services and stored by the add-in: subscriptions mapped from
 * JSON, and query definitions whose parameters and columns XmlSerializer writes to and reads from
 * XML strings under the namespace in Constants. ColumnInstance raises PropertyChanged from its
 * setters and keeps its sort direction and sort position consistent with each other.
 * QueryInstance.Clone, Parameters.Clone and ParameterInstance.Clone give a copy its own parameter
 * and column objects and its own lists.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace GarroLix.Contracts
{
    public class Subscription
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("sharedkey")]
        public string SharedKey { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("organizationKey")]
        public string OrganizationKey { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("workspaceKey")]
        public string WorkspaceKey { get; set; }

        [JsonIgnore]
        public string SubscriptionKey { get { return WorkspaceKey.Trim() + "/" + OrganizationKey.Trim() + "-" + Key.Trim(); } }

        public override string ToString()
        {
            // For example, Description "Sales" and Key "7" display as "Sales (7)".
            return Description + " (" + Key + ")";
        }

        [JsonIgnore]
        internal string Product { get; set; }

        /// <summary>
        /// Without a JsonProperty attribute, this is written as a JSON member named Version.
        /// </summary>
        public ProductVersion Version { get; set; }
    }

    public class SubscriptionSorter : System.Collections.Generic.IComparer<Subscription>
    {
        public int Compare(Subscription x, Subscription y)
        {
            // Orders by Description using the current culture's string comparison. x and
            // x.Description must be non-null, while a null y.Description sorts before any non-null
            // x.Description.
            return x.Description.CompareTo(y.Description);
        }
    }

    /// <summary>
    /// XmlSerializer writes the list as a Parameters element in the add-in namespace, with one
    /// child element per ParameterInstance.
    /// </summary>
    [XmlRoot("Parameters", Namespace = GarroLix.Utilities.Constants.XmlNameSpace)]
    public class Parameters : List<ParameterInstance>
    {
        public Parameters()
        {
        }

        public Parameters(IEnumerable<ParameterInstance> parameters)
        {
            AddRange(parameters);
        }

        public ParameterInstance GetCompanyParameter()
        {
            // Returns null when no parameter is a CompanyFilter, and throws
            // InvalidOperationException when more than one is.
            return this.SingleOrDefault(p => p.Type == ParameterType.CompanyFilter);
        }

        public Parameters Clone()
        {
            // Each element is copied through ParameterInstance.Clone, so the new list holds new
            // parameter objects.
            return new Parameters(this.Select(p => p.Clone()));
        }
    }


    /// <summary>
    /// Name, DataType, IsVisible, Caption, IsCustom and Formula raise PropertyChanged on every set,
    /// even when the value is unchanged; SortByIndex and SortBy raise it only on a real change.
    /// </summary>
    public class ColumnInstance : INotifyPropertyChanged
    {
        private string caption;
        private string name;
        private bool isVisible;
        private string formula;
        private bool isCustom;
        private AttributeDataType dataType;
        private SortDirection sortBy;
        private int sortByIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public AttributeDataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                dataType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataType"));
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisible"));
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Caption"));
                // For a custom column the name follows the caption, which raises a second event
                // for Name. IsCustom must already be true when Caption is set for this to happen.
                if (IsCustom)
                {
                    Name = value;
                }
            }
        }

        public int SortByIndex
        {
            get
            {
                return sortByIndex;
            }
            set
            {
                // Negative values and repeats of the current value are ignored, with no event.
                if (value >= 0
                    && sortByIndex != value)
                {
                    sortByIndex = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SortByIndex"));

                    // Keeps index 0 paired with SortDirection.None. For example, from None/0,
                    // setting 2 stores 2 and then sets SortBy to Asc, whose setter sees index 2
                    // and stops.
                    if (value == 0)
                    {
                        SortBy = SortDirection.None;
                    }
                    else if (SortBy == SortDirection.None)
                    {
                        SortBy = SortDirection.Asc;
                    }
                }
            }
        }

        public SortDirection SortBy
        {
            get
            {
                return sortBy;
            }
            set
            {
                // The change check ends the mutual calls with SortByIndex. For example, setting
                // None on an Asc column at index 2 sets the index to 0; that setter then sets None
                // again, which is already stored and does nothing.
                if (sortBy != value)
                {
                    sortBy = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SortBy"));
                    if (value == SortDirection.None)
                    {
                        SortByIndex = 0;
                    }
                    else if (SortByIndex == 0)
                    {
                        // A direction chosen for an unsorted column places it at position 1.
                        SortByIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// JsonIgnore keeps IsCustom and Formula out of JSON only; XmlSerializer does not read that
        /// attribute and still writes both.
        /// </summary>
        [JsonIgnore]
        public bool IsCustom
        {
            get
            {
                return isCustom;
            }
            set
            {
                isCustom = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCustom"));
            }
        }

        [JsonIgnore]
        public string Formula
        {
            get
            {
                return formula;
            }
            set
            {
                formula = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Formula"));
            }
        }

        internal ColumnInstance Clone()
        {
            // Shallow copy of all fields, including the PropertyChanged delegate, so handlers
            // attached to the original are also raised by the copy.
            return (ColumnInstance)this.MemberwiseClone();
        }
    }

    public class ParameterInstance
    {
        public string Name { get; set; }

        public ParameterType Type { get; set; }

        public AttributeDataType? DataType { get; set; }

        public string Caption { get; set; }

        public bool Required { get; set; }

        public bool IsVisible { get; set; }

        public object IgnoreValue { get; set; }

        public List<ValueListItem> ListItems { get; set; }

        public ParamValueType ValueType { get; set; }

        public string Formula { get; set; }

        public object Value { get; set; }

        public ParameterInstance Clone()
        {
            // Value and IgnoreValue are copied by reference. Only ListItems gets a new list, and
            // its ValueListItem entries are the same objects as the source's.
            var clone = this.MemberwiseClone() as ParameterInstance;
            if (ListItems != null)
            {
                clone.ListItems = new List<ValueListItem>(ListItems);
            }
            return clone;
        }
    }

    /// <summary>
    /// Serialized with root element Node in the add-in namespace, and FromXmlString expects the
    /// same root.
    /// </summary>
    [XmlRoot("Node", Namespace = GarroLix.Utilities.Constants.XmlNameSpace)]
    public class QueryInstance
    {
        public Guid Id { get; set; }

        public Guid QueryId { get; set; }

        public string ModuleName { get; set; }

        public string ServiceName { get; set; }

        public string QueryName { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Columns Columns { get; set; }

        public Parameters Parameters { get; set; }

        public bool IsCustomSource { get; set; }

        public String Product { get; set; }

        public String ApiVersion { get; set; }

        /// <summary>
        /// Starts as an empty instance rather than null.
        /// </summary>
        public CustomProperties CustomProperties { get; set; } = new CustomProperties();

        public override string ToString()
        {
            // Falls back to Name when Description is null, but not when it is empty.
            return Description ?? Name;
        }

        /// <summary>
        /// Serializes the query instance
        /// </summary>
        /// <returns>the serialized query instance</returns>
        public string ToXml()
        {
            var serializer = new XmlSerializer(typeof(QueryInstance));

            using (var sww = new System.IO.StringWriter())
            {
                // Omitting the XML declaration makes the result start directly with the Node
                // element.
                var settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true };
                using (var writer = System.Xml.XmlWriter.Create(sww, settings))
                {
                    serializer.Serialize(writer, this);
                    return sww.ToString(); // Your XML
                }
            }
        }

        public string ParametersToXml()
        {
            var serializer = new XmlSerializer(typeof(Parameters));

            using (var sww = new System.IO.StringWriter())
            {
                var settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true };
                using (var writer = System.Xml.XmlWriter.Create(sww, settings))
                {
                    // Writes only the Parameters list, rooted at its own Parameters element,
                    // without the surrounding Node.
                    serializer.Serialize(writer, this.Parameters);
                    return sww.ToString();
                }
            }
        }

        public string ColumnsToXml()
        {
            var serializer = new XmlSerializer(typeof(Columns));

            using (var sww = new System.IO.StringWriter())
            {
                var settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true };
                using (var writer = System.Xml.XmlWriter.Create(sww, settings))
                {
                    serializer.Serialize(writer, this.Columns);
                    return sww.ToString();
                }
            }
        }

        public string CustomPropertiesToXml()
        {
            var serializer = new XmlSerializer(typeof(CustomProperties));

            using (var sww = new System.IO.StringWriter())
            {
                var settings = new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true };
                using (var writer = System.Xml.XmlWriter.Create(sww, settings))
                {
                    serializer.Serialize(writer, this.CustomProperties);
                    return sww.ToString();
                }
            }
        }

        /// <summary>
        /// deserializes a query instance from an XML string
        /// </summary>
        /// <param name="xml"> the serialized xml</param>
        /// <returns>the query instance</returns>
        public static QueryInstance FromXmlString(string xml)
        {
            var serializer = new XmlSerializer(typeof(QueryInstance));
            // Throws InvalidOperationException when the text is not valid XML or its root is not
            // Node in the add-in namespace.
            return (QueryInstance)serializer.Deserialize(new System.IO.StringReader(xml));
        }

        /// <summary>
        /// Creates a clone of the instance.
        /// </summary>
        /// <returns>The clone.</returns>
        internal QueryInstance Clone()
        {
            // MemberwiseClone shares every reference, so Parameters and Columns are replaced with
            // new lists of cloned items, while CustomProperties and the strings stay shared with
            // the source. Both lists must be non-null, because Select throws ArgumentNullException
            // on null.
            var i = this.MemberwiseClone() as QueryInstance;
            i.Parameters = new Parameters(this.Parameters.Select(p => p.Clone()));
            i.Columns = new Columns(this.Columns.Select(c => c.Clone()));

            return i;
        }
    }

    public class ValueListItem
    {
        public int Value { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            // For example, Value 3 and Description "Monthly" display as "3 - Monthly".
            return Value.ToString() + " - " + Description;
        }
    }


    /// <summary>
    /// Values are set explicitly and 16 is not assigned; an integer 16 still casts to this type but
    /// matches no named member.
    /// </summary>
    public enum AttributeDataType
    {
        AutoNumber = 0,
        Boolean = 1,
        DateTime = 2,
        Decimal = 3,
        Money = 4,
        LongText = 5,
        Memo = 6,
        Number = 7,
        ShortText = 8,
        Text = 9,
        Percentage = 10,
        Date = 11,
        Time = 12,
        UniqueIdentifier = 13,
        String = 14,
        Integer = 15,
        Currency = 17,
        Password = 18,
        ValueList = 19,
        LocalizableAttribute = 20,
        LineNumber = 21,
        Binary = 22,
        Image = 23,
        DateRange = 24,
        Phone = 25,
        Email = 26,
        Url = 27,
        ValueListItem = 28,
        View = 29
    }

    public enum ParameterType
    {
        RegularFilter = 0,
        ColumnFilter = 1,
        CompanyFilter = 2       
    }

    public enum ParamValueType
    {
        None = 0,
        /// <summary>
        /// ContextParameter is another name for 0, so it equals None and the two cannot be told
        /// apart once stored; Enum.ToString on 0 may return either name.
        /// </summary>
        ContextParameter = None,
        Value = 1,
        Formula = 2,
        Null = 3
    }

    [Serializable]
    public enum SortDirection
    {
        /// <summary>
        /// The Display descriptions name resource keys that are looked up on the Resources class.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Description = "RES_SortByNone", ResourceType = typeof(GarroLix.Properties.Resources))]
        None = 0,
        [System.ComponentModel.DataAnnotations.Display(Description = "RES_SortByAsc", ResourceType = typeof(GarroLix.Properties.Resources))]
        Asc = 1,
        [System.ComponentModel.DataAnnotations.Display(Description = "RES_SortByDesc", ResourceType = typeof(GarroLix.Properties.Resources))]
        Desc = 2
    }
}
