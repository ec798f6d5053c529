/*
 * Lets the user edit a query's column list in a grid and commits it back only when OK passes
 * validation. The grid is bound to a cloned Columns list. The Up, Down, Add and Remove buttons
 * change that list and then move the current cell with SelectRow. The sort column offers every
 * SortDirection value, each paired with text looked up in the resources. BtnOK_Click ends any
 * pending cell edit and runs ValidateColumns. Only if that returns null does it assign the edited
 * list to QueryInstance.Columns and set DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using GarroLix.Contracts;
using GarroLix.Properties;

namespace GarroLix.QueryParameterEdit
{
    public partial class ColumnEdit : Form
    {
        public QueryInstance QueryInstance { get; }

        private Columns Columns { get; }

        public ColumnEdit(QueryInstance queryInstance)
        {
            InitializeComponent();
            Icon = Icon.FromHandle(Resources.contracts_fill.GetHicon());
            Text = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            btnUp.Image = Resources.imgArrowUp;
            btnDown.Image = Resources.imgArrowDown;
            btnRemove.Image = Resources.imgCancelCross;

            QueryInstance = queryInstance;
            // The grid binds to this clone rather than to queryInstance.Columns, and only
            // BtnOK_Click assigns it back to QueryInstance.
            Columns = queryInstance.Columns.Clone();

            // The Description of each value's DisplayAttribute serves as a resource key for the
            // text shown. A SortDirection member without that attribute would throw a
            // NullReferenceException here.
            colSortBy.DataSource = Enum.GetValues(typeof(SortDirection)).Cast<SortDirection>()
                .Select(d => new KeyValuePair<SortDirection, string>(d, Resources.ResourceManager.GetString(
                    typeof(SortDirection).GetField(d.ToString()).GetCustomAttribute<DisplayAttribute>().Description)))
                .ToList();
            colSortBy.ValueMember = "Key";
            colSortBy.DisplayMember = "Value";
            // With auto-generation off, only the columns defined on the grid appear, whatever
            // properties ColumnInstance has.
            dgvColumns.AutoGenerateColumns = false;
            dgvColumns.DataSource = Columns;
        }

        private ColumnInstance CurrentColumn => dgvColumns.CurrentRow?.DataBoundItem as ColumnInstance;

        private void SelectRow(int idx)
        {
            if (idx >= 0 && idx < dgvColumns.Rows.Count)
            {
                // Keeps the current column when moving to another row, using column 0 when no cell
                // is current. An index outside the rows is ignored.
                dgvColumns.CurrentCell = dgvColumns.Rows[idx].Cells[dgvColumns.CurrentCell?.ColumnIndex ?? 0];
            }
        }

        private void DgvColumns_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // only custom columns have a formula
            if (e.ColumnIndex == colFormula.Index && !(dgvColumns.Rows[e.RowIndex].DataBoundItem as ColumnInstance).IsCustom)
            {
                // Cancelling at begin-edit keeps the formula cell read-only for built-in columns,
                // while still allowing it to be selected.
                e.Cancel = true;
            }
        }

        private void BtnUp_Click(object sender, EventArgs e)
        {
            // With no current cell the index is -1, so this fails the idx > 0 test just as the
            // first row does.
            var idx = dgvColumns.CurrentCell?.RowIndex ?? -1;
            if (idx > 0)
            {
                Columns.MoveUp(idx);
                SelectRow(idx - 1);
            }
        }

        private void BtnDown_Click(object sender, EventArgs e)
        {
            var idx = dgvColumns.CurrentCell?.RowIndex ?? -1;
            if (idx >= 0 && idx + 1 < Columns.Count)
            {
                Columns.MoveDown(idx);
                SelectRow(idx + 1);
            }
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // The code treats the item at Count - 1 as the one just added: it commits that item
            // and then moves the selection to it.
            Columns.AddNew();
            Columns.EndNew(Columns.Count - 1);
            SelectRow(Columns.Count - 1);
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            // This also does nothing when no row is current, because CurrentColumn is then null
            // and the pattern does not match.
            if (CurrentColumn is ColumnInstance column && column.IsCustom)
            {
                Columns.Remove(column);
            }
        }

        /// <summary>
        /// Checks rules in a fixed order and returns the message of the first one broken, or null.
        /// Captions are checked only on visible columns, and a hidden column may keep an empty
        /// caption. For example, visible captions "Name" and " name " trim and compare equal
        /// ignoring case, which gives the duplicate message listing "Name". Sort indexes of 0 or
        /// below are left out of the last rule, so several unsorted columns are fine, but two
        /// columns both with index 2 are refused.
        /// </summary>
        private string ValidateColumns(IEnumerable<ColumnInstance> columns)
        {
            var visible = columns.Where(c => c.IsVisible).ToList();
            if (visible.Any(c => string.IsNullOrWhiteSpace(c.Caption)))
            {
                return Resources.RES_ColumnsWithInvalidCaption;
            }

            var duplicates = visible.GroupBy(c => c.Caption.Trim(), StringComparer.CurrentCultureIgnoreCase).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            if (duplicates.Any())
            {
                return string.Format(Resources.RES_MsgColumnsXArentUnique, string.Join(", ", duplicates));
            }

            if (!visible.Any())
            {
                return Resources.RES_MsgSelectOneColumn;
            }

            if (columns.Where(c => c.SortByIndex > 0).GroupBy(c => c.SortByIndex).Any(g => g.Count() > 1))
            {
                return Resources.RES_DuplicateSortOrder;
            }

            return null;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, so validation and the assignment below see the
            // typed value.
            dgvColumns.EndEdit();
            var error = ValidateColumns(Columns);
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            QueryInstance.Columns = Columns;
            DialogResult = DialogResult.OK;
        }
    }
}
