/*
 * Modal form that shows the user code and, once shown, runs the supplied polling function with the
 * device authorization reply and a cancellation token tied to the form's closing. A returned token
 * sets DialogResult to OK, a null result sets Cancel, and an exception shows a warning box and
 * sets Abort. Setting DialogResult closes the modal form, and the caller then reads TokenResponse.
 */
using GarroLix.Properties;
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GarroLix.Auth
{
    partial class WaitDialog : Form
    {
        readonly Func<HttpClient, DeviceAuthorizationResponse, CancellationToken, Task<TokenResponse>> CheckFunction;

        public WaitDialog()
        {
            InitializeComponent();
        }

        HttpClient Client { get; }

        DeviceAuthorizationResponse DeviceAuthorizationResponse { get; }

        CancellationToken CancelToken { get; set; }

        public TokenResponse TokenResponse { get; set; }

        public WaitDialog(Func<HttpClient, DeviceAuthorizationResponse, CancellationToken, Task<TokenResponse>> checkFunction, HttpClient client,
             DeviceAuthorizationResponse deviceAuthorizationResponse)
        {
            InitializeComponent();
            this.Icon = System.Drawing.Icon.FromHandle(Resources.login.GetHicon());
            // If the assembly has no product attribute, the ?. gives null and the title starts
            // with " - ".
            this.Text = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttribute<System.Reflection.AssemblyProductAttribute>()?.Product + " - " + this.Text;
            CheckFunction = checkFunction;
            // The label's resource text is a format string whose {0} receives the user code.
            lblText.Text = string.Format(lblText.Text, deviceAuthorizationResponse.UserCode);
            Client = client;
            DeviceAuthorizationResponse = deviceAuthorizationResponse;
            var cancelSource = new CancellationTokenSource();
            CancelToken = cancelSource.Token;
            // Closing the form, including through the Cancel button, cancels the token that the
            // running poll checks.
            FormClosed += (s, e) => cancelSource.Cancel();
        }

        private async void WaitDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                TokenResponse = await CheckFunction.Invoke(Client, DeviceAuthorizationResponse, CancelToken);
                if (TokenResponse != null)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    this.DialogResult = DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.RES_ErrorGettingPermission, ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.Abort;
            }
        }
    }
}
