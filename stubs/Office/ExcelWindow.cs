// Stand-in for Excel's window (Windows Forms): the loaded ribbons' tabs above, the active sheet as
// an editable grid below (clicking a cell makes it the active cell), the sheet tabs, a status bar
// showing Application.StatusBar, and a few menus for what a user does in Excel itself (new, open,
// save and close a workbook; rename or delete a table; insert a pivot table). Also InputBox's prompt.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using XL = Microsoft.Office.Interop.Excel;

namespace Office.StandIn
{
    public class ExcelWindow : Form
    {
        private readonly XL.Application app;
        private readonly TabControl ribbon = new TabControl { Dock = DockStyle.Top, Height = 142 };
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.CellSelect,
            RowHeadersWidth = 64, BackgroundColor = SystemColors.Window,
        };
        private readonly ToolStrip sheetTabs = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripStatusLabel statusText = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Font bold;
        private XL.Worksheet shown;
        private string shownTabs;
        private bool syncing, pending;

        static ExcelWindow()
        {
            // As in Office, an error escaping an add-in's handler (an async one, say) doesn't end Excel.
            System.Windows.Forms.Application.ThreadException += (s, e) => Trace.TraceError("Unhandled exception: {0}", e.Exception);
        }

        public ExcelWindow(XL.Application application, IEnumerable<RibbonBase> ribbons = null)
        {
            app = application;
            Text = "Excel";
            Size = new Size(1100, 720);
            StartPosition = FormStartPosition.CenterScreen;
            bold = new Font(grid.Font, FontStyle.Bold);
            grid.CellValueNeeded += (s, e) => e.Value = shown?.GetCell(e.RowIndex + 1, e.ColumnIndex + 1)?.Text;
            grid.CellValuePushed += (s, e) => Do(() => ((XL.Range)shown.Cells[e.RowIndex + 1, e.ColumnIndex + 1]).Formula = Convert.ToString(e.Value));
            // The user's click (or move with the keys) makes the active cell; the grid's own resets don't.
            grid.CellMouseDown += (s, e) => SelectCell(e.RowIndex, e.ColumnIndex);
            grid.KeyUp += (s, e) => SelectCell(grid.CurrentCell?.RowIndex ?? -1, grid.CurrentCell?.ColumnIndex ?? -1);
            grid.CellFormatting += FormatCell;
            grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), grid.Font,
                new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth - 4, e.RowBounds.Height), SystemColors.ControlText,
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            var status = new StatusStrip();
            status.Items.Add(statusText);
            Controls.Add(grid);
            Controls.Add(sheetTabs);
            Controls.Add(ribbon);
            Controls.Add(BuildMenu());
            Controls.Add(status);
            if (ribbons != null)
                ShowRibbons(ribbons);
            app.Changed += (s, e) => RefreshLater();
        }

        /// <summary>Stand-in only: the grid showing the active sheet.</summary>
        public DataGridView Grid => grid;

        /// <summary>Shows the tabs of the loaded ribbons (AddInBase.Ribbons).</summary>
        public void ShowRibbons(IEnumerable<RibbonBase> ribbons)
        {
            foreach (var tab in ribbons.SelectMany(r => r.Tabs))
            {
                foreach (var group in tab.Groups)
                    group.Relayout();
                ribbon.TabPages.Add(tab.WinFormsControl);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            app.ActiveWindow.Hwnd = Handle.ToInt32();
            RefreshView();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            RefreshView();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            app.ActiveWindow.Hwnd = 0;
            base.OnFormClosed(e);
        }

        private void SelectCell(int rowIndex, int columnIndex)
        {
            if (!syncing && shown != null && rowIndex >= 0 && columnIndex >= 0
                && (shown.SelectedRow != rowIndex + 1 || shown.SelectedColumn != columnIndex + 1 || shown != app.ActiveSheet))
                ((XL.Range)shown.Cells[rowIndex + 1, columnIndex + 1]).Select();
        }

        private void RefreshLater()
        {
            if (pending || !IsHandleCreated || IsDisposed)
                return;
            pending = true;
            BeginInvoke((Action)RefreshView);
        }

        /// <summary>Shows the active workbook's active sheet, its active cell and the status bar.</summary>
        private void RefreshView()
        {
            pending = false;
            var workbook = app.ActiveWorkbook;
            var sheet = app.ActiveSheet as XL.Worksheet;
            Text = (workbook == null ? string.Empty : workbook.Name + " - ") + "Excel (stand-in)";
            statusText.Text = app.StatusBar as string ?? "Ready";
            syncing = true;
            try
            {
                shown = sheet;
                int columns = sheet == null ? 0 : Math.Max(26, sheet.UsedColumns + 4);
                int rows = sheet == null ? 0 : Math.Max(100, sheet.UsedRows + 40);
                if (grid.ColumnCount != columns)
                {
                    grid.RowCount = 0;
                    grid.ColumnCount = columns;
                    foreach (DataGridViewColumn column in grid.Columns)
                    {
                        column.HeaderText = XL.ExcelAddress.ColumnName(column.Index + 1);
                        column.SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                }
                if (grid.RowCount != rows)
                    grid.RowCount = rows;
                if (sheet != null && sheet.SelectedRow <= rows && sheet.SelectedColumn <= columns && !grid.IsCurrentCellInEditMode
                    && (grid.CurrentCell?.RowIndex != sheet.SelectedRow - 1 || grid.CurrentCell?.ColumnIndex != sheet.SelectedColumn - 1))
                    grid.CurrentCell = grid[sheet.SelectedColumn - 1, sheet.SelectedRow - 1];
                grid.Invalidate();
                ShowSheetTabs(workbook);
            }
            finally
            {
                syncing = false;
            }
        }

        private void FormatCell(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var cell = shown?.GetCell(e.RowIndex + 1, e.ColumnIndex + 1);
            if (cell != null && cell.Formula == null && (cell.Value is double || cell.Value is DateTime))
                e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            var table = shown?.TableAt(e.RowIndex + 1, e.ColumnIndex + 1);
            if (table == null)
                return;
            bool header = table.Top == e.RowIndex + 1;
            e.CellStyle.BackColor = header ? Color.SteelBlue : (e.RowIndex - table.Top) % 2 == 0 ? Color.AliceBlue : Color.White;
            e.CellStyle.ForeColor = header ? Color.White : SystemColors.ControlText;
            if (header)
                e.CellStyle.Font = bold;
        }

        private void ShowSheetTabs(XL.Workbook workbook)
        {
            var sheets = workbook?.Worksheets.Cast<XL.Worksheet>().ToList() ?? new List<XL.Worksheet>();
            var key = string.Join("/", sheets.Select(s => s.Name + (s == workbook.ActiveSheet ? "*" : "")));
            if (key == shownTabs)
                return;
            shownTabs = key;
            sheetTabs.Items.Clear();
            foreach (var sheet in sheets)
                sheetTabs.Items.Add(new ToolStripButton(sheet.Name, null, (s, e) => sheet.Activate()) { Checked = sheet == workbook.ActiveSheet });
            if (workbook != null)
                sheetTabs.Items.Add(new ToolStripButton("+", null, (s, e) => workbook.Worksheets.Add()) { ToolTipText = "New sheet" });
        }

        private MenuStrip BuildMenu()
        {
            var file = new ToolStripMenuItem("File");
            var open = new ToolStripMenuItem("Open");
            open.DropDownItems.Add("-");
            open.DropDownOpening += (s, e) => Fill(open, app.Workbooks.ClosedNames, name => app.Workbooks.Open(name));
            file.DropDownItems.Add("New", null, (s, e) => Do(() => app.Workbooks.Add()));
            file.DropDownItems.Add(open);
            file.DropDownItems.Add("Save", null, (s, e) => Do(() => app.ActiveWorkbook?.Save()));
            file.DropDownItems.Add("Close", null, (s, e) => Do(() => app.ActiveWorkbook?.Close()));
            var window = new ToolStripMenuItem("Window");
            window.DropDownItems.Add("-");
            window.DropDownOpening += (s, e) => Fill(window, app.Workbooks.Cast<XL.Workbook>().Select(w => w.Name), name => app.Workbooks[name].Activate());
            var table = new ToolStripMenuItem("Table");
            table.DropDownItems.Add("Rename...", null, (s, e) => Do(() =>
            {
                var list = SelectedTable();
                using (var box = new InputBoxForm("New name of the table:", "Rename table", list.Name))
                    if (box.ShowDialog(this) == DialogResult.OK)
                        list.Name = box.Input.Text;
            }));
            table.DropDownItems.Add("Delete", null, (s, e) => Do(() => SelectedTable().Delete()));
            table.DropDownItems.Add("Insert PivotTable", null, (s, e) => Do(() =>
            {
                var source = SelectedTable();
                var sheet = (XL.Worksheet)app.ActiveWorkbook.Worksheets.Add();
                ((XL.PivotTables)sheet.PivotTables()).Add(source.Name, (XL.Range)sheet.Cells[1, 1]);
            }));
            var menu = new MenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { file, window, table });
            return menu;
        }

        private XL.ListObject SelectedTable() =>
            app.ActiveCell?.ListObject ?? throw new InvalidOperationException("Select a cell in a table first.");

        private void Fill(ToolStripMenuItem menu, IEnumerable<string> names, Action<string> action)
        {
            menu.DropDownItems.Clear();
            foreach (var name in names)
                menu.DropDownItems.Add(name, null, (s, e) => Do(() => action(name)));
            if (menu.DropDownItems.Count == 0)
                menu.DropDownItems.Add(new ToolStripMenuItem("(none)") { Enabled = false });
        }

        private void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }

    /// <summary>Excel's InputBox prompt: the typed text on OK.</summary>
    public class InputBoxForm : Form
    {
        public InputBoxForm(string prompt, string title, string text)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 118);
            Input = new TextBox { Text = text, Location = new Point(12, 52), Width = 356 };
            OkButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, 84) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 84) };
            Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(12, 10), Size = new Size(356, 38) }, Input, OkButton, cancel });
            AcceptButton = OkButton;
            CancelButton = cancel;
        }

        /// <summary>Stand-in only: the text box and the OK button, for tests.</summary>
        public TextBox Input { get; }

        public Button OkButton { get; }
    }
}
