// Test helper: runs the stand-in Excel window with the add-in loaded, as stubs/ExcelHost does, on
// one UI thread shared by all tests (the add-in's Globals allow one add-in a process), and lets a
// test act on it the way a user would: click, wait for a dialog, answer it.
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Office.StandIn;
using Xunit;
using XL = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroLix.Tests
{
    internal static class Excel
    {
        public static XL.Application App { get; private set; }

        public static ThisAddIn AddIn { get; private set; }

        public static ExcelWindow Window { get; private set; }

        public static RoseRibbon Ribbon => Globals.Ribbons.RoseRibbon;

        static Excel()
        {
            Properties.Settings.Default.Token = null;
            var ready = new ManualResetEventSlim();
            Exception error = null;
            XL.Application app = null;
            ExcelWindow window = null;
            ThisAddIn addIn = null;
            var ui = new Thread(() =>
            {
                try
                {
                    app = new XL.Application();
                    app.Workbooks.Add();
                    window = new ExcelWindow(app);
                    GC.KeepAlive(window.Handle);
                    addIn = AddInHost.Load(app, factory => new ThisAddIn(factory, null));
                    window.ShowRibbons(addIn.Ribbons);
                    window.Shown += (s, e) => ready.Set();
                    Application.Run(window);
                }
                catch (Exception ex)
                {
                    error = ex;
                    ready.Set();
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(ready.Wait(TimeSpan.FromSeconds(60)), "the stand-in Excel window did not start");
            Assert.Null(error);
            (App, Window, AddIn) = (app, window, addIn);
        }

        public static T Ui<T>(Func<T> func) => (T)Window.Invoke(func);

        public static void Ui(Action action) => Window.Invoke(action);

        /// <summary>Clicks as a user does: the click runs on the UI thread while the test goes on.</summary>
        public static void Click(Microsoft.Office.Tools.Ribbon.RibbonButton button) => Window.BeginInvoke(new Action(button.PerformClick));

        /// <summary>Adds a sheet to the active workbook and makes it the active one.</summary>
        public static XL.Worksheet NewSheet() => Ui(() =>
        {
            var sheet = (XL.Worksheet)App.ActiveWorkbook.Worksheets.Add();
            sheet.Activate();
            return sheet;
        });

        public static XL.Range Cell(int row, int column) => (XL.Range)((XL.Worksheet)App.ActiveSheet).Cells[row, column];

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>Clicks a button of a dialog.</summary>
        public static void Press(Form form, string button) => Window.BeginInvoke(new Action(() => Find<Button>(form, button).PerformClick()));

        /// <summary>Picks a drop-down item by its label as a user does.</summary>
        public static void Pick(Microsoft.Office.Tools.Ribbon.RibbonDropDown dropDown, string label) =>
            Window.BeginInvoke(new Action(() => dropDown.Select(dropDown.Items.First(i => i.Label == label))));

        /// <summary>Logs in with the Login button (device flow or saved token) and waits for the companies;
        /// disposing it logs out.</summary>
        public static IDisposable LogIn()
        {
            Click(Ribbon.btnLogin);
            WaitUntil(() => Ribbon.ddCompanies.Items.Count > 1 && AddIn.Context.QueryItems.Any());
            return new LogOut();
        }

        private sealed class LogOut : IDisposable
        {
            public void Dispose() => Ui(() =>
            {
                if (Ribbon.btnLogout.Enabled)
                {
                    Ribbon.btnLogout.PerformClick();
                }
            });
        }

        /// <summary>Waits for a message box, closes it as its OK button does and returns its text.</summary>
        public static string AnswerMessage(int seconds = 60)
        {
            var box = WaitFor<Form>(f => f.GetType().Name == "MessageBoxForm", seconds);
            return Ui(() =>
            {
                box.DialogResult = DialogResult.OK;
                return MessageText(box);
            });
        }

        /// <summary>Waits for an open form of type T (a dialog or a message box) and returns it.</summary>
        public static T WaitFor<T>(Func<T, bool> match = null, int seconds = 60) where T : Form
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                var form = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))));
                if (form != null)
                {
                    return form;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("no " + typeof(T).Name + " was shown; open: " + OpenForms());
        }

        private static string OpenForms() => Ui(() => string.Join(", ",
            Application.OpenForms.OfType<Form>().Select(f => f.GetType().Name + " '" + f.Text + "' " + MessageText(f))));

        /// <summary>The text of a message box (Mono's MessageBoxForm keeps it in a field).</summary>
        public static string MessageText(Form messageBox) =>
            messageBox.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(messageBox) as string;

        /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
        public static void WaitUntil(Func<bool> condition, int seconds = 120)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!Ui(condition))
            {
                Assert.True(DateTime.Now < until, "timed out; open: " + OpenForms());
                Thread.Sleep(100);
            }
        }
    }
}
