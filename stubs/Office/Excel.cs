// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), part 1: the application, its
// workbooks and their events, the window handle, the status bar, InputBox, ConvertFormula and
// Evaluate. Workbooks live in memory only; a closed one is kept by name so Open finds it again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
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
        private static readonly Regex R1C1 = new Regex(@"(?<![\w.$])R(\d+)C(\d+)(?![\w(])", RegexOptions.IgnoreCase);
        private object statusBar = false;

        public Application() => Workbooks = new Workbooks(this);

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;

        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        /// <summary>Stand-in only: raised after cells, sheets, workbooks, the selection or the status bar change.</summary>
        public event EventHandler Changed;

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; internal set; }

        public object ActiveSheet => ActiveWorkbook?.ActiveSheet;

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

        /// <summary>A small prompt window, owned by Excel's window: the typed text, or false when cancelled.</summary>
        public object InputBox(string Prompt, object Title, object Default, object Left, object Top, object HelpFile, object HelpContextID, object Type)
        {
            // Type, HelpFile and HelpContextID are ignored, and the typed text always comes back
            // as a string. Excel uses Type to demand a number, a range and so on.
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
            // Only R1C1 to A1 is converted, and only absolute RnCm references. Relative ones such
            // as R[1]C[-1] stay unchanged, and so does any A1 to R1C1 request, whereas Excel
            // converts both.
            if (FromReferenceStyle != XlReferenceStyle.xlR1C1 || (ToReferenceStyle as XlReferenceStyle? ?? XlReferenceStyle.xlA1) != XlReferenceStyle.xlA1)
                return formula;
            var kind = ToAbsolute as XlReferenceType? ?? XlReferenceType.xlAbsolute;
            string row = kind == XlReferenceType.xlAbsolute || kind == XlReferenceType.xlAbsRowRelColumn ? "$" : "";
            string column = kind == XlReferenceType.xlAbsolute || kind == XlReferenceType.xlRelRowAbsColumn ? "$" : "";
            var parts = formula.Split('"');
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = R1C1.Replace(parts[i], m => column + ExcelAddress.ColumnName(int.Parse(m.Groups[2].Value)) + row + m.Groups[1].Value);
            return string.Join("\"", parts);
        }

        /// <summary>A cell reference gives its Range, a number or quoted text gives itself, anything else an error value.</summary>
        public object Evaluate(object Name)
        {
            var text = Convert.ToString(Name, CultureInfo.InvariantCulture)?.Trim().TrimStart('=').Trim() ?? string.Empty;
            if (text.Length == 0)
                return ExcelError.Value;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                return number;
            var quoted = Regex.Match(text, "^\"((?:[^\"]|\"\")*)\"$");
            if (quoted.Success)
                return quoted.Groups[1].Value.Replace("\"\"", "\"");
            if (bool.TryParse(text, out bool flag))
                return flag;
            // Names, functions and expressions such as "1+1" reach this point and come back as the
            // #NAME? error value, where Excel would calculate them.
            var address = ExcelAddress.Parse(text);
            if (address == null)
                return ExcelError.Name;
            var sheet = address.Sheet == null ? ActiveSheet as Worksheet : (Worksheet)ActiveWorkbook?.Worksheets[address.Sheet];
            return sheet == null ? ExcelError.Ref : (object)address.ToRange(sheet);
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

        /// <summary>
        /// An unknown name gives null in this stub, whereas Excel throws a COMException.
        /// </summary>
        public Workbook this[object index] => index is string name
            ? open.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            : open[Convert.ToInt32(index) - 1];

        /// <summary>Stand-in only: the names of the closed workbooks kept in memory.</summary>
        public IEnumerable<string> ClosedNames => closed.Keys.ToList();

        public Workbook Add()
        {
            while (closed.ContainsKey("Book" + ++created)) { }
            return Activate(new Workbook(application, "Book" + created));
        }

        /// <summary>Opens a workbook closed earlier (by name) and raises WorkbookOpen.</summary>
        public Workbook Open(string Filename)
        {
            var name = System.IO.Path.GetFileName(Filename);
            if (this[name] != null)
                return Activate(this[name]);
            if (!closed.TryGetValue(name, out Workbook workbook))
                throw new COMException($"Sorry, we couldn't find {Filename}.", ExcelError.Hresult);
            closed.Remove(name);
            application.OnWorkbookOpen(Activate(workbook));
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

        public Sheets Worksheets { get; }

        public object ActiveSheet { get; internal set; }

        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        public bool Saved { get; set; }

        public void Activate() => Application.Workbooks.Activate(this);

        /// <summary>
        /// Nothing is written to disk. Unless a handler cancels, this only sets Saved, and a
        /// cancelled save leaves Saved as it was.
        /// </summary>
        public void Save() => Saved |= !Application.OnWorkbookBeforeSave(this);

        /// <summary>
        /// The workbook closes with no save prompt and no WorkbookBeforeClose event, unlike Excel.
        /// </summary>
        public void Close() => Application.Workbooks.Close(this);
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Sheets(Workbook workbook) => this.workbook = workbook;

        public int Count => sheets.Count;

        /// <summary>
        /// An unknown sheet name gives null in this stub, whereas Excel throws a COMException.
        /// </summary>
        public object this[object index] => index is string name
            ? sheets.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase))
            : sheets[Convert.ToInt32(index) - 1];

        /// <summary>
        /// The new sheet goes at the end of the list, whereas Excel's Sheets.Add with no arguments
        /// inserts it before the active sheet.
        /// </summary>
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

    /// <summary>Excel's error values as Evaluate returns them (Int32), and its HRESULT for refused calls.</summary>
    internal static class ExcelError
    {
        public const int Hresult = unchecked((int)0x800A03EC);
        public const int Value = unchecked((int)0x800A0000) + 2015;
        public const int Ref = unchecked((int)0x800A0000) + 2023;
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
            bool valid = Math.Min(a.Row1, a.Row2) >= 1 && Math.Max(a.Row1, a.Row2) <= Worksheet.MaxRows
                && Math.Max(a.Column1, a.Column2) <= Worksheet.MaxColumns;
            return valid ? a : null;
        }

        public Range ToRange(Worksheet sheet) => new Range(sheet, Math.Min(Row1, Row2), Math.Min(Column1, Column2),
            Math.Abs(Row2 - Row1) + 1, Math.Abs(Column2 - Column1) + 1);

        public static int ColumnNumber(string letters) => letters.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);

        public static string ColumnName(int column) => column <= 0 ? string.Empty : ColumnName((column - 1) / 26) + (char)('A' + (column - 1) % 26);

        public static string Name(int row, int column) => "$" + ColumnName(column) + "$" + row;
    }
}
