/*
 * Tests the add-in's Add flow end to end: they click the ribbon's Add button, pick a list in the
 * source dialog, work the parameters and columns dialogs, and then check both the table written on
 * a new sheet and the query definition stored in the workbook's custom XML part. Add and Choose
 * give the shared path: select a cell, click Add, pick a list by its description and press OK.
 * Table reads the sheet's one table back together with its stored definition. Reads and writes of
 * cells and controls go through Excel.Ui. Tests that change Settings.Default.ShowCompanyParameter
 * reset it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarroLix.Contracts;
using GarroLix.Forms;
using GarroLix.Properties;
using GarroLix.QueryParameterEdit;
using Office.StandIn;
using GarroLix.Utilities;
using Xunit;
using XL = Microsoft.Office.Interop.Excel;

namespace GarroLix.Tests
{
    public class AddTests
    {
        private static RoseRibbon Ribbon => Excel.Ribbon;

        /// <summary>Clicks Add at the cell and picks the list in the source dialog.</summary>
        internal static QueryParameters Add(int row, int column, string list)
        {
            // Pressing OK in the source dialog opens the parameters dialog, so Add returns that
            // dialog; callers finish it with btnOK or btnCancel.
            Choose(row, column, list);
            return Excel.WaitFor<QueryParameters>();
        }

        private static void Choose(int row, int column, string list)
        {
            // The selected cell is where the table starts; the first test expects its headers from
            // row 3, column 2 after Add(3, 2, ...).
            Excel.Ui(() => Excel.Cell(row, column).Select());
            Excel.Click(Ribbon.btnAdicionar);
            // The list box is only looked up once the source dialog has been found, since it
            // belongs to that form.
            var sources = Excel.WaitFor<SelectSourceList>();
            // The selection is the context's own query item, matched by Description; Single fails
            // the test if no list, or more than one, has that description.
            Excel.Ui(() => Excel.Find<System.Windows.Forms.ListBox>(sources, "lstSources").SelectedItem =
                Excel.AddIn.Context.QueryItems.Single(q => q.Description == list));
            // Choose does not wait after OK: Add waits for the parameters dialog, while other
            // callers expect a message box instead.
            Excel.Press(sources, "btnOK");
        }

        /// <summary>
        /// Single requires exactly one table on the sheet; any other count fails the test.
        /// </summary>
        internal static (XL.ListObject Table, QueryInstance Definition) Table(XL.Worksheet sheet) => Excel.Ui(() =>
        {
            var table = sheet.ListObjects.Cast<XL.ListObject>().Single();
            // The definition part is found by the id taken from the table's name, written with the
            // "B" format and upper-cased before the lookup.
            var part = Excel.App.ActiveWorkbook.CustomXMLParts.SelectByID(Helpers.GetIdFromListName(table.Name).ToString("B").ToUpper());
            // The part's XML is parsed back into a QueryInstance, so tests can check what was
            // stored as well as what the cells show.
            return (table, QueryInstance.FromXmlString(part.XML));
        });

        [Fact]
        public void Add_writes_the_chosen_list_as_a_named_table_at_the_active_cell()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                Excel.Press(Add(3, 2, "Employees"), "btnOK");
                // The table is written after the dialog closes, so the test polls until the sheet
                // has exactly one table.
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);

                var (table, definition) = Table(sheet);
                Excel.Ui(() =>
                {
                    // Captions of the visible columns, in definition order, must appear left to
                    // right in the header row, starting at the selected cell.
                    var captions = definition.Columns.Where(c => c.IsVisible).Select(c => c.Caption).ToList();
                    Assert.Equal(captions, captions.Select((c, i) => Excel.Cell(3, 2 + i).Value));
                    // Every one of the 1250 rows must carry the selected company's Codigo in the
                    // Company column.
                    Assert.Equal(1250, table.ListRows.Count);
                    var company = Excel.AddIn.Context.SelectedCompany.Codigo;
                    // IndexOf is zero-based and Range[1, n] is one-based, so a caption at index 2
                    // is read from table column 3.
                    var companyColumn = captions.IndexOf("Company") + 1;
                    Assert.All(table.ListRows.Cast<XL.ListRow>(), r => Assert.Equal(company, ((XL.Range)r.Range[1, companyColumn]).Value));
                });
            }
        }
    
        /// <summary>The columns the dialog edits (its grid is bound to them).</summary>
        internal static Columns EditedColumns(ColumnEdit edit) =>
            (Columns)typeof(ColumnEdit).GetProperty("Columns", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(edit);

        /// <summary>
        /// The editors are the ParameterControl children of the gbParameters group box, one for
        /// each parameter shown.
        /// </summary>
        internal static List<ParameterControl> ParameterControls(QueryParameters dialog) =>
            Excel.Ui(() => Excel.Find<GroupBox>(dialog, "gbParameters").Controls.OfType<ParameterControl>().ToList());

        /// <summary>
        /// The values come from one table column, numbered from 1, in row order.
        /// </summary>
        internal static List<object> Column(XL.ListObject table, int column) =>
            Excel.Ui(() => table.ListRows.Cast<XL.ListRow>().Select(r => ((XL.Range)r.Range[1, column]).Value).ToList());

        [Fact]
        public void Cancel_in_either_dialog_writes_nothing()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                // The part count is taken first so the test can show that a cancelled Add stores
                // no definition.
                var parts = Excel.Ui(() => Excel.App.ActiveWorkbook.CustomXMLParts.Count);
                Excel.Ui(() => Excel.Cell(2, 2).Select());
                Excel.Click(Ribbon.btnAdicionar);
                // The first run is cancelled in the source dialog, so no parameters dialog
                // follows; the second is cancelled in the parameters dialog.
                Excel.Press(Excel.WaitFor<SelectSourceList>(), "btnCancel");
                Excel.Press(Add(2, 2, "Employees"), "btnCancel");
                Excel.Ui(() =>
                {
                    Assert.Equal(0, sheet.ListObjects.Count);
                    Assert.Equal(parts, Excel.App.ActiveWorkbook.CustomXMLParts.Count);
                });
            }
        }

        [Fact]
        public void Parameters_dialog_edits_each_visible_parameter_with_an_editor_of_its_type()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                var dialog = Add(2, 2, "Employees");
                var controls = ParameterControls(dialog);
                Excel.Ui(() =>
                {
                    // the company parameter is shown only with ShowCompanyParameter
                    Assert.Equal(new[] { "Department", "HiredFrom", "MinSalary" }, controls.Select(c => c.ParameterInstance.Name).OrderBy(n => n));
                    // The last child of a ParameterControl is treated as its value editor; its
                    // type is expected to follow the parameter's type.
                    Control Editor(string name) => controls.Single(c => c.ParameterInstance.Name == name).Controls.OfType<Control>().Last();
                    Assert.IsType<ComboBox>(Editor("Department"));
                    Assert.IsType<DateTimePicker>(Editor("HiredFrom"));
                    Assert.IsType<NumericUpDown>(Editor("MinSalary"));

                    var department = controls.Single(c => c.ParameterInstance.Name == "Department");
                    // Department starts out as a plain value; MinSalary is switched to Value
                    // before 5000 is set.
                    Assert.Equal(ParamValueType.Value, department.ValueType);
                    department.Value = 2;
                    var salary = controls.Single(c => c.ParameterInstance.Name == "MinSalary");
                    salary.ValueType = ParamValueType.Value;
                    salary.Value = 5000;
                    // This check box is stored as CustomProperties.FillOneRowWhenEmpty, which is
                    // asserted below.
                    Excel.Find<CheckBox>(dialog, "chkFillOneRow").Checked = true;
                });
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);

                var (table, definition) = Table(sheet);
                // The stored value is converted before comparing, so the assertion does not depend
                // on the type the XML round trip gives back.
                Assert.Equal(2, Convert.ToInt32(definition.Parameters.Single(p => p.Name == "Department").Value));
                Assert.True(definition.CustomProperties.FillOneRowWhenEmpty);
                var captions = definition.Columns.Where(c => c.IsVisible).Select(c => c.Caption).ToList();
                Assert.NotEmpty(Column(table, 1));
                // Cell values come back as doubles, so department 2 is compared as 2.0.
                Assert.All(Column(table, captions.IndexOf("Department") + 1), v => Assert.Equal(2.0, v));
                Assert.All(Column(table, captions.IndexOf("Salary") + 1), v => Assert.True(Convert.ToDouble(v) >= 5000));
            }

            // The second run needs ShowCompanyParameter on; the finally block turns it off again,
            // since the first run expects CompanyKey to be hidden.
            Settings.Default.ShowCompanyParameter = true;
            try
            {
                using (Excel.LogIn())
                {
                    Excel.NewSheet();
                    var dialog = Add(2, 2, "Employees");
                    var company = ParameterControls(dialog).Single(c => c.ParameterInstance.Name == "CompanyKey");
                    // Once shown, the company parameter defaults to taking its value from the
                    // context.
                    Excel.Ui(() => Assert.Equal(ParamValueType.ContextParameter, company.ValueType));
                    Excel.Press(dialog, "btnCancel");
                }
            }
            finally
            {
                Settings.Default.ShowCompanyParameter = false;
            }
        }

        [Fact]
        public void Columns_dialog_hides_renames_orders_sorts_and_adds_formula_columns()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                var parameters = Add(4, 3, "Employees");
                Excel.Press(parameters, "btnColumns");
                var edit = Excel.WaitFor<ColumnEdit>();
                var columns = EditedColumns(edit);
                var grid = Excel.Find<DataGridView>(edit, "dgvColumns");
                // Grid rows follow the order of the edited columns, so a column's index is also
                // its grid row; this makes it the current row for btnUp and btnRemove.
                void Select(string name) => Excel.Ui(() => grid.CurrentCell = grid.Rows[columns.IndexOf(columns.Single(c => c.Name == name))].Cells[0]);

                Excel.Ui(() =>
                {
                    columns.Single(c => c.Name == "Name").Caption = "Full name";
                    columns.Single(c => c.Name == "Department").IsVisible = false;
                    columns.Single(c => c.Name == "EmployeeKey").SortBy = SortDirection.Desc;
                });
                // Salary is moved up one place before the column list is saved.
                Select("Salary");
                Excel.Press(edit, "btnUp");
                // Each press adds one custom column, named Column1 and then Column2.
                Excel.Press(edit, "btnAdd");
                Excel.Press(edit, "btnAdd");
                Excel.Ui(() => Assert.Equal(new[] { "Column1", "Column2" }, columns.Where(c => c.IsCustom).Select(c => c.Name)));
                Select("Column1");
                // Column1 is removed. Removing Name is also tried, but the test expects Name to
                // stay in the list.
                Excel.Press(edit, "btnRemove");
                Select("Name");
                Excel.Press(edit, "btnRemove");
                Excel.Ui(() =>
                {
                    var custom = columns.Single(c => c.IsCustom);
                    custom.Caption = "Bonus";
                    custom.Formula = "=1+1";
                    Assert.Contains(columns, c => c.Name == "Name");
                });
                Excel.Press(edit, "btnOK");
                Excel.Press(parameters, "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);

                var (table, definition) = Table(sheet);
                var captions = definition.Columns.Where(c => c.IsVisible).Select(c => c.Caption).ToList();
                // Full name is the renamed Name, Department is left out because it is hidden, and
                // the remaining custom column appears last as Bonus.
                Assert.Equal(new[] { "Employee", "Full name", "Company", "Salary", "Hire date", "Bonus" }, captions);
                Excel.Ui(() => Assert.Equal(captions, captions.Select((c, i) => Excel.Cell(4, 3 + i).Value)));
                var keys = Column(table, 1).Cast<string>().ToList();
                // With EmployeeKey sorted descending, the first column must already be in
                // descending order.
                Assert.Equal(keys.OrderByDescending(k => k), keys);
                // The custom column's cell keeps the formula text itself, checked in column 6 of
                // the first row.
                Excel.Ui(() => Assert.Equal("=1+1", ((XL.Range)table.ListRows.Cast<XL.ListRow>().First().Range[1, 6]).Formula));
            }
        }

        [Fact]
        public void Columns_dialog_refuses_invalid_columns_and_cancel_leaves_them()
        {
            // The dialog is tested alone, without logging in, on a definition that has two visible
            // columns, A and B.
            var instance = new QueryInstance
            {
                Columns = new Columns(new[]
                {
                    new ColumnInstance { Name = "A", Caption = "A", IsVisible = true },
                    new ColumnInstance { Name = "B", Caption = "B", IsVisible = true },
                }),
            };
            // The original collection is kept so that, after Cancel, Assert.Same can show the
            // instance still holds it.
            var original = instance.Columns;
            var result = DialogResult.None;
            ColumnEdit edit = null;
            // ShowDialog blocks until the dialog closes, so it is posted with BeginInvoke and the
            // test waits for the form to appear.
            Excel.Ui(() => Excel.Window.BeginInvoke(new Action(() =>
            {
                using (edit = new ColumnEdit(instance))
                {
                    result = edit.ShowDialog(Excel.Window);
                }
            })));
            Excel.WaitFor<ColumnEdit>();
            var columns = EditedColumns(edit);

            // Refused applies a change, presses OK and returns the text of the message that
            // rejects it; the dialog stays open for the next case.
            string Refused(Action change)
            {
                Excel.Ui(change);
                Excel.Press(edit, "btnOK");
                return Excel.AnswerMessage();
            }

            // A caption made only of whitespace is rejected.
            Assert.Equal(Resources.RES_ColumnsWithInvalidCaption, Refused(() => columns[1].Caption = " "));
            // "a" clashes with "A", so captions are compared without case; the message names "A".
            Assert.Equal(string.Format(Resources.RES_MsgColumnsXArentUnique, "A"), Refused(() => columns[1].Caption = "a"));
            // Hiding every column is rejected, since at least one column must stay visible.
            Assert.Equal(Resources.RES_MsgSelectOneColumn, Refused(() => columns.ToList().ForEach(c => c.IsVisible = false)));
            // The earlier changes remain in place, so column 0 is shown again here and the only
            // error left is the shared sort index 1.
            Assert.Equal(Resources.RES_DuplicateSortOrder, Refused(() =>
            {
                columns[0].IsVisible = true;
                columns[0].SortByIndex = 1;
                columns[1].SortByIndex = 1;
            }));
            Excel.Press(edit, "btnCancel");
            Excel.WaitUntil(() => result == DialogResult.Cancel);
            // After Cancel the instance keeps its original collection and captions, even though
            // the edited columns were changed.
            Assert.Same(original, instance.Columns);
            Assert.Equal(new[] { "A", "B" }, instance.Columns.Select(c => c.Caption));
        }
    
        [Fact]
        public void A_formula_parameter_takes_the_reference_typed_in_Excels_input_box()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                // A1 holds 5000, the value the formula parameter will refer to.
                Excel.Ui(() => Excel.Cell(1, 1).Value = 5000);
                var dialog = Add(3, 1, "Employees");
                var salary = ParameterControls(dialog).Single(c => c.ParameterInstance.Name == "MinSalary");
                var link = Excel.Ui(() =>
                {
                    salary.ValueType = ParamValueType.Formula;
                    return Excel.Find<LinkLabel>(salary, "labelEmptyReference");
                });
                // OnLinkClicked is protected and opens a modal input box, so it is called through
                // reflection and posted with BeginInvoke to keep Ui from blocking.
                Excel.Ui(() => Excel.Window.BeginInvoke(new Action(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }))));
                var box = Excel.WaitFor<InputBoxForm>();
                Excel.Ui(() =>
                {
                    box.Input.Text = "A1";
                    box.OkButton.PerformClick();
                });
                // The reference typed into the input box becomes the parameter's Formula.
                Excel.WaitUntil(() => salary.Formula == "A1");
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);

                var (table, definition) = Table(sheet);
                var parameter = definition.Parameters.Single(p => p.Name == "MinSalary");
                Assert.Equal((ParamValueType.Formula, "A1"), (parameter.ValueType, parameter.Formula));
                // The column is found by Name, not by caption, and the zero-based index is turned
                // into a one-based table column.
                var salaries = Column(table, definition.Columns.Where(c => c.IsVisible).ToList().FindIndex(c => c.Name == "Salary") + 1);
                Assert.NotEmpty(salaries);
                // Each salary must be at least the 5000 held in A1.
                Assert.All(salaries, v => Assert.True(Convert.ToDouble(v) >= 5000));
            }
        }

        [Fact]
        public void All_companies_are_read_in_turn_and_merged_on_the_list_route()
        {
            using (Excel.LogIn())
            {
                Excel.Pick(Ribbon.cmbSubscriptions, "Zeta Industries HR");
                // The wait lasts until the subscription is active and its companies are loaded,
                // that is, more than one item is in the drop-down.
                Excel.WaitUntil(() => Excel.AddIn.Context.SelectedSubscription?.Description == "Zeta Industries HR" && Ribbon.ddCompanies.Items.Count > 1);
                Excel.Pick(Ribbon.ddCompanies, "<All>");
                Excel.WaitUntil(() => Excel.AddIn.Context.SelectedCompany?.IsAllCompany == true);
                var sheet = Excel.NewSheet();
                Excel.Press(Add(1, 1, "Employees"), "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1, 300);

                var (table, definition) = Table(sheet);
                var companies = Column(table, definition.Columns.Where(c => c.IsVisible).ToList().FindIndex(c => c.Name == "CompanyKey") + 1);
                // The merged table has 2500 rows, and its CompanyKey column holds exactly the two
                // company keys.
                Assert.Equal(2500, companies.Count);
                Assert.Equal(new[] { "ACME-ES", "ACME-PT" }, companies.Distinct().Cast<string>().OrderBy(c => c));
            }
        }

        [Fact]
        public void Another_subscription_reads_the_list_definition_again()
        {
            using (Excel.LogIn())
            {
                Excel.Pick(Ribbon.cmbSubscriptions, "Midway Next HR");
                // Switching to this subscription shows a new-version warning, which has to be
                // answered before the test goes on.
                Assert.Equal(Resources.RES_WarningNewVersion, Excel.AnswerMessage());
                Excel.WaitUntil(() => Excel.AddIn.Context.SelectedSubscription?.Description == "Midway Next HR" && Ribbon.ddCompanies.Items.Count > 1);
                var sheet = Excel.NewSheet();
                Excel.Press(Add(1, 1, "Salary review (restricted)"), "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);

                // Zeta may not read it: the definition read for Midway is not reused there
                Excel.Pick(Ribbon.cmbSubscriptions, "Zeta Industries HR");
                Excel.WaitUntil(() => Excel.AddIn.Context.SelectedSubscription?.Description == "Zeta Industries HR" && Ribbon.ddCompanies.Items.Count > 1);
                // Choose is used rather than Add because an access-denied message is expected
                // instead of the parameters dialog.
                Choose(1, 5, "Salary review (restricted)");
                // Only the start of the message is checked: the formatted text with the list name
                // and "hr-main".
                Assert.StartsWith(string.Format(Resources.RES_ListAccessDenied, "Salary review (restricted)", "hr-main"), Excel.AnswerMessage());
            }
        }

        [Fact]
        public void A_list_past_30000_rows_is_cut_with_a_warning()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                Excel.Press(Add(1, 1, "Payroll movements"), "btnOK");
                // The warning is awaited with 400 passed as the wait argument, which is larger
                // than the 300 used above.
                var warning = Excel.AnswerMessage(400);
                Assert.Equal(Resources.RES_ErrMaxRowsLimit, warning);
                // A "{" in the warning would mean a format placeholder was left unfilled.
                Assert.DoesNotContain("{", warning);
                // The table is cut to exactly 30000 rows.
                Assert.Equal(30000, Excel.Ui(() => Table(sheet).Table.ListRows.Count));
            }
        }

        [Fact]
        public void An_empty_list_gives_one_blank_row_when_asked()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                var dialog = Add(1, 1, "Open vacancies");
                // Open vacancies is expected to return no rows, so this check box decides whether
                // a row is written.
                Excel.Ui(() => Excel.Find<CheckBox>(dialog, "chkFillOneRow").Checked = true);
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => sheet.ListObjects.Count == 1);
                var table = Table(sheet).Table;
                // The single row written for the empty list is blank, so its first cell reads as
                // null.
                Assert.Equal(new object[] { null }, Column(table, 1));
            }
        }
    }
}
