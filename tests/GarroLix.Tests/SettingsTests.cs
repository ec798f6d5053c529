/*
 * Drives the add-in's settings dialog, a login through a proxy, and start-up through the running
 * Excel helper. Each test checks the effects in Settings.Default, the proxy's log or the trace
 * log. Every test changes shared user settings, so each one resets them in finally, and tests that
 * move the service addresses or the culture restore those too. Control edits go through Excel.Ui,
 * while Press, AnswerMessage and WaitUntil run on the test thread so the dialog's message boxes
 * can be answered.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarroLix.Auth;
using GarroLix.Properties;
using Microsoft.Office.Tools.Ribbon;
using Xunit;

namespace GarroLix.Tests
{
    public class SettingsTests
    {
        private static RoseRibbon Ribbon => Excel.Ribbon;

        /// <summary>
        /// Clicking the ribbon button opens the dialog, and WaitFor hands back the Settings form
        /// that the click brought up.
        /// </summary>
        private static RoseRibbon.Settings OpenSettings()
        {
            Excel.Click(Ribbon.btnConfig);
            return Excel.WaitFor<RoseRibbon.Settings>();
        }

        [Fact]
        public void Settings_dialog_saves_what_it_edits_and_refuses_an_incomplete_proxy()
        {
            try
            {
                var dialog = OpenSettings();
                Excel.Ui(() =>
                {
                    Excel.Find<CheckBox>(dialog, "chkUseProxy").Checked = true;
                    // A blank server with the proxy turned on is the incomplete case, so pressing
                    // OK must show a message instead of saving.
                    Excel.Find<TextBox>(dialog, "txtProxyServer").Text = " ";
                });
                Excel.Press(dialog, "btnOK");
                Assert.Equal(Resources.RES_MsgProxyConfigIncomplete, Excel.AnswerMessage());
                Excel.Ui(() =>
                {
                    // The dialog is still visible, so the refusal kept it open for correction.
                    Assert.True(dialog.Visible);
                    Excel.Find<TextBox>(dialog, "txtProxyServer").Text = "proxy.lan";
                    Excel.Find<NumericUpDown>(dialog, "numProxyPort").Value = 3128;
                    Excel.Find<TextBox>(dialog, "txtProxyUserName").Text = "me";
                    Excel.Find<TextBox>(dialog, "txtProxyPassword").Text = "secret";
                    Excel.Find<TextBox>(dialog, "txtProxyDomain").Text = "LAN";
                    Excel.Find<TextBox>(dialog, "txtLogFile").Text = "/tmp/garrolix.log";
                    Excel.Find<CheckBox>(dialog, "chkAutoRefreshPivots").Checked = true;
                    Excel.Find<CheckBox>(dialog, "chkShowCompanyParameter").Checked = true;
                    Excel.Find<TextBox>(dialog, "txtAppVersionFilter").Text = "2024.1";
                });
                Excel.Press(dialog, "btnOK");
                Excel.WaitUntil(() => !dialog.Visible);

                // Reload reads the persisted values, so the asserts check what OK saved rather
                // than values cached in memory.
                Settings.Default.Reload();
                var saved = Settings.Default;
                Assert.Equal((true, "proxy.lan", 3128, "me", "secret", "LAN"),
                    (saved.UseProxy, saved.ProxyServer, saved.ProxyPort, saved.ProxyUserName, saved.ProxyPassword, saved.ProxyDomain));
                Assert.Equal(("/tmp/garrolix.log", true, true, "2024.1"), (saved.LogFile, saved.AutoRefreshPivots, saved.ShowCompanyParameter, saved.AppVersionFilter));

                // Cancel changes nothing
                dialog = OpenSettings();
                // Reopening the dialog shows the saved server, so the dialog loads its fields from
                // the settings.
                Excel.Ui(() => Assert.Equal("proxy.lan", Excel.Find<TextBox>(dialog, "txtProxyServer").Text));
                Excel.Ui(() => Excel.Find<CheckBox>(dialog, "chkUseProxy").Checked = false);
                Excel.Press(dialog, "btnCancel");
                Excel.WaitUntil(() => !dialog.Visible);
                // UseProxy is unchanged after the box was unchecked and the dialog cancelled.
                Assert.True(Settings.Default.UseProxy);
            }
            finally
            {
                // Reset returns the settings to their defaults, so later tests do not inherit the
                // proxy or the log file.
                Settings.Default.Reset();
            }
        }

        [Fact]
        public void With_the_proxy_on_the_next_login_goes_through_it()
        {
            // the proxy is never used for localhost, so the services are reached by another name of this machine
            var environment = AppConfiguration.Environment;
            // Writes one host into all three base-address properties of the shared configuration
            // by reflection. The finally block points them back at localhost.
            void PointAt(string host) => new[] { "AppsBaseAddress", "ProductPeopleBaseAddress", "IdentityServerBaseAddress" }
                .ToList().ForEach(p => typeof(AppConfiguration).GetProperty(p).SetValue(environment, host));
            // Counting the existing lines lets the assert search only entries written by this
            // login. STANDIN_RUN, when set, picks the folder.
            var log = Path.Combine(Environment.GetEnvironmentVariable("STANDIN_RUN") ?? "/tmp/garrolix-standins", "proxy.log");
            var before = File.ReadAllLines(log).Length;
            PointAt("standin.test");
            Settings.Default.UseProxy = true;
            Settings.Default.ProxyServer = "localhost";
            Settings.Default.ProxyPort = 3128;
            try
            {
                // Disposing straight away ends the session, since only the sign-in traffic matters
                // here.
                using (Excel.LogIn())
                {
                }
                // An HTTPS request through a proxy begins with CONNECT host:443, so this line
                // shows the login was tunnelled through localhost:3128.
                Assert.Contains(File.ReadAllLines(log).Skip(before), l => l.Contains("CONNECT standin.test:443"));
            }
            finally
            {
                PointAt("localhost");
                Settings.Default.Reset();
            }
        }

        [Fact]
        public void Start_takes_the_language_of_Excel_and_traces_to_the_log_file()
        {
            var logFile = Path.GetTempFileName();
            // CreateRibbonObjects is non-public, so reflection is used to run the start-up path
            // whose language choice and tracing are asserted below.
            var createRibbons = typeof(ThisAddIn).GetMethod("CreateRibbonObjects", BindingFlags.NonPublic | BindingFlags.Instance);
            // Sets Excel's language as the UI culture, runs start-up, disposes the ribbons it
            // creates, and returns the culture that start-up left behind.
            string Start(string excelLanguage) => Excel.Ui(() =>
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(excelLanguage);
                foreach (RibbonBase ribbon in (IRibbonExtension[])createRibbons.Invoke(Excel.AddIn, null))
                {
                    ribbon.Dispose();
                }
                return Thread.CurrentThread.CurrentUICulture.Name;
            });

            Settings.Default.LogFile = logFile;
            try
            {
                // pt-BR is narrowed to its neutral language, pt.
                Assert.Equal("pt", Start("pt-BR"));
                // FileShare.ReadWrite lets the file be read while the trace listener still has it
                // open for writing.
                using (var file = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    var lines = file.ReadToEnd();
                    Assert.Contains("Log Init.", lines);
                    Assert.Contains("Language set to pt.", lines);
                }

                // With no log file set, start-up must still choose the language.
                Settings.Default.LogFile = "";
                Assert.Equal("es", Start("es-ES"));
                // es-ES keeps es, while de-DE is expected to fall back to en.
                Assert.Equal("en", Start("de-DE"));
            }
            finally
            {
                Settings.Default.Reset();
                // Culture belongs to each thread, so the UI thread's cultures and the default for
                // new threads are all set back to en.
                Excel.Ui(() => Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en"));
                // Closing and removing the listener releases the temporary log file and stops
                // later tests from tracing into it.
                Trace.Listeners["RoseXlsAddInListener"].Close();
                Trace.Listeners.Remove("RoseXlsAddInListener");
            }
        }
    }
}
