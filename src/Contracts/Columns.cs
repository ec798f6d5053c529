/*
 * Keeps the ordered, editable list of column definitions that the data source turns into bound
 * properties, and serializes to XML under the Columns root. New rows added through binding become
 * uniquely named custom columns. Reordering raises one ItemMoved notification instead of separate
 * remove and insert events. Clone gives an independent list for editing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace GarroLix.Contracts
{
    [XmlRoot(Namespace = GarroLix.Utilities.Constants.XmlNameSpace, ElementName = "Columns")]
    public class Columns : BindingList<ColumnInstance>
    {
        public Columns() { }

        public Columns(IEnumerable<ColumnInstance> columns)
        {
            columns.ToList().ForEach(c => this.Add(c));
        }

        public bool SupportsChangeNotification => true;
        public bool SupportsSearching => false;
        public bool SupportsSorting => false;
        public bool IsSorted => false;
        public PropertyDescriptor SortProperty => throw new NotImplementedException();
        public ListSortDirection SortDirection => ListSortDirection.Ascending;
        public void AddIndex(PropertyDescriptor property) => throw new NotImplementedException();

        #region Methods

        protected override object AddNewCore()
        {
            var column = base.AddNewCore() as ColumnInstance;
            // Picks the first free ColumnN name; with Column1 and Column2 present, the new column
            // becomes Column3.
            var i = 1;
            var name = $"Column{i}";
            while (this.Any(c => c.Name == name))
            {
                i++;
                name = $"Column{i}";
            }
            // New columns are custom and visible, so they appear in the sheet but never read row
            // data.
            column.IsCustom = true;
            column.Name = name;
            column.Caption = name;
            column.IsVisible = true;

            return column;
        }

        public void MoveUp(int idx)
        {
            if (idx > 0)
            {
                var column = this[idx];
                try
                {
                    // Suppressing events hides the intermediate remove and insert; the finally
                    // block re-enables them and raises one ItemMoved even if the move throws.
                    this.RaiseListChangedEvents = false;
                    this.RemoveAt(idx);

                    this.Insert(idx - 1, column);
                }
                finally
                {
                    this.RaiseListChangedEvents = true;
                    this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, idx - 1, idx));
                }
            }
        }

        public void MoveDown(int idx)
        {
            // Nothing moves for the last index, just as MoveUp moves nothing for index 0.
            if (this.Count > idx + 1)
            {
                try
                {
                    this.RaiseListChangedEvents = false;

                    var column = this[idx];
                    this.RemoveAt(idx);
                    this.Insert(idx + 1, column);
                }
                finally
                {
                    this.RaiseListChangedEvents = true;
                    this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, idx, idx + 1));
                }
            }
        }

        public Columns Clone()
        {
            // Builds a new list from each column's Clone, so reordering the copy leaves this list
            // unchanged.
            return new Columns(this.Select(c => c.Clone()));
        }

        #endregion Methods
    }
}
