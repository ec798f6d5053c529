/*
 * Exposes one column definition as a bindable property of a row dictionary, so Windows Forms
 * binding can read and write the value stored under the column's Name. The property's display name
 * is the column Caption. Its type comes from mapping the column's AttributeDataType to a CLR type,
 * and it is browsable only when the column is visible. Columns marked custom never read stored row
 * data.
 */
using GarroLix.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace GarroLix.Databinding
{
    internal sealed class ColumnPropertyDescriptor : PropertyDescriptor
    {
        private readonly ColumnInstance columnInstance;
        private readonly Type type;

        /// <summary>
        /// The base name is the Caption, while Equals and value lookups use Name, so changing a
        /// caption changes the displayed header but not which dictionary key is read.
        /// </summary>
        internal ColumnPropertyDescriptor(ColumnInstance columnInstance) : base(columnInstance.Caption, null)
        {
            this.columnInstance = columnInstance;
            this.type = GetTypeFromAttributeType(columnInstance.DataType);
        }

        /// <summary>
        /// Collapses the service's attribute kinds into five CLR types; for example Currency and
        /// Percentage both bind as decimal, and Binary, Image or any unlisted kind fall through to
        /// object.
        /// </summary>
        private static Type GetTypeFromAttributeType(AttributeDataType dataType)
        {
            switch (dataType)
            {
                case AttributeDataType.AutoNumber:
                case AttributeDataType.Number:
                case AttributeDataType.Integer:
                case AttributeDataType.LineNumber:
                    return typeof(int);

                case AttributeDataType.ValueList:
                case AttributeDataType.ValueListItem:
                    return typeof(string);

                case AttributeDataType.Boolean:
                    return typeof(bool);

                case AttributeDataType.DateTime:
                case AttributeDataType.Date:
                case AttributeDataType.Time:
                case AttributeDataType.DateRange:
                    return typeof(DateTime);

                case AttributeDataType.Decimal:
                case AttributeDataType.Currency:
                    return typeof(decimal);

                case AttributeDataType.Money:
                case AttributeDataType.Percentage:
                    return typeof(decimal);

                case AttributeDataType.LongText:
                case AttributeDataType.ShortText:
                case AttributeDataType.Text:
                case AttributeDataType.UniqueIdentifier:
                case AttributeDataType.String:
                case AttributeDataType.Email:
                    return typeof(string);

                case AttributeDataType.Binary:
                case AttributeDataType.Image:
                    return typeof(object);

                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// Adds ListBindableAttribute(false) only when the property type implements IList, so
        /// binding does not treat such a column as a child list.
        /// </summary>
        public override AttributeCollection Attributes => typeof(IList).IsAssignableFrom(this.PropertyType)
            ? new AttributeCollection(this.GetAllAttributes())
            : base.Attributes;

        public override Type ComponentType => typeof(Dictionary<string, object>);
        public override bool IsReadOnly => false;
        public override Type PropertyType => this.type;
        public override bool IsBrowsable => this.columnInstance.IsVisible;

        public override bool Equals(object other)
        {
            // Two descriptors are equal when their columns share the same Name, whatever their
            // caption or type.
            return other is ColumnPropertyDescriptor propertyDescriptor
                && propertyDescriptor.columnInstance.Name == this.columnInstance.Name;
        }

        public override int GetHashCode() => this.columnInstance.Name.GetHashCode();

        public override bool CanResetValue(object component) => false;

        public override object GetValue(object component)
        {
            // User-added custom columns have no backing data and always read as null.
            if (this.columnInstance.IsCustom)
            {
                return null;
            }

            var dictionary = (Dictionary<string, object>)component;
            // RowRecord keys match without regard to case, so a column Name of FirstName finds a
            // row key firstname.
            if (dictionary != null && dictionary.TryGetValue(this.columnInstance.Name, out object value))
            {
                return value;
            }

            // A missing key yields the type's default, for example 0 for an int column or false
            // for a bool column, and null for string or object columns.
            return this.type.IsValueType ? Activator.CreateInstance(this.type) : null;
        }

        public override void ResetValue(object component)
            => throw new NotSupportedException();

        public override void SetValue(object component, object value)
        {
            ((Dictionary<string, object>)component)[this.columnInstance.Name] = value;
            // Raises ValueChanged so listeners tied to this descriptor see the edit.
            this.OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component) => false;

        public override string ToString() => $"name = {this.columnInstance.Caption}, type = {this.columnInstance.DataType}";

        private Attribute[] GetAllAttributes()
        {
            var attributes = new Attribute[base.Attributes.Count + 1];
            base.Attributes.CopyTo(attributes, 0);
            attributes[attributes.Length - 1] = new ListBindableAttribute(false);

            return attributes;
        }
    }
}
