// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), part 2: worksheets of cells kept
// in a dictionary, ranges over a rectangle, tables (list objects with columns and rows) and pivot
// tables that read their source table again when refreshed. Formulas are stored, not calculated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Worksheet
    {
        string Name { get; }

        object Parent { get; }

        void Activate();
    }

    public class Worksheet : _Worksheet
    {
        public const int MaxRows = 1048576, MaxColumns = 16384;

        private readonly Workbook workbook;
        private readonly Dictionary<(int, int), Cell> cells = new Dictionary<(int, int), Cell>();
        private readonly PivotTables pivotTables;
        internal readonly List<ListObject> Tables = new List<ListObject>();
        internal int SelectedRow = 1, SelectedColumn = 1, UsedRows, UsedColumns;
        internal object Vsto;

        internal Worksheet(Workbook workbook, string name)
        {
            this.workbook = workbook;
            Name = name;
            ListObjects = new ListObjects(Tables);
            pivotTables = new PivotTables(this);
        }

        public string Name { get; set; }

        public object Parent => workbook;

        public Application Application => workbook.Application;

        public ListObjects ListObjects { get; }

        /// <summary>All cells of the sheet: Cells[row, column] gives one.</summary>
        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);

        /// <summary>The range at an A1 address ("B2", "A1:C3"), or between two cells.</summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            var first = Cell1 as Range ?? ExcelAddress.Parse(Convert.ToString(Cell1))?.ToRange(this)
                ?? throw new COMException("Invalid reference.", ExcelError.Hresult);
            if (Cell2 == null)
                return first;
            var second = Cell2 as Range ?? get_Range(Cell2);
            int top = Math.Min(first.Row, second.Row), left = Math.Min(first.Column, second.Column);
            return new Range(this, top, left, Math.Max(first.Row + first.RowCount, second.Row + second.RowCount) - top,
                Math.Max(first.Column + first.ColumnCount, second.Column + second.ColumnCount) - left);
        }

        public void Activate()
        {
            workbook.ActiveSheet = this;
            if (Application.Workbooks.IsOpen(workbook))
                Application.Workbooks.Activate(workbook);
            else
                Changed();
        }

        /// <summary>The sheet's pivot tables, or one of them by index or name.</summary>
        public object PivotTables(object Index = null) => Index == null ? pivotTables : (object)pivotTables.Item(Index);

        internal Range SelectedCell => new Range(this, SelectedRow, SelectedColumn, 1, 1);

        internal ListObject TableAt(int row, int column) => Tables.FirstOrDefault(t => t.Contains(row, column));

        internal Cell GetCell(int row, int column) => cells.TryGetValue((row, column), out Cell cell) ? cell : null;

        internal void SetCell(int row, int column, object value, string formula)
        {
            value = Cell.Normalize(value);
            if (value == null && formula == null)
            {
                cells.Remove((row, column));
                return;
            }
            cells[(row, column)] = new Cell { Value = value, Formula = formula };
            UsedRows = Math.Max(UsedRows, row);
            UsedColumns = Math.Max(UsedColumns, column);
        }

        internal void Clear(int row, int column, int rows, int columns)
        {
            for (int r = row; r < row + rows; r++)
                for (int c = column; c < column + columns; c++)
                    cells.Remove((r, c));
        }

        internal void Changed() => Application.OnChanged(workbook);
    }

    internal sealed class Cell
    {
        public object Value;
        public string Formula;

        /// <summary>What Excel shows in the cell (a formula shows as its text here).</summary>
        public string Text
        {
            get
            {
                if (Formula != null)
                    return Formula;
                switch (Value)
                {
                    case double d:
                        return d.ToString("G15", CultureInfo.CurrentCulture);
                    case bool b:
                        return b ? "TRUE" : "FALSE";
                    case DateTime t:
                        return t.TimeOfDay == TimeSpan.Zero ? t.ToShortDateString() : t.ToString(CultureInfo.CurrentCulture);
                    default:
                        return Convert.ToString(Value, CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>Values as Excel keeps them: numbers as double, dates, booleans and text.</summary>
        public static object Normalize(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s.Length == 0 ? null : s;
                case DateTimeOffset o:
                    return o.DateTime;
                case IConvertible c:
                    switch (c.GetTypeCode())
                    {
                        case TypeCode.Empty:
                        case TypeCode.DBNull:
                            return null;
                        case TypeCode.Boolean:
                            return c.ToBoolean(CultureInfo.InvariantCulture);
                        case TypeCode.DateTime:
                            return c.ToDateTime(CultureInfo.InvariantCulture);
                        case TypeCode.Char:
                        case TypeCode.String:
                            return Normalize(c.ToString(CultureInfo.InvariantCulture));
                        default:
                            return c.ToDouble(CultureInfo.InvariantCulture);
                    }
                default:
                    return Normalize(value.ToString());
            }
        }

        /// <summary>Text as a user types it: a number, TRUE/FALSE, a date, or text.</summary>
        public static object Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double d))
                return d;
            if (bool.TryParse(text, out bool b))
                return b;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime t))
                return t;
            return text;
        }
    }

    public class Range
    {
        internal readonly int RowCount, ColumnCount;

        internal Range(Worksheet worksheet, int row, int column, int rows, int columns)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
            RowCount = rows;
            ColumnCount = columns;
        }

        public Worksheet Worksheet { get; }

        public int Row { get; }

        public int Column { get; }

        public int Count => (int)Math.Min(int.MaxValue, (long)RowCount * ColumnCount);

        public Range Cells => this;

        public string Address => ExcelAddress.Name(Row, Column) + (Count > 1 ? ":" + ExcelAddress.Name(Row + RowCount - 1, Column + ColumnCount - 1) : "");

        /// <summary>The cell at [row, column], counted from this range's top-left cell (1-based).</summary>
        public object this[object RowIndex, object ColumnIndex] =>
            new Range(Worksheet, Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1, 1, 1);

        /// <summary>The table containing this range's top-left cell, or null.</summary>
        public ListObject ListObject => Worksheet.TableAt(Row, Column);

        /// <summary>One cell's value, or a 1-based [rows, columns] array for several.</summary>
        public object Value
        {
            get => Read(cell => cell?.Formula ?? cell?.Value);
            set => Write(value, v => Worksheet.SetCell(v.Item1, v.Item2, v.Item3, null));
        }

        public object Formula
        {
            get => Read(cell => cell?.Formula ?? (cell == null ? string.Empty : Convert.ToString(cell.Value, CultureInfo.InvariantCulture)));
            set => Write(value, v =>
            {
                if (v.Item3 is string text && text.StartsWith("="))
                    Worksheet.SetCell(v.Item1, v.Item2, null, CheckFormula(text));
                else
                    Worksheet.SetCell(v.Item1, v.Item2, v.Item3 is string s ? Cell.Parse(s) : v.Item3, null);
            });
        }

        public object FormulaLocal
        {
            get => Formula;
            set => Formula = value;
        }

        public string Text => Worksheet.GetCell(Row, Column)?.Text ?? string.Empty;

        /// <summary>Makes this range's top-left cell the active cell of its sheet, and the sheet active.</summary>
        public object Select()
        {
            Worksheet.SelectedRow = Row;
            Worksheet.SelectedColumn = Column;
            Worksheet.Activate();
            return true;
        }

        public object Activate() => Select();

        public object ClearContents()
        {
            Worksheet.Clear(Row, Column, RowCount, ColumnCount);
            Worksheet.Changed();
            return true;
        }

        private object Read(Func<Cell, object> read)
        {
            if (Count == 1)
                return read(Worksheet.GetCell(Row, Column));
            var values = Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (int r = 0; r < RowCount; r++)
                for (int c = 0; c < ColumnCount; c++)
                    values.SetValue(read(Worksheet.GetCell(Row + r, Column + c)), r + 1, c + 1);
            return values;
        }

        private void Write(object value, Action<(int, int, object)> write)
        {
            var array = value as object[,];
            for (int r = 0; r < RowCount; r++)
                for (int c = 0; c < ColumnCount; c++)
                    write((Row + r, Column + c, array == null ? value
                        : array.GetValue(array.GetLowerBound(0) + r % array.GetLength(0), array.GetLowerBound(1) + c % array.GetLength(1))));
            Worksheet.Changed();
        }

        /// <summary>Refuses a formula with unbalanced quotes or parentheses, as Excel does.</summary>
        private static string CheckFormula(string formula)
        {
            int depth = 0;
            bool quoted = false;
            foreach (char ch in formula)
            {
                if (ch == '"')
                    quoted = !quoted;
                else if (!quoted && (depth += ch == '(' ? 1 : ch == ')' ? -1 : 0) < 0)
                    break;
            }
            if (quoted || depth != 0 || formula.Trim().Length < 2)
                throw new COMException("There's a problem with this formula.", ExcelError.Hresult);
            return formula;
        }
    }

    public class ListObjects : IEnumerable
    {
        private readonly List<ListObject> tables;

        internal ListObjects(List<ListObject> tables) => this.tables = tables;

        public int Count => tables.Count;

        public ListObject this[object index] => index is string name
            ? tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
            : tables[Convert.ToInt32(index) - 1];

        public IEnumerator GetEnumerator() => tables.ToList().GetEnumerator();
    }

    /// <summary>A table: a header row at Top and BodyRows rows below it (at least one, maybe empty).</summary>
    public class ListObject
    {
        private static readonly Regex ValidName = new Regex(@"^[A-Za-z_\\][\w.]*$");
        private readonly Worksheet sheet;
        private string name;
        internal int Top, Left, ColumnCount, BodyRows;
        internal object Vsto;

        internal ListObject(Worksheet sheet, Range range, string name)
        {
            this.sheet = sheet;
            Name = name;
            if (Enumerable.Range(range.Row, range.RowCount + (range.RowCount == 1 ? 1 : 0))
                .Any(r => Enumerable.Range(range.Column, range.ColumnCount).Any(c => sheet.TableAt(r, c) != null)))
                throw new COMException("A table can't overlap another table.", ExcelError.Hresult);
            Top = range.Row;
            Left = range.Column;
            ColumnCount = range.ColumnCount;
            BodyRows = Math.Max(1, range.RowCount - 1);
            for (int c = 0; c < ColumnCount; c++)
                if (sheet.GetCell(Top, Left + c) == null)
                    sheet.SetCell(Top, Left + c, "Column" + (c + 1), null);
            sheet.Tables.Add(this);
            sheet.Changed();
        }

        /// <summary>The table's name: unique in the workbook; the user may change it.</summary>
        public string Name
        {
            get => name;
            set
            {
                if (value == null || !ValidName.IsMatch(value) || ExcelAddress.Parse(value) != null)
                    throw new COMException("The name that you entered is not valid.", ExcelError.Hresult);
                var workbook = (Workbook)sheet.Parent;
                if (workbook.Worksheets.Cast<Worksheet>().SelectMany(w => w.Tables)
                    .Any(t => t != this && string.Equals(t.Name, value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException("The name that you entered already exists.", ExcelError.Hresult);
                name = value;
                sheet.Changed();
            }
        }

        public object Parent => sheet;

        public Range Range => new Range(sheet, Top, Left, BodyRows + 1, ColumnCount);

        public Range HeaderRowRange => new Range(sheet, Top, Left, 1, ColumnCount);

        public Range DataBodyRange => new Range(sheet, Top + 1, Left, BodyRows, ColumnCount);

        public ListColumns ListColumns => new ListColumns(this);

        public ListRows ListRows => new ListRows(this);

        internal bool Deleted { get; private set; }

        /// <summary>Removes the table and its cells.</summary>
        public void Delete()
        {
            sheet.Clear(Top, Left, BodyRows + 1, ColumnCount);
            sheet.Tables.Remove(this);
            Deleted = true;
            sheet.Changed();
        }

        internal bool Contains(int row, int column) =>
            row >= Top && row <= Top + BodyRows && column >= Left && column < Left + ColumnCount;

        /// <summary>Replaces the table's cells by a header and rows, and resizes the table to them.</summary>
        internal void Fill(IList<string> headers, IList<object[]> rows)
        {
            sheet.Clear(Top, Left, BodyRows + 1, ColumnCount);
            ColumnCount = Math.Max(1, headers.Count);
            BodyRows = Math.Max(1, rows.Count);
            for (int c = 0; c < ColumnCount; c++)
                sheet.SetCell(Top, Left + c, c < headers.Count ? headers[c] : "Column" + (c + 1), null);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    sheet.SetCell(Top + 1 + r, Left + c, rows[r][c], null);
            sheet.Changed();
        }
    }

    public class ListColumns : IEnumerable
    {
        private readonly ListObject table;

        internal ListColumns(ListObject table) => this.table = table;

        public int Count => table.ColumnCount;

        /// <summary>A column by 1-based index or by header text.</summary>
        public ListColumn this[object Index]
        {
            get
            {
                int index = Index is string name
                    ? this.Cast<ListColumn>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))?.Index ?? 0
                    : Convert.ToInt32(Index);
                if (index < 1 || index > Count)
                    throw new COMException("The index is out of range.", ExcelError.Hresult);
                return new ListColumn(table, index);
            }
        }

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => new ListColumn(table, i)).GetEnumerator();
    }

    public class ListColumn
    {
        private readonly ListObject table;

        internal ListColumn(ListObject table, int index)
        {
            this.table = table;
            Index = index;
        }

        public int Index { get; }

        public string Name => table.HeaderRowRange.Cells[1, Index] is Range header ? header.Text : null;

        public Range Range => new Range((Worksheet)table.Parent, table.Top, table.Left + Index - 1, table.BodyRows + 1, 1);

        public Range DataBodyRange => new Range((Worksheet)table.Parent, table.Top + 1, table.Left + Index - 1, table.BodyRows, 1);
    }

    public class ListRows : IEnumerable
    {
        private readonly ListObject table;

        internal ListRows(ListObject table) => this.table = table;

        public int Count => table.BodyRows;

        public ListRow this[object Index] => new ListRow(table, Convert.ToInt32(Index));

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => new ListRow(table, i)).GetEnumerator();
    }

    public class ListRow
    {
        private readonly ListObject table;

        internal ListRow(ListObject table, int index)
        {
            this.table = table;
            Index = index;
        }

        public int Index { get; }

        public Range Range => new Range((Worksheet)table.Parent, table.Top + Index, table.Left, 1, table.ColumnCount);
    }

    public class PivotTables : IEnumerable
    {
        private readonly Worksheet sheet;
        private readonly List<PivotTable> pivots = new List<PivotTable>();

        internal PivotTables(Worksheet sheet) => this.sheet = sheet;

        public int Count => pivots.Count;

        public PivotTable Item(object Index) => Index is string name
            ? pivots.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
            : pivots[Convert.ToInt32(Index) - 1];

        /// <summary>Stand-in only: a pivot table on this sheet built on the named table of the workbook;
        /// when a destination cell is given, it shows the source's name and row count there.</summary>
        public PivotTable Add(string sourceTableName, Range destination = null)
        {
            var source = ((Workbook)sheet.Parent).Worksheets.Cast<Worksheet>().SelectMany(w => w.Tables)
                .FirstOrDefault(t => string.Equals(t.Name, sourceTableName, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"No table named '{sourceTableName}'.", nameof(sourceTableName));
            var pivot = new PivotTable("PivotTable" + (pivots.Count + 1), source, destination);
            pivots.Add(pivot);
            pivot.Read();
            return pivot;
        }

        public IEnumerator GetEnumerator() => pivots.ToList().GetEnumerator();
    }

    public class PivotTable
    {
        private readonly ListObject source;
        private readonly Range destination;

        internal PivotTable(string name, ListObject source, Range destination)
        {
            Name = name;
            this.source = source;
            this.destination = destination;
        }

        public string Name { get; set; }

        /// <summary>The source table's current name.</summary>
        public object SourceData => source.Name;

        /// <summary>Null: the stand-in's pivots are built on tables, not on a data model.</summary>
        public string MDX => null;

        /// <summary>Stand-in only: how often RefreshTable ran, and the source's row count at the last read.</summary>
        public int RefreshCount { get; private set; }

        public int SourceRowCount { get; private set; }

        /// <summary>Reads the source table again.</summary>
        public bool RefreshTable()
        {
            Read();
            RefreshCount++;
            return true;
        }

        internal void Read()
        {
            if (source.Deleted)
                throw new COMException("Reference isn't valid.", ExcelError.Hresult);
            SourceRowCount = source.ListRows.Count;
            if (destination != null)
            {
                destination.Value = source.Name;
                ((Range)destination[1, 2]).Value = SourceRowCount;
            }
        }
    }
}
