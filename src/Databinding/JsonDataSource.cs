/*
 * Presents a list of row dictionaries to Windows Forms data binding, with one bindable property
 * per visible column. The constructor fixes the property set from the column definitions, and
 * AppendData and AddEmptyRow fill the row list. Binding reads rows through the indexer and reads
 * values through each ColumnPropertyDescriptor. Row changes are announced only as whole-list Reset
 * events, either from AppendData or from an explicit Reset call.
 */
using GarroLix.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GarroLix.Databinding
{
    [Serializable]
    public class JsonDataSource : IBindingListView, IList, ITypedList
    {
        [NonSerialized]
        private readonly PropertyDescriptorCollection properties;
        public List<RowRecord> Data { get; private set; }

        public event ListChangedEventHandler ListChanged;

        public void AppendData(List<RowRecord> dataToAdd)
        {
            // The first batch is taken by reference rather than copied, so later batches are
            // appended to that same list object.
            if (this.Data == null)
            {
                this.Data = dataToAdd;
            }
            else
            {
                this.Data.AddRange(dataToAdd);
            }

            // A single Reset tells bound controls to re-read every row, since appended rows raise
            // no individual ItemAdded events.
            this.ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));

        }

        /// <summary>
        /// Guarantees at least one row, adding a blank one only when the list is empty or missing;
        /// it raises no ListChanged event, so a bound control sees the row only after Reset or a
        /// later AppendData.
        /// </summary>
        public void AddEmptyRow()
        {

            if (this.Data == null)
            {
                this.Data = new List<RowRecord>();
            }

            if (this.Data.Count == 0)
            {
                this.Data.Add(new RowRecord());
            }


        }

        public JsonDataSource(IEnumerable<ColumnInstance> columns)
        {
            // Hidden columns get no descriptor at all, so they are absent from the bound property
            // set, and the remaining order follows the input sequence.
            var columnProperties = columns
                .Where(c => c.IsVisible)
                .Select(c => new ColumnPropertyDescriptor(c));
            this.properties = new PropertyDescriptorCollection(columnProperties.ToArray());
        }

        #region IList interface

        public object this[int index]
        {
            get => this.Data[index];
            // Setting a row requires a RowRecord; any other object makes the cast throw.
            set => this.Data[index] = (RowRecord)value;
        }

        #endregion IList interface

        #region IBindingListView interface

        public string Filter
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public ListSortDescriptionCollection SortDescriptions => throw new NotImplementedException();
        public bool SupportsAdvancedSorting => false;
        public bool SupportsFiltering => false;

        #endregion IBindingListView interface

        #region IBindingList interface

        public bool AllowNew => false;
        public bool AllowEdit => true;
        public bool AllowRemove => false;
        public bool SupportsChangeNotification => true;
        public bool SupportsSearching => false;
        public bool SupportsSorting => false;
        public bool IsSorted => throw new NotImplementedException();
        public PropertyDescriptor SortProperty => throw new NotImplementedException();
        public ListSortDirection SortDirection => throw new NotImplementedException();

        #endregion IBindingList interface

        #region ICollection interface

        /// <summary>
        /// The row set is fixed in size and read-only as a list, while AllowEdit lets individual
        /// cell values change through the column descriptors.
        /// </summary>
        public bool IsReadOnly => true;
        public bool IsFixedSize => true;
        /// <summary>
        /// Reports zero rows before any data has been appended, while Data is still null.
        /// </summary>
        public int Count => this.Data == null ? 0 : this.Data.Count;
        public object SyncRoot => throw new NotImplementedException();
        public bool IsSynchronized => throw new NotImplementedException();

        #endregion ICollection interface

        #region IList methods

        public int Add(object value) => throw new NotImplementedException();
        public void AddIndex(PropertyDescriptor property) => throw new NotImplementedException();
        public object AddNew() => throw new NotImplementedException();
        public void ApplySort(ListSortDescriptionCollection sorts) => throw new NotImplementedException();
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotImplementedException();
        public void Clear() => throw new NotImplementedException();
        public bool Contains(object value) => throw new NotImplementedException();
        public void CopyTo(Array array, int index) => throw new NotImplementedException();
        public int Find(PropertyDescriptor property, object key) => throw new NotImplementedException();
        public IEnumerator GetEnumerator() => throw new NotImplementedException();
        /// <summary>
        /// With no accessors, binding gets the column descriptors built in the constructor; with
        /// accessors, it gets the properties of the first accessor's type.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) => listAccessors == null || listAccessors.Length == 0
                ? this.properties
                : ListBindingHelper.GetListItemProperties(listAccessors[0].PropertyType);

        public string GetListName(PropertyDescriptor[] listAccessors) => this.GetType().Name;
        public int IndexOf(object value) => throw new NotImplementedException();
        public void Insert(int index, object value) => throw new NotImplementedException();
        public void Remove(object value) => throw new NotImplementedException();
        public void RemoveAt(int index) => throw new NotImplementedException();
        public void RemoveFilter() => throw new NotImplementedException();
        public void RemoveIndex(PropertyDescriptor property) => throw new NotImplementedException();
        public void RemoveSort() => throw new NotImplementedException();

        #endregion IList methods

        internal void Reset()
        {
            // Lets callers announce in-place changes, such as a row added by AddEmptyRow, with the
            // same whole-list Reset that AppendData raises.
            this.ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        public bool Limited { get; set; }
    }
}
