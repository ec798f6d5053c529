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

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);

        public void Activate()
        {
            workbook.ActiveSheet = this;
            if (Application.Workbooks.IsOpen(workbook))
                Application.Workbooks.Activate(workbook);
            else
                Changed();
        }

        /// <summary>
        /// No index is taken here, so this always gives the whole collection. Excel's PivotTables
        /// also accepts an optional index to return one pivot table.
        /// </summary>
        public object PivotTables() => pivotTables;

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
        public string Text => Formula ?? (Value is double d ? d.ToString("G15", CultureInfo.CurrentCulture)
            : Value is bool b ? (b ? "TRUE" : "FALSE")
            : Value is DateTime t && t.TimeOfDay == TimeSpan.Zero ? t.ToShortDateString()
            : Convert.ToString(Value, CultureInfo.CurrentCulture));

        /// <summary>Values as Excel keeps them: numbers as double, dates, booleans and text (never empty).</summary>
        public static object Normalize(object value)
        {
            if (value is DateTimeOffset offset)
                return offset.DateTime;
            if (!(value is IConvertible c))
                return value == null ? null : Normalize(value.ToString());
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
                    var text = c.ToString(CultureInfo.InvariantCulture);
                    return text.Length == 0 ? null : text;
                default:
                    return c.ToDouble(CultureInfo.InvariantCulture);
            }
        }

        public static object Parse(string text) =>
            string.IsNullOrWhiteSpace(text) ? null
            : double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double d) ? d
            : bool.TryParse(text, out bool b) ? b
            : DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime t) ? t
            : (object)text;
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

        public object this[object RowIndex, object ColumnIndex] =>
            new Range(Worksheet, Row + Convert.ToInt32(RowIndex) - 1, Column + Convert.ToInt32(ColumnIndex) - 1, 1, 1);

        public ListObject ListObject => Worksheet.TableAt(Row, Column);

        public object Value
        {
            // A formula cell gives its formula text, since nothing is calculated. Excel's Value
            // gives the formula's computed result.
            get => Read(cell => cell?.Formula ?? cell?.Value);
            set => Write((r, c) => Worksheet.SetCell(r, c, value, null));
        }

        /// <summary>Text starting with = is stored as a formula (refused when malformed), other text as typed.</summary>
        public object Formula
        {
            get => Read(cell => cell?.Formula ?? Convert.ToString(cell?.Value, CultureInfo.InvariantCulture));
            set
            {
                string formula = value is string text && text.StartsWith("=") ? CheckFormula(text) : null;
                object typed = formula != null ? null : value is string entry ? Cell.Parse(entry) : value;
                Write((r, c) => Worksheet.SetCell(r, c, typed, formula));
            }
        }

        /// <summary>
        /// This is the same as Formula here. Excel's FormulaLocal uses the user's locale, for
        /// example for list separators and function names.
        /// </summary>
        public object FormulaLocal
        {
            get => Formula;
            set => Formula = value;
        }

        /// <summary>
        /// Only the top-left cell is read. For a range of cells whose texts differ, Excel's Text
        /// gives null instead.
        /// </summary>
        public string Text => Worksheet.GetCell(Row, Column)?.Text ?? string.Empty;

        /// <summary>Makes this range's top-left cell the active cell of its sheet, and the sheet active.</summary>
        public object Select()
        {
            // The sheet is activated first, and only the top-left cell becomes the active cell.
            // Excel's Select selects the whole range and fails when the sheet is not the active
            // one.
            Worksheet.SelectedRow = Row;
            Worksheet.SelectedColumn = Column;
            Worksheet.Activate();
            return true;
        }

        public object Activate() => Select();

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

        private void Write(Action<int, int> write)
        {
            for (int r = Row; r < Row + RowCount; r++)
                for (int c = Column; c < Column + ColumnCount; c++)
                    write(r, c);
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

    /// <summary>
    /// There is no Add method and no indexer, unlike Excel's ListObjects, so callers can only count
    /// and enumerate tables.
    /// </summary>
    public class ListObjects : IEnumerable
    {
        private readonly List<ListObject> tables;

        internal ListObjects(List<ListObject> tables) => this.tables = tables;

        public int Count => tables.Count;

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

    public class ListColumns
    {
        private readonly ListObject table;

        internal ListColumns(ListObject table) => this.table = table;

        public int Count => table.ColumnCount;

        /// <summary>
        /// Only numeric positions are accepted; a column name fails in Convert.ToInt32. Excel's
        /// ListColumns also accepts a column's name.
        /// </summary>
        public ListColumn this[object Index] => Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= Count
            ? new ListColumn(table, Convert.ToInt32(Index)) : throw new COMException("The index is out of range.", ExcelError.Hresult);
    }

    public class ListColumn
    {
        internal ListColumn(ListObject table, int index) =>
            DataBodyRange = new Range((Worksheet)table.Parent, table.Top + 1, table.Left + index - 1, table.BodyRows, 1);

        public Range DataBodyRange { get; }
    }

    public class ListRows : IEnumerable
    {
        private readonly ListObject table;

        internal ListRows(ListObject table) => this.table = table;

        public int Count => table.BodyRows;

        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => new ListRow(table, i)).GetEnumerator();
    }

    public class ListRow
    {
        internal ListRow(ListObject table, int index) => Range = new Range((Worksheet)table.Parent, table.Top + index, table.Left, 1, table.ColumnCount);

        public Range Range { get; }
    }

    public class PivotTables : IEnumerable
    {
        private readonly Worksheet sheet;
        private readonly List<PivotTable> pivots = new List<PivotTable>();

        internal PivotTables(Worksheet sheet) => this.sheet = sheet;

        public int Count => pivots.Count;

        /// <summary>Stand-in only: a pivot table on this sheet built on the named table of the workbook;
        /// when a destination cell is given, it shows the source's name and row count there.</summary>
        public PivotTable Add(string sourceTableName, Range destination = null)
        {
            var source = ((Workbook)sheet.Parent).Worksheets.Cast<Worksheet>().SelectMany(w => w.Tables)
                .FirstOrDefault(t => string.Equals(t.Name, sourceTableName, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"No table named '{sourceTableName}'.", nameof(sourceTableName));
            var pivot = new PivotTable("PivotTable" + (pivots.Count + 1), source, destination);
            pivots.Add(pivot);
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
            Read();
        }

        public string Name { get; }

        public object SourceData => source.Name;

        /// <summary>Null: the stand-in's pivots are built on tables, not on a data model.</summary>
        public string MDX => null;

        /// <summary>Stand-in only: how often RefreshTable ran, and the source's row count at the last read.</summary>
        public int RefreshCount { get; private set; }

        public int SourceRowCount { get; private set; }

        /// <summary>
        /// The stub does less than Excel here: it re-counts the source's rows and rewrites the
        /// destination cells, rather than recalculating any pivot layout.
        /// </summary>
        public bool RefreshTable()
        {
            Read();
            RefreshCount++;
            return true;
        }

        private void Read()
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
