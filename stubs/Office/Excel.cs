// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), part 1: the application, its
// workbooks and their events, the window handle, the status bar, InputBox, ConvertFormula and
// Evaluate. Workbooks live in memory only; a closed one is kept by name so Open finds it again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlReferenceType { xlAbsolute = 1, xlAbsRowRelColumn = 2, xlRelRowAbsColumn = 3, xlRelative = 4 }

    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);

    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);

    public interface _Application
    {
        object ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, object ToReferenceStyle, object ToAbsolute);

        object Evaluate(object Name);
    }

    public class Application : _Application
    {
        private object statusBar = false;

        public Application() => Workbooks = new Workbooks(this);

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        /// <summary>Stand-in only: raised after cells, sheets, workbooks, the selection or the status bar change.</summary>
        public event EventHandler Changed;

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; internal set; }

        public object ActiveSheet => ActiveWorkbook?.ActiveSheet;

        /// <summary>The selected cell of the active sheet.</summary>
        public Range ActiveCell => (ActiveSheet as Worksheet)?.SelectedCell;

        public Window ActiveWindow { get; } = new Window();

        public LanguageSettings LanguageSettings { get; } = new LanguageSettings();

        /// <summary>The status bar text, or false when Excel shows its own.</summary>
        public object StatusBar
        {
            get => statusBar;
            set
            {
                statusBar = value is string text && text.Length > 0 ? (object)text : false;
                OnChanged(null);
            }
        }

        /// <summary>A small prompt window: the typed text, or false when cancelled.</summary>
        public object InputBox(string Prompt, object Title, object Default, object Left, object Top, object HelpFile, object HelpContextID, object Type)
        {
            var text = Default == null || Default is System.Reflection.Missing ? string.Empty : Convert.ToString(Default);
            using (var box = new global::Office.StandIn.InputBoxForm(Prompt, Title as string ?? "Microsoft Excel", text))
            {
                if (Left is IConvertible && Top is IConvertible)
                {
                    box.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    box.Location = new System.Drawing.Point(Convert.ToInt32(Left), Convert.ToInt32(Top));
                }
                var owner = System.Windows.Forms.Control.FromHandle(new IntPtr(ActiveWindow.Hwnd));
                return box.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK ? (object)box.Input.Text : false;
            }
        }

        /// <summary>Converts R1C1 references (RnCm) outside quoted text to A1 references of the given kind.</summary>
        public object ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, object ToReferenceStyle, object ToAbsolute)
        {
            var formula = Formula as string ?? throw new COMException("The formula must be text.", ExcelError.Hresult);
            var to = ToReferenceStyle is XlReferenceStyle style ? style : XlReferenceStyle.xlA1;
            if (FromReferenceStyle != XlReferenceStyle.xlR1C1 || to != XlReferenceStyle.xlA1)
                return formula;
            var kind = ToAbsolute is XlReferenceType type ? type : XlReferenceType.xlAbsolute;
            bool absRow = kind == XlReferenceType.xlAbsolute || kind == XlReferenceType.xlAbsRowRelColumn;
            bool absCol = kind == XlReferenceType.xlAbsolute || kind == XlReferenceType.xlRelRowAbsColumn;
            var result = new StringBuilder();
            var parts = formula.Split('"');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 0)
                    result.Append('"');
                result.Append(i % 2 == 1 ? parts[i] : R1C1.Replace(parts[i], m =>
                    (absCol ? "$" : "") + ExcelAddress.ColumnName(int.Parse(m.Groups[2].Value)) + (absRow ? "$" : "") + m.Groups[1].Value));
            }
            return result.ToString();
        }

        /// <summary>A cell reference gives its Range, a number or quoted text gives itself, anything else an error value.</summary>
        public object Evaluate(object Name)
        {
            var text = (Convert.ToString(Name, CultureInfo.InvariantCulture) ?? string.Empty).Trim();
            if (text.StartsWith("="))
                text = text.Substring(1).Trim();
            if (text.Length == 0)
                return ExcelError.Value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return number;
            var quoted = Regex.Match(text, "^\"((?:[^\"]|\"\")*)\"$");
            if (quoted.Success)
                return quoted.Groups[1].Value.Replace("\"\"", "\"");
            if (string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase))
                return string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase);
            var reference = ExcelAddress.Parse(text);
            if (reference == null)
                return ExcelError.Name;
            var sheet = reference.Sheet == null
                ? ActiveSheet as Worksheet
                : ActiveWorkbook?.Worksheets.Cast<Worksheet>().FirstOrDefault(w => string.Equals(w.Name, reference.Sheet, StringComparison.OrdinalIgnoreCase));
            return sheet == null ? ExcelError.Ref : (object)reference.ToRange(sheet);
        }

        internal void OnWorkbookOpen(Workbook workbook) => WorkbookOpen?.Invoke(workbook);

        internal bool OnWorkbookBeforeSave(Workbook workbook)
        {
            bool cancel = false;
            WorkbookBeforeSave?.Invoke(workbook, false, ref cancel);
            return cancel;
        }

        internal void OnChanged(Workbook workbook)
        {
            if (workbook != null)
                workbook.Saved = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static readonly Regex R1C1 = new Regex(@"(?<![\w.$])R(\d+)C(\d+)(?![\w(])", RegexOptions.IgnoreCase);
    }

    /// <summary>Excel's window: Hwnd is the handle of the stand-in window (0 while none is shown).</summary>
    public class Window
    {
        public int Hwnd { get; internal set; }
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application application;
        private readonly List<Workbook> open = new List<Workbook>();
        private readonly Dictionary<string, Workbook> closed = new Dictionary<string, Workbook>(StringComparer.OrdinalIgnoreCase);
        private int created;

        internal Workbooks(Application application) => this.application = application;

        public int Count => open.Count;

        public Workbook this[object index] => index is string name
            ? open.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            : open[Convert.ToInt32(index) - 1];

        /// <summary>Stand-in only: the names of the closed workbooks kept in memory.</summary>
        public IEnumerable<string> ClosedNames => closed.Keys.ToList();

        /// <summary>A new workbook with one empty sheet, made the active one.</summary>
        public Workbook Add()
        {
            string name;
            do
                name = "Book" + ++created;
            while (closed.ContainsKey(name));
            return Activate(new Workbook(application, name));
        }

        /// <summary>Opens a workbook closed earlier (by name) and raises WorkbookOpen.</summary>
        public Workbook Open(string Filename)
        {
            var name = System.IO.Path.GetFileName(Filename);
            var workbook = this[name];
            if (workbook != null)
                return Activate(workbook);
            if (!closed.TryGetValue(name, out workbook))
                throw new COMException($"Sorry, we couldn't find {Filename}.", ExcelError.Hresult);
            closed.Remove(name);
            Activate(workbook);
            application.OnWorkbookOpen(workbook);
            return workbook;
        }

        internal void Close(Workbook workbook)
        {
            if (!open.Remove(workbook))
                return;
            closed[workbook.Name] = workbook;
            if (application.ActiveWorkbook == workbook)
                application.ActiveWorkbook = open.LastOrDefault();
            application.OnChanged(null);
        }

        internal bool IsOpen(Workbook workbook) => open.Contains(workbook);

        internal Workbook Activate(Workbook workbook)
        {
            if (!open.Contains(workbook))
                open.Add(workbook);
            application.ActiveWorkbook = workbook;
            application.OnChanged(null);
            return workbook;
        }

        public IEnumerator GetEnumerator() => open.ToList().GetEnumerator();
    }

    public class Workbook
    {
        internal Workbook(Application application, string name)
        {
            Application = application;
            Name = name;
            Worksheets = new Sheets(this);
            Worksheets.Add();
            Saved = true;
        }

        public Application Application { get; }

        public string Name { get; }

        public string FullName => Name;

        public Sheets Worksheets { get; }

        public object ActiveSheet { get; internal set; }

        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        public bool Saved { get; set; }

        public void Activate() => Application.Workbooks.Activate(this);

        /// <summary>Raises WorkbookBeforeSave; unless cancelled, the workbook counts as saved.</summary>
        public void Save()
        {
            if (!Application.OnWorkbookBeforeSave(this))
                Saved = true;
        }

        public void Close() => Application.Workbooks.Close(this);
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Sheets(Workbook workbook) => this.workbook = workbook;

        public int Count => sheets.Count;

        public object this[object index] => index is string name
            ? sheets.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            : sheets[Convert.ToInt32(index) - 1];

        /// <summary>Adds a sheet after the last one and activates it.</summary>
        public object Add()
        {
            int n = sheets.Count + 1;
            while (this["Sheet" + n] != null)
                n++;
            var sheet = new Worksheet(workbook, "Sheet" + n);
            sheets.Add(sheet);
            sheet.Activate();
            return sheet;
        }

        public IEnumerator GetEnumerator() => sheets.ToList().GetEnumerator();
    }

    /// <summary>Excel's error values as Evaluate returns them (Int32).</summary>
    internal static class ExcelError
    {
        public const int Hresult = unchecked((int)0x800A03EC);
        public const int Ref = unchecked((int)0x800A0000) + 2023;
        public const int Value = unchecked((int)0x800A0000) + 2015;
        public const int Name = unchecked((int)0x800A0000) + 2029;
    }

    /// <summary>An A1 address, with an optional sheet name: Sheet1!$B$2, 'My sheet'!A1:C3.</summary>
    internal sealed class ExcelAddress
    {
        private static readonly Regex Pattern = new Regex(
            @"^(?:(?:'(?<sheet>(?:[^']|'')+)'|(?<sheet>[^\s!'():,;""]+))!)?\$?(?<c1>[A-Z]{1,3})\$?(?<r1>\d{1,7})(?::\$?(?<c2>[A-Z]{1,3})\$?(?<r2>\d{1,7}))?$",
            RegexOptions.IgnoreCase);

        public string Sheet;
        public int Row1, Column1, Row2, Column2;

        public static ExcelAddress Parse(string text)
        {
            var m = Pattern.Match(text ?? string.Empty);
            if (!m.Success)
                return null;
            var a = new ExcelAddress
            {
                Sheet = m.Groups["sheet"].Success ? m.Groups["sheet"].Value.Replace("''", "'") : null,
                Column1 = ColumnNumber(m.Groups["c1"].Value),
                Row1 = int.Parse(m.Groups["r1"].Value),
            };
            a.Column2 = m.Groups["c2"].Success ? ColumnNumber(m.Groups["c2"].Value) : a.Column1;
            a.Row2 = m.Groups["r2"].Success ? int.Parse(m.Groups["r2"].Value) : a.Row1;
            bool valid = new[] { a.Row1, a.Row2 }.All(r => r >= 1 && r <= Worksheet.MaxRows)
                && new[] { a.Column1, a.Column2 }.All(c => c >= 1 && c <= Worksheet.MaxColumns);
            return valid ? a : null;
        }

        public Range ToRange(Worksheet sheet) => new Range(sheet, Math.Min(Row1, Row2), Math.Min(Column1, Column2),
            Math.Abs(Row2 - Row1) + 1, Math.Abs(Column2 - Column1) + 1);

        public static int ColumnNumber(string letters) => letters.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);

        public static string Name(int row, int column) => "$" + ColumnName(column) + "$" + row;

        public static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }
    }
}
