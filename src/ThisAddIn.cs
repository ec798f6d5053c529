/*
 * Drives the add-in's Excel side: it picks the UI culture before the ribbon is built, creates
 * tables from queries chosen in dialogs, and later refreshes them from the query definition stored
 * in the workbook. Each table's name carries a Guid that is also the Id of a CustomXMLPart holding
 * its serialized QueryInstance. Every refresh path reads the id back from the table name, loads
 * that part, fetches data through Context, binds it, then detaches the binding and applies custom
 * column formulas. The TableNames map remembers these tables' names so they can be written back
 * before saving or refreshing, and a save also deletes XML parts whose table is gone. The workbook
 * open and save handlers are attached in the Startup handler.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using GarroLix.Contracts;
using GarroLix.Databinding;
using GarroLix.Entities;
using GarroLix.Engines;
using GarroLix.Forms;
using GarroLix.Properties;
using GarroLix.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroLix
{
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Runs before base.CreateRibbonObjects, so the log listener and the culture set here are
        /// already in place when the ribbon objects are created.
        /// </summary>
        protected override Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects()
        {
            // Logging is enabled only when the LogFile setting is non-empty; the listener accepts
            // every event level, and AutoFlush writes each entry to the file right away.
            if (!string.IsNullOrEmpty(Settings.Default.LogFile))
            {
                Trace.Listeners.Add(new TextWriterTraceListener(Settings.Default.LogFile, "RoseXlsAddInListener") { Filter = new EventTypeFilter(SourceLevels.All) });
                Trace.AutoFlush = true;
                Trace.TraceInformation("Log Init.");
                Trace.Flush();
            }

            try
            {
                // Turns Excel's UI language id into a culture, e.g. 1046 gives pt-BR and 1036
                // gives fr-FR; the Application host item is fetched directly here rather than
                // through the Application field.
                var cultInfo = new CultureInfo((int)GetHostItem<Excel.Application>(typeof(Excel.Application), "Application").LanguageSettings.get_LanguageID(Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI));
                // Reduces the culture to a neutral one: pt-BR becomes pt, es-MX becomes es, and
                // any other language, such as fr-FR, falls back to en.
                switch (cultInfo.TwoLetterISOLanguageName)
                {
                    case "pt":
                        cultInfo = new CultureInfo("pt");
                        break;

                    case "es":
                        cultInfo = new CultureInfo("es");
                        break;

                    default:
                        cultInfo = new CultureInfo("en");
                        break;
                }

                // Sets the default UI culture for threads created later, plus both cultures of the
                // current thread, so resource lookups and formatting follow the chosen language.
                CultureInfo.DefaultThreadCurrentUICulture = cultInfo;
                if (cultInfo != null)
                {
                    Thread.CurrentThread.CurrentUICulture = cultInfo;
                    Thread.CurrentThread.CurrentCulture = cultInfo;
                    Trace.TraceInformation(string.Concat("Language set to ", cultInfo.Name, "."));
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a language id CultureInfo does not accept, is only logged;
                // the ribbon is still created with the current cultures.
                Trace.TraceError("Error trying to set language set to excel language: {0}'", ex);
            }

            return base.CreateRibbonObjects();
        }

        internal RoseRibbon Ribbon { get; set; }

        /// <summary>
        /// Product name from the assembly's AssemblyProductAttribute, used as the message box
        /// caption; null when the attribute is absent.
        /// </summary>
        private readonly string Title = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        /// <summary>
        /// Shared source of query items, companies, the selected company and the async data calls
        /// used by every list operation below.
        /// </summary>
        internal Context Context { get; } = new Context();

        /// <summary>
        /// Per open workbook, maps each table created or found by this add-in to the name it had
        /// when recorded; RestoreTableNames writes these names back so the id embedded in a name
        /// survives a user rename.
        /// </summary>
        private readonly Dictionary<Excel.Workbook, Dictionary<Excel.ListObject, string>> TableNames = new Dictionary<Excel.Workbook, Dictionary<Excel.ListObject, string>>();
        /// <summary>
        /// On every workbook open, drops entries for workbooks no longer in Application.Workbooks,
        /// then records the tracked tables of the workbook just opened.
        /// </summary>
        private void Application_WorkbookOpen(Excel.Workbook wb)
        {
            // forget tables of workbooks that are no longer open
            foreach (var item in TableNames.ToList())
            {
                if (!Application.Workbooks.Cast<Excel.Workbook>().Any(w => w == item.Key))
                    TableNames.Remove(item.Key);
            }

            PersistTableNames(wb);
        }

        /// <summary>
        /// Recorded names are restored before saving, so the saved table names, and the ids inside
        /// them, match the stored XML parts.
        /// </summary>
        private void Application_WorkbookBeforeSave(Excel.Workbook wb, bool saveAsUI, ref bool cancel)
        {
            RestoreTableNames(wb);

            // forget tables of workbooks that are no longer open
            foreach (var item in TableNames.ToList())
            {
                if (!Application.Workbooks.Cast<Excel.Workbook>().Any(w => w == item.Key))
                    TableNames.Remove(item.Key);
            }

            // cleanup orphan xmlparts
            var parts = wb.CustomXMLParts.SelectByNamespace(Constants.XmlNameSpace);
            // Collects the ids of all tables whose names carry one, then deletes each part in the
            // add-in namespace whose Id parses as a Guid missing from that list; parts with an
            // unparsable Id are kept. For example, after a table is deleted, its part matches no
            // table and is removed.
            if (parts.Count > 0)
            {
                var tables = new List<Guid>();
                foreach (Excel.Worksheet worksheet in wb.Worksheets)
                {
                    foreach (Excel.ListObject lo in Globals.Factory.GetVstoObject(worksheet).ListObjects)
                    {
                        // A Guid.Empty result is treated as a table without an id and is skipped.
                        var id = Helpers.GetIdFromListName(lo.Name);
                        if (!Guid.Empty.Equals(id))
                        {
                            tables.Add(id);
                        }
                    }
                }

                foreach (CustomXMLPart item in parts)
                {
                    if (Guid.TryParse(item.Id, out Guid id) && !tables.Contains(id))
                        item.Delete();
                }
            }
        }

        /// <summary>
        /// Writes each recorded name back to its table; a failure on one table is logged and the
        /// rest are still processed. A workbook without entries is left alone.
        /// </summary>
        private void RestoreTableNames(Excel.Workbook wb)
        {
            // restore list table names
            if (TableNames.TryGetValue(wb, out Dictionary<Excel.ListObject, string> dic))
            {
                foreach (var item in dic)
                {
                    try
                    {
                        item.Key.Name = item.Value;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Error while restoring table names: {0}.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Records a table only when its name yields a non-empty id and a CustomXMLPart with that
        /// id exists. The id is formatted in braces and upper case to match the part Id, and the
        /// workbook's entry is created on the first match.
        /// </summary>
        private void PersistTableNames(Excel.Workbook wb)
        {
            // keep existing list table names
            foreach (Excel.Worksheet worksheet in wb.Worksheets)
            {
                foreach (Excel.ListObject lo in worksheet.ListObjects)
                {
                    var id = Helpers.GetIdFromListName(lo.Name);
                    if (!Guid.Empty.Equals(id) && wb.CustomXMLParts.SelectByID(id.ToString("B").ToUpper()) != null)
                    {
                        if (!TableNames.TryGetValue(wb, out Dictionary<Excel.ListObject, string> dic))
                        {
                            dic = new Dictionary<Excel.ListObject, string>();
                            TableNames.Add(wb, dic);
                        }
                        dic.Add(lo, lo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a table at the active cell. The user picks a query source, its definition is
        /// loaded, parameters are filled in a dialog, data is read, and the definition is stored as
        /// an XML part whose Id becomes the table's identity. Cancelling either dialog leaves the
        /// workbook untouched, and nothing happens without an active cell.
        /// </summary>
        public void AddNewList(out bool wasLimited)
        {
            wasLimited = false;
            Excel.Workbook wb = Application.ActiveWorkbook;
            Microsoft.Office.Tools.Excel.Worksheet worksheet = Globals.Factory.GetVstoObject(wb.ActiveSheet as Excel._Worksheet);
            Excel.Range range = Application.ActiveCell;
            if (range != null)
            {

                QueryItem sourceData = null;
                // chose data source
                using (var sourceSelector = new SelectSourceList(Context.QueryItems))
                {
                    if (sourceSelector.ShowDialog(new RoseRibbon.ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd)) != System.Windows.Forms.DialogResult.OK)
                        return;

                    // here we have a valid query spec from user
                    sourceData = sourceSelector.Source;
                }

                // Loads the list definition for the chosen source; Helpers.RunSync runs the async
                // call and returns its result to this synchronous method.
                var instance = Helpers.RunSync(() => Context.GetListInfoAsync(sourceData));

                // show params to be filled
                using (var form = new QueryParameters(instance))
                {
                    if (form.ShowDialog(new RoseRibbon.ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd)) != System.Windows.Forms.DialogResult.OK)
                        return;

                    // here we have a valid query spec from user
                    form.FillParameterValues();
                }

                // read data from web
                var database = ReadData(instance);

                // The part is added before the table so its generated Id can be copied into
                // instance.Id; only then is the list name built from the instance. Later refreshes
                // find the part by reading the id back from that name.
                var xmlPart = wb.CustomXMLParts.Add(instance.ToXml());
                instance.Id = Guid.Parse(xmlPart.Id);

                var listName = Helpers.CreateListNameByDataInfo(instance);

                // Binds the data to a new list object at the active cell. Disconnect then detaches
                // the data source, so the cells keep the values as ordinary table content before
                // formulas are applied.
                var list = worksheet.Controls.AddListObject(range, listName);
                list.AutoSetDataBoundColumnHeaders = true;
                list.DataSource = database;

                list.Disconnect();
                ApplyFormulas(list, instance);

                wasLimited = database.Limited;

                // track list name changes to keep list identification
                if (!TableNames.TryGetValue(wb, out Dictionary<Excel.ListObject, string> dic))
                {
                    // The first tracked table in a workbook creates its entry; the new table's
                    // current name is then recorded for later restoration.
                    dic = new Dictionary<Excel.ListObject, string>();
                    TableNames.Add(wb, dic);
                }
                dic.Add(list.InnerObject, list.Name);
            }
        }

        /// <summary>
        /// Fetches data for a query. If the selected company is the all-company entry and the
        /// company parameter takes its value from context, one request is made per real company;
        /// the first result becomes the returned object and later results append their Data.
        /// Otherwise a single request uses the selected company. Returns null if the all-company
        /// branch finds no other company.
        /// </summary>
        private JsonDataSource ReadData(QueryInstance instance)
        {
            JsonDataSource database = null;
            var companyParam = instance.Parameters.GetCompanyParameter();
            if (Context.SelectedCompany.IsAllCompany && companyParam != null && companyParam.ValueType == ParamValueType.ContextParameter)
            {
                // requested for all available companies
                foreach (var item in Context.Companies)
                {
                    if (!item.IsAllCompany)
                    {
                        var paramValues = ParamBuilder.BuildParamData(item, instance, Globals.ThisAddIn.Application);
                        // Parameter values are rebuilt for each company, so each request carries
                        // that company's value.
                        var partial = Helpers.RunSync(() => Context.GetDataAsync(instance, paramValues, null));

                        if (database == null)
                        {
                            database = partial;
                        }
                        else if (partial.Data != null)
                        {
                            // A partial result with null Data adds nothing.
                            database.AppendData(partial.Data);
                        }
                    }
                }
            }
            else
            {
                // get company param
                var paramValues = ParamBuilder.BuildParamData(Context.SelectedCompany, instance, Globals.ThisAddIn.Application);

                database = Helpers.RunSync(() => Context.GetDataAsync(instance, paramValues, null));
            }

            return database;
        }

        /// <summary>
        /// Refreshes the table under the active cell. It throws when there is no active cell, when
        /// the cell is outside a table, when the workbook cannot be found, or when the table name
        /// holds no id. A missing XML part or an unreadable definition ends it silently with
        /// wasLimited false.
        /// </summary>
        internal void RefreshSelectedList(bool showParamEditor, out bool wasLimited)
        {
            Excel.Range range = Application.ActiveCell;
            wasLimited = false;
            if (range == null)
            {
                throw new InvalidOperationException(Resources.RES_ErrorNoSelection);
            }

            var lo = range.ListObject ?? throw new InvalidOperationException(Resources.RES_InvalidSelection);
            var wb = range.Worksheet.Parent as Excel.Workbook ?? throw new Exception(Resources.RES_FindSelectedWorkbook);

            // restore native list table name if renamed by user
            RestoreTableNames(wb);

            // Read after RestoreTableNames, so a renamed table yields the id from its recorded
            // name.
            var id = Helpers.GetIdFromListName(lo.Name);
            if (Guid.Empty.Equals(id))
            {
                throw new Exception(Resources.RES_BindError);
            }

            if (!Guid.Empty.Equals(id))
            {
                var xmlPart = wb.CustomXMLParts.SelectByID(id.ToString("B").ToUpper());
                if (xmlPart != null)
                {
                    var dataInfo = QueryInstance.FromXmlString(xmlPart.XML);
                    if (dataInfo != null)
                    {
                        RefreshList(showParamEditor, lo, dataInfo, xmlPart, out wasLimited);
                    }
                }
            }
        }

        /// <summary>
        /// Common refresh step. With showParamEditor, the parameter dialog is shown first, and
        /// cancelling returns false; otherwise the stored parameters are reused. Returns true once
        /// data has been bound.
        /// </summary>
        private bool RefreshList(bool showParamEditor, Excel.ListObject nativeListObject,
            QueryInstance dataInfo, CustomXMLPart part, out bool wasLimited)
        {
            wasLimited = false;

            var dataDefinition = dataInfo;

            if (showParamEditor)
            {
                // force refresh of query definition
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
                {
                    // Holding left Ctrl and left Alt while refreshing reloads the query definition
                    // through Context before the dialog opens.
                    dataDefinition = Helpers.RunSync(() => Context.RefreshQueryDefinitionAsync(dataDefinition));
                }

                using (var form = new QueryParameters(dataDefinition))
                {
                    if (form.ShowDialog(new RoseRibbon.ExcelWindow(Globals.ThisAddIn.Application.ActiveWindow.Hwnd)) != System.Windows.Forms.DialogResult.OK)
                        return false;

                    // here we have a valid query spec from user
                    form.FillParameterValues();
                }

                // update xml definition in document
                if (part != null)
                {
                    // rootNodes is a deferred query, so each FirstOrDefault below enumerates the
                    // child nodes as they stand after the previous delete and append. Each of the
                    // Parameters, Columns and CustomProperties nodes is removed and replaced by a
                    // fresh subtree serialized from dataInfo.
                    var rootNodes = part.DocumentElement.ChildNodes.OfType<CustomXMLNode>();
                    rootNodes.FirstOrDefault(item => item.BaseName == "Parameters")?.Delete();
                    part.DocumentElement.AppendChildSubtree(dataInfo.ParametersToXml());
                    rootNodes.FirstOrDefault(item => item.BaseName == "Columns")?.Delete();
                    part.DocumentElement.AppendChildSubtree(dataInfo.ColumnsToXml());
                    rootNodes.FirstOrDefault(item => item.BaseName == "CustomProperties")?.Delete();
                    part.DocumentElement.AppendChildSubtree(dataInfo.CustomPropertiesToXml());
                }
            }

            // fetch and bind data
            Application.StatusBar = string.Format(Resources.RES_ToolUpdatingInfo, dataInfo.Name);
            // The status bar shows the query name during the fetch and is cleared in finally, even
            // when reading or binding fails.
            try
            {
                // A null result, as from an all-company request with no other company, becomes an
                // exception with a readable message.
                var database = ReadData(dataDefinition) ?? throw new Exception(Resources.RES_ErrorGettingData);
                wasLimited = database.Limited;
                var listObject = Globals.Factory.GetVstoObject(nativeListObject);
                listObject.AutoSetDataBoundColumnHeaders = true;
                // The existing table is rebound to the new data and disconnected again, so the
                // custom formulas have to be reapplied afterwards.
                listObject.SetDataBinding(database);
                listObject.Disconnect();
                ApplyFormulas(listObject, dataDefinition);

                // Pivot refresh runs only when the AutoRefreshPivots setting is on.
                if (Settings.Default.AutoRefreshPivots)
                {
                    RefreshDependentPivots(nativeListObject);
                }
            }
            finally
            {
                Application.StatusBar = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Refreshes every pivot table in the list's workbook that draws on this list, matched by
        /// its name. An error on one pivot is logged without stopping the loop, and any other error
        /// is logged and swallowed, so a pivot problem never fails the list refresh.
        /// </summary>
        private void RefreshDependentPivots(Excel.ListObject nativeListObject)
        {
            string listName = nativeListObject.Name;
            try
            {
                if (nativeListObject.Parent is Excel.Worksheet ws)
                {
                    if (ws.Parent is Excel.Workbook wb)
                    {
                        foreach (Excel.Worksheet pws in wb.Worksheets)
                        {
                            if (pws.PivotTables() is Excel.PivotTables pvts)
                            {
                                foreach (Excel.PivotTable pivot in pvts)
                                {
                                    try
                                    {
                                        // When MDX is a string, the pivot is refreshed if that
                                        // text contains the list name, and the SourceData test is
                                        // skipped. If reading MDX fails or gives no string,
                                        // SourceData is checked instead.
                                        if (pivot.MDX is string mdxsource)
                                        {
                                            if (mdxsource.Contains(listName))
                                            {
                                                pivot.RefreshTable();
                                            }
                                            continue;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Trace.TraceError("Error refreshing pivot table for list '{0}' via MDX.", listName);
                                    }
                                    try
                                    {
                                        if (pivot.SourceData is string source)
                                        {
                                            // SourceData must equal the list name exactly; a
                                            // source given as a cell range address does not match.
                                            if (string.Equals(source, listName))
                                            {
                                                pivot.RefreshTable();
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        Trace.TraceError("Error refreshing pivot table for list '{0}' via SourceData.", listName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error refreshing pivot table for list '{0}': {1}.", listName, ex);
            }
        }

        /// <summary>
        /// Writes each visible custom column's formula into its data body. idx counts visible
        /// columns only, starting at 1, so the table's columns are taken to be the visible query
        /// columns in order. With A visible, B hidden, and C visible and custom with formula
        /// SUM(x), C gets idx 2 and formula =SUM(x).
        /// </summary>
        private void ApplyFormulas(Microsoft.Office.Tools.Excel.ListObject listObject, QueryInstance instance)
        {
            // apply eventual formulas
            int idx = 0;
            foreach (ColumnInstance ci in instance.Columns)
            {
                if (ci.IsVisible)
                {
                    ++idx;
                    if (ci.IsCustom && !string.IsNullOrWhiteSpace(ci.Formula))
                    {
                        string formula = ci.Formula.Trim();
                        if (!formula.StartsWith("="))
                        {
                            formula = "=" + formula;
                        }
                        try
                        {
                            // Formula is tried first. If Excel rejects it, FormulaLocal is tried,
                            // which takes the formula in the user's locale syntax, such as ; as
                            // the argument separator.
                            listObject.ListColumns[idx].DataBodyRange.Formula = formula;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            try
                            {
                                listObject.ListColumns[idx].DataBodyRange.FormulaLocal = formula;
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                                // Indicate broken formula
                                foreach (Excel.ListRow r in listObject.ListRows)
                                {
                                    // Only the first data row's cell in that column gets the
                                    // marker text: the loop exits after one row, or at once if the
                                    // cell is null.
                                    Excel.Range cell = r.Range[1, idx] as Excel.Range;
                                    if (cell == null)
                                        break;
                                    cell.Value = "Invalid formula";
                                    break;

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every table in the active workbook without parameter dialogs. The sheet is
        /// activated before each of its tables is refreshed, and the originally active sheet is
        /// activated again at the end. A warning box appears for each list whose data was limited.
        /// Errors do not stop the loop: a single error is rethrown as is, and several are wrapped
        /// in an AggregateException.
        /// </summary>
        internal void RefreshAllLists()
        {
            Excel.Workbook wb = Application.ActiveWorkbook ?? throw new InvalidOperationException(Resources.RES_NoWorkbookSelected);

            // restore native list table name if renamed by user
            RestoreTableNames(wb);

            List<Exception> exceptions = new List<Exception>();
            Excel.Worksheet currentSheet = wb.ActiveSheet as Excel.Worksheet;
            foreach (Excel.Worksheet worksheet in wb.Worksheets)
            {
                foreach (Excel.ListObject lo in Globals.Factory.GetVstoObject(worksheet).ListObjects)
                {
                    worksheet.Activate();
                    try
                    {
                        RefreshListObject(lo, wb, false, out bool wasLimited, out string query);
                        if (wasLimited)
                        {
                            System.Windows.Forms.MessageBox.Show(
                                string.Format(Resources.RES_ErrMaxRowsLimit, query),
                                Title, System.Windows.Forms.MessageBoxButtons.OK,
                                System.Windows.Forms.MessageBoxIcon.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(ex);
                    }
                }
            }

            if (currentSheet != null)
                currentSheet.Activate();

            if (exceptions.Any())
            {
                if (exceptions.Count == 1)
                    throw exceptions[0];

                throw new AggregateException(Resources.RES_ErrorRefreshingLists, exceptions);
            }
        }

        /// <summary>
        /// Refreshes one table from its stored definition. Returns false when the name has no id,
        /// no matching part exists, or the definition cannot be read; query receives the
        /// definition's name for the caller's warning. Failures are rethrown wrapped with the query
        /// name, and null is passed for the part, so the stored XML is not updated here.
        /// </summary>
        private bool RefreshListObject(Excel.ListObject lo, Excel.Workbook wb, bool editParams, out bool wasLimited, out string query)
        {
            var id = Helpers.GetIdFromListName(lo.Name);

            wasLimited = false;
            query = null;
            if (!Guid.Empty.Equals(id))
            {
                var xmlPart = wb.CustomXMLParts.SelectByID(id.ToString("B").ToUpper());
                if (xmlPart != null)
                {
                    var dataInfo = QueryInstance.FromXmlString(xmlPart.XML);
                    if (dataInfo != null)
                    {
                        try
                        {
                            query = dataInfo.Name;
                            return RefreshList(editParams, lo, dataInfo, null, out wasLimited);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format(Resources.RES_ErrorRefreshList, dataInfo.Name, ex.Message), ex);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Hooks the workbook events that keep TableNames current and remove stale XML parts on
        /// save.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            Application.WorkbookOpen += Application_WorkbookOpen;
            Application.WorkbookBeforeSave += Application_WorkbookBeforeSave;
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        #region VSTO generated code

        /// <summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        private void InternalStartup()
        {
            // Called from FinishInitialization before OnStartup, so these handlers are attached
            // before the Startup event is raised.
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        #endregion VSTO generated code
    }
}
