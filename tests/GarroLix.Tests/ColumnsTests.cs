/*
 * Unit tests for the Columns list and for how JsonDataSource binds rows to it. They check moving
 * columns and the ItemMoved events raised, the name and flags a new column gets, and which visible
 * columns rows expose as typed properties. Named builds a list from plain names, each visible with
 * its caption equal to its name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarroLix.Contracts;
using GarroLix.Databinding;
using Xunit;

namespace GarroLix.Tests
{
    public class ColumnsTests
    {
        /// <summary>
        /// Caption is set to the name so that a check on captions sees the same order as a check on
        /// names.
        /// </summary>
        private static Columns Named(params string[] names) => new Columns(names.Select(n => new ColumnInstance { Name = n, Caption = n, IsVisible = true }));

        [Fact]
        public void Moves_raise_one_event_and_stop_at_the_ends()
        {
            var columns = Named("A", "B", "C");
            var events = new List<ListChangedEventArgs>();
            columns.ListChanged += (s, e) => events.Add(e);

            // MoveUp(2) takes C from index 2 to 1, giving A, C, B. MoveDown(0) then takes A from 0
            // to 1, giving C, A, B. The first event reports NewIndex 1 and OldIndex 2.
            columns.MoveUp(2);
            columns.MoveDown(0);
            Assert.Equal(new[] { "C", "A", "B" }, columns.Select(c => c.Name));
            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal(ListChangedType.ItemMoved, e.ListChangedType));
            Assert.Equal((1, 2), (events[0].NewIndex, events[0].OldIndex));

            // Moving the first item up or the last item down changes nothing and raises no event,
            // so the count stays at two.
            columns.MoveUp(0);
            columns.MoveDown(2);
            Assert.Equal(new[] { "C", "A", "B" }, columns.Select(c => c.Name));
            Assert.Equal(2, events.Count);

            // Clone must copy deeply: reordering the copy and editing a copied column's caption
            // leave the original's order and captions unchanged.
            var copy = columns.Clone();
            copy.MoveUp(1);
            copy[0].Caption = "x";
            Assert.Equal(new[] { "C", "A", "B" }, columns.Select(c => c.Caption));
        }

        [Fact]
        public void A_new_column_is_custom_visible_and_takes_the_first_free_name()
        {
            // With Column1 and Column3 taken, the lowest free ColumnN number is 2.
            var columns = Named("Column1", "Column3");
            var added = columns.AddNew();
            Assert.Equal("Column2", added.Name);
            Assert.True(added.IsCustom && added.IsVisible);
            // Setting the caption of a custom column is expected to rename it as well.
            added.Caption = "Bonus";
            Assert.Equal("Bonus", added.Name);
        }

        [Fact]
        public void Rows_bind_as_the_visible_columns_typed_by_data_type()
        {
            var columns = new Columns(new[]
            {
                new ColumnInstance { Name = "Key", Caption = "Key", DataType = AttributeDataType.Integer, IsVisible = true },
                new ColumnInstance { Name = "Pay", Caption = "Pay", DataType = AttributeDataType.Money, IsVisible = true },
                new ColumnInstance { Name = "Born", Caption = "Born", DataType = AttributeDataType.Date, IsVisible = true },
                new ColumnInstance { Name = "Hidden", Caption = "Hidden", DataType = AttributeDataType.Text, IsVisible = false },
                new ColumnInstance { Name = "Photo", Caption = "Photo", DataType = AttributeDataType.Image, IsVisible = true },
                new ColumnInstance { Name = "Calc", Caption = "Calc", IsCustom = true, IsVisible = true },
            });
            var source = new JsonDataSource(columns);
            // The first row stores "key" in lower case while the column is named "Key", yet 5 is
            // expected for Key, so the lookup does not depend on case. The second row is empty.
            source.AppendData(new List<RowRecord> { new RowRecord { ["key"] = 5, ["Calc"] = "stored" }, new RowRecord() });

            // Hidden is not visible, so it gets no property. The typed columns map Integer to int,
            // Money to decimal, Date to DateTime and Image to object.
            var properties = source.GetItemProperties(null).Cast<PropertyDescriptor>().ToList();
            Assert.Equal(new[] { "Key", "Pay", "Born", "Photo", "Calc" }, properties.Select(p => p.DisplayName));
            Assert.Equal(new[] { typeof(int), typeof(decimal), typeof(DateTime), typeof(object) }, properties.Take(4).Select(p => p.PropertyType));
            Assert.Equal(5, properties[0].GetValue(source[0]));
            // A missing integer reads as 0, the default of int, not as null.
            Assert.Equal(0, properties[0].GetValue(source[1]));
            // The custom column Calc reads null even though the row stores a Calc value.
            Assert.Null(properties[4].GetValue(source[0]));
        }
    }
}
