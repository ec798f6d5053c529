/*
 * A dialog that copies the user settings into its controls and enables the proxy fields only while
 * the proxy box is checked. On OK it checks the proxy entries, writes every field back and saves.
 * Cancel closes without writing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using GarroLix.Properties;

namespace GarroLix
{
    public partial class RoseRibbon
    {
        /// <summary>
        /// The settings dialog of the gear button. It is nested in the ribbon so that its name
        /// doesn't hide Properties.Settings from the files that read Settings.Default.
        /// </summary>
        internal partial class Settings : Form
        {
            public Settings()
            {
                InitializeComponent();
                Icon = Icon.FromHandle(Resources.settings.GetHicon());
                Text = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;

                var settings = Properties.Settings.Default;
                chkUseProxy.Checked = settings.UseProxy;
                txtProxyServer.Text = settings.ProxyServer;
                // The spin box throws if Value is outside 0 to 65535, so a stored port outside
                // that range stops the dialog from opening.
                numProxyPort.Value = settings.ProxyPort;
                txtProxyUserName.Text = settings.ProxyUserName;
                txtProxyPassword.Text = settings.ProxyPassword;
                txtProxyDomain.Text = settings.ProxyDomain;
                txtLogFile.Text = settings.LogFile;
                chkAutoRefreshPivots.Checked = settings.AutoRefreshPivots;
                chkShowCompanyParameter.Checked = settings.ShowCompanyParameter;
                txtAppVersionFilter.Text = settings.AppVersionFilter;
                // CheckedChanged is raised only when the value changes, so an unchecked setting
                // would leave the group's state unset without this call.
                ChkUseProxy_CheckedChanged(this, EventArgs.Empty);
            }

            private void ChkUseProxy_CheckedChanged(object sender, EventArgs e)
            {
                gbProxy.Enabled = chkUseProxy.Checked;
            }

            private void BtnOK_Click(object sender, EventArgs e)
            {
                // With a proxy chosen, a blank server or a port of 0 shows a warning and returns
                // without setting DialogResult, so the dialog stays open. With the box unchecked
                // these fields go unchecked and are saved as typed.
                if (chkUseProxy.Checked && (string.IsNullOrWhiteSpace(txtProxyServer.Text) || numProxyPort.Value <= 0))
                {
                    MessageBox.Show(this, Resources.RES_MsgProxyConfigIncomplete, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var settings = Properties.Settings.Default;
                settings.UseProxy = chkUseProxy.Checked;
                settings.ProxyServer = txtProxyServer.Text.Trim();
                settings.ProxyPort = (int)numProxyPort.Value;
                settings.ProxyUserName = txtProxyUserName.Text;
                settings.ProxyPassword = txtProxyPassword.Text;
                settings.ProxyDomain = txtProxyDomain.Text;
                settings.LogFile = txtLogFile.Text.Trim();
                settings.AutoRefreshPivots = chkAutoRefreshPivots.Checked;
                settings.ShowCompanyParameter = chkShowCompanyParameter.Checked;
                settings.AppVersionFilter = txtAppVersionFilter.Text.Trim();
                settings.Save();

                DialogResult = DialogResult.OK;
            }
        }
    }
}
