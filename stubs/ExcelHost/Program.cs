// Example host for the Excel/VSTO stand-in: it does Excel's part for the GarroLix add-in and no
// more: an application with one empty workbook, the stand-in Excel window, and the add-in's life
// cycle (constructor, Initialize, ribbons and their Load, Startup; Shutdown when the window closes).
using System;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Office.StandIn;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var excel = new Excel.Application();
            excel.Workbooks.Add();
            using (var window = new ExcelWindow(excel))
            {
                // Excel's window exists (and has its handle) before the add-in loads.
                GC.KeepAlive(window.Handle);
                var addIn = AddInHost.Load(excel, factory => new GarroLix.ThisAddIn(factory, null));
                window.ShowRibbons(addIn.Ribbons);
                window.FormClosed += (s, e) => AddInHost.Unload(addIn);
                Application.Run(window);
            }
        }
    }
}
