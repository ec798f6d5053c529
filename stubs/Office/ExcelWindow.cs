// Stand-in for Excel's window (Windows Forms): the loaded ribbons' tabs above, the active sheet as
// an editable grid below (clicking a cell makes it the active cell), the sheet tabs, a status bar
// showing Application.StatusBar, and menus for what a user does in Excel itself (new, open, save,
// close a workbook; rename or delete a table; insert a pivot table). Also InputBox's prompt.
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
            Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, MultiSelect = false,
            RowHeadersWidth = 64, BackgroundColor = SystemColors.Window,
        };
        private readonly ToolStrip sheetTabs = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripStatusLabel statusText = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private XL.Worksheet shown;
        private bool syncing, pending;

        static ExcelWindow()
        {
            // As in Office, an error escaping an add-in's handler (an async one, say) doesn't end Excel.
            System.Windows.Forms.Application.ThreadException += (s, e) => Trace.TraceError("Unhandled exception: {0}", e.Exception);
        }

        public ExcelWindow(XL.Application application, IEnumerable<RibbonBase> ribbons = null)
        {
            app = application;
            Size = new Size(1100, 720);
            StartPosition = FormStartPosition.CenterScreen;
            grid.CellValueNeeded += (s, e) => e.Value = shown?.GetCell(e.RowIndex + 1, e.ColumnIndex + 1)?.Text;
            grid.CellValuePushed += (s, e) => Do(() => CellAt(e.RowIndex, e.ColumnIndex).Formula = Convert.ToString(e.Value));
            // The user's click (or move with the keys) makes the active cell; the grid's own resets don't.
            grid.CellMouseDown += (s, e) => SelectCell(e.RowIndex, e.ColumnIndex);
            grid.KeyUp += (s, e) => SelectCell(grid.CurrentCell?.RowIndex ?? -1, grid.CurrentCell?.ColumnIndex ?? -1);
            grid.CellFormatting += FormatCell;
            grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), grid.Font,
                new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth - 4, e.RowBounds.Height), SystemColors.ControlText,
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            var status = new StatusStrip();
            status.Items.Add(statusText);
            Controls.AddRange(new Control[] { grid, sheetTabs, ribbon, BuildMenu(), status });
            ShowRibbons(ribbons ?? Enumerable.Empty<RibbonBase>());
            app.Changed += (s, e) => RefreshLater();
        }

        public void ShowRibbons(IEnumerable<RibbonBase> ribbons)
        {
            // Every tab of every given ribbon becomes its own page here, whatever its ControlId
            // says. Office instead merges a tab whose ControlIdType is Office into the built-in
            // tab of that id.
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

        private XL.Range CellAt(int rowIndex, int columnIndex) => (XL.Range)shown.Cells[rowIndex + 1, columnIndex + 1];

        private void SelectCell(int rowIndex, int columnIndex)
        {
            if (!syncing && shown != null && rowIndex >= 0 && columnIndex >= 0
                && (shown.SelectedRow != rowIndex + 1 || shown.SelectedColumn != columnIndex + 1 || shown != app.ActiveSheet))
                CellAt(rowIndex, columnIndex).Select();
        }

        private void RefreshLater()
        {
            if (!pending && IsHandleCreated && !IsDisposed)
            {
                pending = true;
                BeginInvoke((Action)RefreshView);
            }
        }

        private void RefreshView()
        {
            pending = false;
            syncing = true;
            var workbook = app.ActiveWorkbook;
            shown = app.ActiveSheet as XL.Worksheet;
            Text = (workbook == null ? string.Empty : workbook.Name + " - ") + "Excel (stand-in)";
            statusText.Text = app.StatusBar as string ?? "Ready";
            // Excel's sheets have a fixed, far larger grid. Here the grid only spans the used
            // range plus a margin, with at least 26 columns (A to Z) and 100 rows. A sheet that
            // uses 30 columns and 10 rows therefore shows 34 columns by 100 rows.
            int columns = shown == null ? 0 : Math.Max(26, shown.UsedColumns + 4);
            int rows = shown == null ? 0 : Math.Max(100, shown.UsedRows + 40);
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
            grid.RowCount = rows;
            if (shown != null && shown.SelectedRow <= rows && shown.SelectedColumn <= columns && !grid.IsCurrentCellInEditMode
                && (grid.CurrentCell?.RowIndex != shown.SelectedRow - 1 || grid.CurrentCell?.ColumnIndex != shown.SelectedColumn - 1))
                grid.CurrentCell = grid[shown.SelectedColumn - 1, shown.SelectedRow - 1];
            grid.Invalidate();
            sheetTabs.Items.Clear();
            foreach (XL.Worksheet sheet in (System.Collections.IEnumerable)workbook?.Worksheets ?? new object[0])
                sheetTabs.Items.Add(new ToolStripButton(sheet.Name, null, (s, e) => sheet.Activate()) { Checked = sheet == shown });
            if (workbook != null)
                sheetTabs.Items.Add(new ToolStripButton("+", null, (s, e) => workbook.Worksheets.Add()) { ToolTipText = "New sheet" });
            syncing = false;
        }

        private void FormatCell(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var cell = shown?.GetCell(e.RowIndex + 1, e.ColumnIndex + 1);
            if (cell?.Formula == null && (cell?.Value is double || cell?.Value is DateTime))
                e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            var table = shown?.TableAt(e.RowIndex + 1, e.ColumnIndex + 1);
            if (table != null && table.Top == e.RowIndex + 1)
            {
                e.CellStyle.BackColor = Color.SteelBlue;
                e.CellStyle.ForeColor = Color.White;
            }
            else if (table != null && (e.RowIndex - table.Top) % 2 == 0)
                e.CellStyle.BackColor = Color.AliceBlue;
        }

        private MenuStrip BuildMenu()
        {
            var open = new ToolStripMenuItem("Open");
            open.DropDownItems.Add("-");
            open.DropDownOpening += (s, e) =>
            {
                open.DropDownItems.Clear();
                foreach (var name in app.Workbooks.Cast<XL.Workbook>().Select(w => w.Name).Concat(app.Workbooks.ClosedNames))
                    open.DropDownItems.Add(name, null, (s2, e2) => Do(() => app.Workbooks.Open(name)));
            };
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New", null, (s, e) => Do(() => app.Workbooks.Add()));
            file.DropDownItems.Add(open);
            file.DropDownItems.Add("Save", null, (s, e) => Do(() => app.ActiveWorkbook?.Save()));
            file.DropDownItems.Add("Close", null, (s, e) => Do(() => app.ActiveWorkbook?.Close()));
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
            menu.Items.AddRange(new ToolStripItem[] { file, table });
            return menu;
        }

        private XL.ListObject SelectedTable() => app.ActiveCell?.ListObject ?? throw new InvalidOperationException("Select a cell in a table first.");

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

    /// <summary>Excel's InputBox prompt. Stand-in only: Input and OkButton, for tests.</summary>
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

        public TextBox Input { get; }

        public Button OkButton { get; }
    }
}
