/*
 * End-to-end tests of the ribbon's refresh commands on tables the add-in creates, plus unit checks
 * of list names and RunSync. A table's definition lives in a workbook custom XML part whose ID is
 * the GUID carried in the table's name. Part finds that part and Definition parses it. Rewrite
 * replaces one child element, so a test can change the stored definition behind the add-in. Tests
 * log in, add the Employees query, change cells, the definition or a dialog, click a refresh
 * button, and wait for the result before asserting.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarroLix.Contracts;
using GarroLix.Forms;
using GarroLix.Properties;
using GarroLix.QueryParameterEdit;
using GarroLix.Utilities;
using Microsoft.Office.Core;
using System.Windows.Input;
using Xunit;
using XL = Microsoft.Office.Interop.Excel;

namespace GarroLix.Tests
{
    public class RefreshTests
    {
        private static RoseRibbon Ribbon => Excel.Ribbon;

        /// <summary>
        /// Accepts the Add dialog with OK, waits until the cell belongs to a ListObject, and
        /// returns that ListObject.
        /// </summary>
        private static XL.ListObject AddEmployees(int row, int column)
        {
            Excel.Press(AddTests.Add(row, column, "Employees"), "btnOK");
            Excel.WaitUntil(() => Excel.Cell(row, column).ListObject != null);
            return Excel.Ui(() => Excel.Cell(row, column).ListObject);
        }

        /// <summary>
        /// The part is looked up by the table's GUID, formatted with braces and upper-cased.
        /// </summary>
        private static CustomXMLPart Part(XL.ListObject table) =>
            Excel.Ui(() => Excel.App.ActiveWorkbook.CustomXMLParts.SelectByID(Helpers.GetIdFromListName(table.Name).ToString("B").ToUpper()));

        private static QueryInstance Definition(CustomXMLPart part) => Excel.Ui(() => QueryInstance.FromXmlString(part.XML));

        /// <summary>Replaces a child element of the stored definition, as another add-in version could have written it.</summary>
        private static void Rewrite(CustomXMLPart part, string element, string xml) => Excel.Ui(() =>
        {
            // Single requires the element to appear exactly once. Deleting it before appending
            // keeps exactly one copy.
            part.DocumentElement.ChildNodes.OfType<CustomXMLNode>().Single(n => n.BaseName == element).Delete();
            part.DocumentElement.AppendChildSubtree(xml);
        });

        /// <summary>
        /// Only visible columns of the stored definition count, in their order. Adding one to
        /// FindIndex's zero-based result gives the column number passed to AddTests.Column, and a
        /// missing name gives 0.
        /// </summary>
        private static object[] Column(XL.ListObject table, string name) =>
            AddTests.Column(table, Definition(Part(table)).Columns.Where(c => c.IsVisible).ToList().FindIndex(c => c.Name == name) + 1).ToArray();

        [Fact]
        public void Refresh_reads_the_selected_table_again_restores_its_name_and_refreshes_its_pivots()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                var table = AddEmployees(2, 2);
                var name = Excel.Ui(() => table.Name);
                // A pivot built on the table by its original name records how often it is
                // refreshed.
                var pivot = Excel.Ui(() => ((XL.PivotTables)sheet.PivotTables()).Add(name));
                Excel.Ui(() =>
                {
                    // An edited cell, a renamed table and a selected cell inside the table (C5)
                    // set up what the refresh must undo.
                    Excel.Cell(3, 2).Value = "edited";
                    table.Name = "Mine";
                    Excel.Cell(5, 3).Select();
                });
                // AutoRefreshPivots is on only around the click and reset in finally, so other
                // tests run with it off.
                Settings.Default.AutoRefreshPivots = true;
                try
                {
                    Excel.Click(Ribbon.btnRefresh);
                    Excel.WaitUntil(() => pivot.RefreshCount == 1);
                }
                finally
                {
                    Settings.Default.AutoRefreshPivots = false;
                }

                Excel.Ui(() =>
                {
                    Assert.Equal(name, table.Name);
                    Assert.NotEqual("edited", Excel.Cell(3, 2).Value);
                    // All 1250 rows are read back, and the pivot refreshed once over all of them.
                    Assert.Equal(1250, table.ListRows.Count);
                    Assert.Equal((1, 1250), (pivot.RefreshCount, pivot.SourceRowCount));
                });
            }
        }

        [Fact]
        public void Refresh_refuses_a_cell_outside_a_table_and_a_table_that_isnt_the_add_ins()
        {
            using (Excel.LogIn())
            {
                var sheet = Excel.NewSheet();
                // A1 of a new sheet lies outside every table.
                Excel.Ui(() => Excel.Cell(1, 1).Select());
                Excel.Click(Ribbon.btnRefresh);
                Assert.Equal(Resources.RES_InvalidSelection, Excel.AnswerMessage());

                Excel.Ui(() =>
                {
                    // A ListObject added directly has no add-in definition, so refresh with
                    // parameters reports a bind error.
                    Globals.Factory.GetVstoObject(sheet).Controls.AddListObject(Excel.Cell(5, 5), "NotTheAddIns");
                    Excel.Cell(5, 5).Select();
                });
                Excel.Click(Ribbon.btnRefreshWithParams);
                Assert.Equal(Resources.RES_BindError, Excel.AnswerMessage());
            }
        }

        [Fact]
        public void Refresh_with_parameters_opens_them_filled_and_writes_them_back_for_the_next_refresh()
        {
            using (Excel.LogIn())
            {
                Excel.NewSheet();
                var table = AddEmployees(2, 2);
                var part = Part(table);
                // The stored FillOneRowWhenEmpty is kept so the test can flip it and check that
                // the change is written back.
                var fillOneRow = Definition(part).CustomProperties.FillOneRowWhenEmpty;
                Excel.Ui(() => Excel.Cell(4, 3).Select());
                Excel.Click(Ribbon.btnRefreshWithParams);
                var dialog = Excel.WaitFor<QueryParameters>();
                var department = AddTests.ParameterControls(dialog).Single(c => c.ParameterInstance.Name == "Department");
                Excel.Ui(() =>
                {
                    // Department opens filled with its stored 0 before being set to 3.
                    Assert.Equal(0, department.Value);
                    department.Value = 3;
                    Excel.Find<CheckBox>(dialog, "chkFillOneRow").Checked = !fillOneRow;
                });
                // The columns dialog opens on top of the parameters dialog and is closed with OK
                // before the parameters dialog's own OK.
                Excel.Press(dialog, "btnColumns");
                var edit = Excel.WaitFor<ColumnEdit>();
                Excel.Ui(() => AddTests.EditedColumns(edit).Single(c => c.Name == "Name").IsVisible = false);
                Excel.Press(edit, "btnOK");
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => !dialog.Visible);

                // After OK the part holds the new Department value, the flipped option and the
                // hidden Name column.
                var definition = Definition(part);
                Assert.Equal(3, Convert.ToInt32(definition.Parameters.Single(p => p.Name == "Department").Value));
                Assert.Equal(!fillOneRow, definition.CustomProperties.FillOneRowWhenEmpty);
                Assert.False(definition.Columns.Single(c => c.Name == "Name").IsVisible);

                // a plain refresh reads the definition written back
                Excel.Ui(() => Excel.Cell(3, 2).Value = "edited");
                Excel.Click(Ribbon.btnRefresh);
                Excel.WaitUntil(() => !"edited".Equals(Excel.Cell(3, 2).Value));
                Assert.All(Column(table, "Department"), v => Assert.Equal(3.0, v));
                Assert.DoesNotContain("Name", Excel.Ui(() => Enumerable.Range(2, 8).Select(c => Excel.Cell(2, c).Value).ToList()));
            }
        }
    
        [Fact]
        public void With_Ctrl_Alt_the_definition_is_read_again_keeping_values_dropping_vanished_and_hiding_new_columns()
        {
            using (Excel.LogIn())
            {
                Excel.NewSheet();
                var table = AddEmployees(2, 2);
                var part = Part(table);
                var stored = Definition(part);
                // The stored definition loses Salary, gains a column named Gone, and gives
                // MinSalary the fixed value 5000. Then Columns and Parameters are written back
                // into the part.
                stored.Columns.Remove(stored.Columns.Single(c => c.Name == "Salary"));
                stored.Columns.Add(new ColumnInstance { Name = "Gone", Caption = "Gone", IsVisible = true });
                var salary = stored.Parameters.Single(p => p.Name == "MinSalary");
                (salary.ValueType, salary.Value) = (ParamValueType.Value, 5000);
                Rewrite(part, "Columns", stored.ColumnsToXml());
                Rewrite(part, "Parameters", stored.ParametersToXml());
                Excel.Ui(() => Excel.Cell(3, 2).Select());

                QueryParameters dialog;
                // Ctrl and Alt are held only until the parameters dialog is open, so they are down
                // during the click that reads the definition again.
                using (Keyboard.Hold(Key.LeftCtrl, Key.LeftAlt))
                {
                    Excel.Click(Ribbon.btnRefreshWithParams);
                    dialog = Excel.WaitFor<QueryParameters>();
                }
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => !dialog.Visible);

                var definition = Definition(part);
                // Reading it again drops Gone, brings Salary back hidden, and keeps the stored
                // 5000 for MinSalary.
                Assert.DoesNotContain(definition.Columns, c => c.Name == "Gone");
                Assert.False(definition.Columns.Single(c => c.Name == "Salary").IsVisible);
                Assert.Equal(5000, Convert.ToInt32(definition.Parameters.Single(p => p.Name == "MinSalary").Value));
            }
        }

        [Fact]
        public void Refresh_all_reads_every_add_in_table_of_every_sheet_and_reports_the_failures()
        {
            using (Excel.LogIn())
            {
                // a workbook of its own: refresh all reads every table of the active workbook
                Excel.Ui(() => Excel.App.Workbooks.Add());
                var first = Excel.NewSheet();
                var a = AddEmployees(2, 2);
                var second = Excel.NewSheet();
                var b = AddEmployees(2, 2);
                Excel.Ui(() =>
                {
                    // The edited cells on both sheets show which tables were read. The first sheet
                    // is made active so the test can check it is still active afterwards.
                    Globals.Factory.GetVstoObject(second).Controls.AddListObject(Excel.Cell(2, 12), "Plain");
                    ((XL.Range)first.Cells[3, 2]).Value = "edited";
                    ((XL.Range)second.Cells[3, 2]).Value = "edited";
                    first.Activate();
                });
                Excel.Click(Ribbon.btnRefreshTudo);
                // The test waits on the second sheet's cell, then checks both sheets.
                Excel.WaitUntil(() => !"edited".Equals(((XL.Range)second.Cells[3, 2]).Value));
                Excel.Ui(() =>
                {
                    Assert.NotEqual("edited", ((XL.Range)first.Cells[3, 2]).Value);
                    Assert.NotEqual("edited", ((XL.Range)second.Cells[3, 2]).Value);
                    Assert.Same(first, Excel.App.ActiveSheet);
                });

                // one failure is shown alone, several together
                var name = Definition(Part(a)).Name;
                // A ServiceName of nosuch makes this table's refresh fail. The lone message starts
                // with RES_ErrorRefreshList filled with the definition's name.
                Rewrite(Part(a), "ServiceName", $"<ServiceName xmlns=\"{Constants.XmlNameSpace}\">nosuch</ServiceName>");
                Excel.Click(Ribbon.btnRefreshTudo);
                var one = Excel.AnswerMessage();
                Assert.StartsWith(string.Format(Resources.RES_ErrorRefreshList, name, ""), one);
                Rewrite(Part(b), "ServiceName", $"<ServiceName xmlns=\"{Constants.XmlNameSpace}\">nosuch</ServiceName>");
                Excel.Click(Ribbon.btnRefreshTudo);
                // With both tables failing, one box shows both texts, each followed by a new line.
                // The two texts match because both tables hold the same query.
                Assert.Equal(one + Environment.NewLine + one + Environment.NewLine, Excel.AnswerMessage());
            }
        }

        [Fact]
        public void Saving_an_opened_workbook_restores_renamed_tables_and_deletes_orphan_parts()
        {
            // a workbook saved in an earlier session: one add-in table and its definition part
            var workbook = Excel.Ui(() => Excel.App.Workbooks.Add());
            // Builds a workbook with one custom XML part tied to a table, whose name is made from
            // the part's ID, and one part that no table names. The workbook is then closed and
            // reopened.
            var (table, part, orphan) = Excel.Ui(() =>
            {
                var kept = workbook.CustomXMLParts.Add($"<Node xmlns=\"{Constants.XmlNameSpace}\" />");
                var name = Helpers.CreateListNameByDataInfo(new QueryInstance { Id = Guid.Parse(kept.Id) });
                var list = Globals.Factory.GetVstoObject((XL.Worksheet)workbook.ActiveSheet).Controls.AddListObject(Excel.Cell(1, 1), name);
                var gone = workbook.CustomXMLParts.Add($"<Node xmlns=\"{Constants.XmlNameSpace}\" />");
                workbook.Close();
                Excel.App.Workbooks.Open(workbook.Name);
                return (list.InnerObject, kept, gone);
            });
            var original = Excel.Ui(() => table.Name);

            Excel.Ui(() =>
            {
                // Saving is expected to restore the renamed table's ID-carrying name, keep the
                // linked part and delete the part no table names.
                table.Name = "Mine";
                workbook.Save();
                Assert.Equal(original, table.Name);
                Assert.NotNull(workbook.CustomXMLParts.SelectByID(part.Id));
                Assert.Null(workbook.CustomXMLParts.SelectByID(orphan.Id));
            });
        }

        [Fact]
        public void List_names_carry_the_definition_id()
        {
            var id = Guid.NewGuid();
            // The ID round-trips through the list name. A name without the prefix, or with a
            // non-GUID after it, gives Guid.Empty, and null throws ArgumentNullException.
            Assert.Equal(id, Helpers.GetIdFromListName(Helpers.CreateListNameByDataInfo(new QueryInstance { Id = id })));
            Assert.Equal(Guid.Empty, Helpers.GetIdFromListName("Table1"));
            Assert.Equal(Guid.Empty, Helpers.GetIdFromListName(Constants.DataTablePrefix + "not-an-id"));
            Assert.Throws<ArgumentNullException>(() => Helpers.GetIdFromListName(null));
        }

        [Fact]
        public void A_failed_run_gives_its_error_and_leaves_the_threads_context_as_it_was()
        {
            var context = SynchronizationContext.Current;
            // RunSync surfaces the delegate's exception inside an AggregateException. The thread's
            // SynchronizationContext is the same afterwards, even though the run failed.
            var error = Assert.Throws<AggregateException>(() => Helpers.RunSync<int>(() => throw new InvalidOperationException("failed")));
            Assert.Equal("failed", error.InnerException.Message);
            Assert.Same(context, SynchronizationContext.Current);
        }
    }
}
