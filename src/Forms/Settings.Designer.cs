namespace GarroLix
{
    partial class RoseRibbon
    {
        partial class Settings
        {
            private System.ComponentModel.IContainer components = null;

            private System.Windows.Forms.CheckBox chkUseProxy;
            private System.Windows.Forms.GroupBox gbProxy;
            private System.Windows.Forms.Label lblProxyServer;
            private System.Windows.Forms.TextBox txtProxyServer;
            private System.Windows.Forms.Label lblProxyPort;
            private System.Windows.Forms.NumericUpDown numProxyPort;
            private System.Windows.Forms.Label lblProxyUserName;
            private System.Windows.Forms.TextBox txtProxyUserName;
            private System.Windows.Forms.Label lblProxyPassword;
            private System.Windows.Forms.TextBox txtProxyPassword;
            private System.Windows.Forms.Label lblProxyDomain;
            private System.Windows.Forms.TextBox txtProxyDomain;
            private System.Windows.Forms.Label lblLogFile;
            private System.Windows.Forms.TextBox txtLogFile;
            private System.Windows.Forms.Label lblAppVersionFilter;
            private System.Windows.Forms.TextBox txtAppVersionFilter;
            private System.Windows.Forms.CheckBox chkAutoRefreshPivots;
            private System.Windows.Forms.CheckBox chkShowCompanyParameter;
            private System.Windows.Forms.Button btnOK;
            private System.Windows.Forms.Button btnCancel;

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.chkUseProxy = new System.Windows.Forms.CheckBox();
                this.gbProxy = new System.Windows.Forms.GroupBox();
                this.lblProxyServer = new System.Windows.Forms.Label();
                this.txtProxyServer = new System.Windows.Forms.TextBox();
                this.lblProxyPort = new System.Windows.Forms.Label();
                this.numProxyPort = new System.Windows.Forms.NumericUpDown();
                this.lblProxyUserName = new System.Windows.Forms.Label();
                this.txtProxyUserName = new System.Windows.Forms.TextBox();
                this.lblProxyPassword = new System.Windows.Forms.Label();
                this.txtProxyPassword = new System.Windows.Forms.TextBox();
                this.lblProxyDomain = new System.Windows.Forms.Label();
                this.txtProxyDomain = new System.Windows.Forms.TextBox();
                this.lblLogFile = new System.Windows.Forms.Label();
                this.txtLogFile = new System.Windows.Forms.TextBox();
                this.lblAppVersionFilter = new System.Windows.Forms.Label();
                this.txtAppVersionFilter = new System.Windows.Forms.TextBox();
                this.chkAutoRefreshPivots = new System.Windows.Forms.CheckBox();
                this.chkShowCompanyParameter = new System.Windows.Forms.CheckBox();
                this.btnOK = new System.Windows.Forms.Button();
                this.btnCancel = new System.Windows.Forms.Button();
                this.gbProxy.SuspendLayout();
                this.SuspendLayout();
                // 
                // chkUseProxy
                // 
                this.chkUseProxy.Location = new System.Drawing.Point(12, 12);
                this.chkUseProxy.Name = "chkUseProxy";
                this.chkUseProxy.Size = new System.Drawing.Size(200, 20);
                this.chkUseProxy.Text = "Use a proxy";
                this.chkUseProxy.CheckedChanged += new System.EventHandler(this.ChkUseProxy_CheckedChanged);
                // 
                // gbProxy
                // 
                this.gbProxy.Location = new System.Drawing.Point(12, 36);
                this.gbProxy.Name = "gbProxy";
                this.gbProxy.Size = new System.Drawing.Size(360, 160);
                this.gbProxy.Text = "Proxy";
                // 
                // lblProxyServer
                // 
                this.lblProxyServer.Location = new System.Drawing.Point(10, 22);
                this.lblProxyServer.Name = "lblProxyServer";
                this.lblProxyServer.Size = new System.Drawing.Size(90, 18);
                this.lblProxyServer.Text = "Server";
                // 
                // txtProxyServer
                // 
                this.txtProxyServer.Location = new System.Drawing.Point(106, 19);
                this.txtProxyServer.Name = "txtProxyServer";
                this.txtProxyServer.Size = new System.Drawing.Size(244, 20);
                // 
                // lblProxyPort
                // 
                this.lblProxyPort.Location = new System.Drawing.Point(10, 48);
                this.lblProxyPort.Name = "lblProxyPort";
                this.lblProxyPort.Size = new System.Drawing.Size(90, 18);
                this.lblProxyPort.Text = "Port";
                // 
                // numProxyPort
                // 
                this.numProxyPort.Location = new System.Drawing.Point(106, 45);
                this.numProxyPort.Name = "numProxyPort";
                this.numProxyPort.Size = new System.Drawing.Size(80, 20);
                this.numProxyPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
                // 
                // lblProxyUserName
                // 
                this.lblProxyUserName.Location = new System.Drawing.Point(10, 74);
                this.lblProxyUserName.Name = "lblProxyUserName";
                this.lblProxyUserName.Size = new System.Drawing.Size(90, 18);
                this.lblProxyUserName.Text = "User";
                // 
                // txtProxyUserName
                // 
                this.txtProxyUserName.Location = new System.Drawing.Point(106, 71);
                this.txtProxyUserName.Name = "txtProxyUserName";
                this.txtProxyUserName.Size = new System.Drawing.Size(244, 20);
                // 
                // lblProxyPassword
                // 
                this.lblProxyPassword.Location = new System.Drawing.Point(10, 100);
                this.lblProxyPassword.Name = "lblProxyPassword";
                this.lblProxyPassword.Size = new System.Drawing.Size(90, 18);
                this.lblProxyPassword.Text = "Password";
                // 
                // txtProxyPassword
                // 
                this.txtProxyPassword.Location = new System.Drawing.Point(106, 97);
                this.txtProxyPassword.Name = "txtProxyPassword";
                this.txtProxyPassword.Size = new System.Drawing.Size(244, 20);
                this.txtProxyPassword.UseSystemPasswordChar = true;
                // 
                // lblProxyDomain
                // 
                this.lblProxyDomain.Location = new System.Drawing.Point(10, 126);
                this.lblProxyDomain.Name = "lblProxyDomain";
                this.lblProxyDomain.Size = new System.Drawing.Size(90, 18);
                this.lblProxyDomain.Text = "Domain";
                // 
                // txtProxyDomain
                // 
                this.txtProxyDomain.Location = new System.Drawing.Point(106, 123);
                this.txtProxyDomain.Name = "txtProxyDomain";
                this.txtProxyDomain.Size = new System.Drawing.Size(244, 20);
                // 
                // lblLogFile
                // 
                this.lblLogFile.Location = new System.Drawing.Point(12, 209);
                this.lblLogFile.Name = "lblLogFile";
                this.lblLogFile.Size = new System.Drawing.Size(106, 18);
                this.lblLogFile.Text = "Log file";
                // 
                // txtLogFile
                // 
                this.txtLogFile.Location = new System.Drawing.Point(118, 206);
                this.txtLogFile.Name = "txtLogFile";
                this.txtLogFile.Size = new System.Drawing.Size(254, 20);
                // 
                // lblAppVersionFilter
                // 
                this.lblAppVersionFilter.Location = new System.Drawing.Point(12, 235);
                this.lblAppVersionFilter.Name = "lblAppVersionFilter";
                this.lblAppVersionFilter.Size = new System.Drawing.Size(106, 18);
                this.lblAppVersionFilter.Text = "App version filter";
                // 
                // txtAppVersionFilter
                // 
                this.txtAppVersionFilter.Location = new System.Drawing.Point(118, 232);
                this.txtAppVersionFilter.Name = "txtAppVersionFilter";
                this.txtAppVersionFilter.Size = new System.Drawing.Size(254, 20);
                // 
                // chkAutoRefreshPivots
                // 
                this.chkAutoRefreshPivots.Location = new System.Drawing.Point(12, 260);
                this.chkAutoRefreshPivots.Name = "chkAutoRefreshPivots";
                this.chkAutoRefreshPivots.Size = new System.Drawing.Size(360, 20);
                this.chkAutoRefreshPivots.Text = "Refresh the pivot tables of a refreshed list";
                // 
                // chkShowCompanyParameter
                // 
                this.chkShowCompanyParameter.Location = new System.Drawing.Point(12, 284);
                this.chkShowCompanyParameter.Name = "chkShowCompanyParameter";
                this.chkShowCompanyParameter.Size = new System.Drawing.Size(360, 20);
                this.chkShowCompanyParameter.Text = "Show the company parameter";
                // 
                // btnOK
                // 
                this.btnOK.Location = new System.Drawing.Point(216, 316);
                this.btnOK.Name = "btnOK";
                this.btnOK.Size = new System.Drawing.Size(75, 23);
                this.btnOK.Text = "OK";
                this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
                // 
                // btnCancel
                // 
                this.btnCancel.Location = new System.Drawing.Point(297, 316);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new System.Drawing.Size(75, 23);
                this.btnCancel.Text = "Cancel";
                this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.gbProxy.Controls.Add(this.lblProxyServer);
                this.gbProxy.Controls.Add(this.txtProxyServer);
                this.gbProxy.Controls.Add(this.lblProxyPort);
                this.gbProxy.Controls.Add(this.numProxyPort);
                this.gbProxy.Controls.Add(this.lblProxyUserName);
                this.gbProxy.Controls.Add(this.txtProxyUserName);
                this.gbProxy.Controls.Add(this.lblProxyPassword);
                this.gbProxy.Controls.Add(this.txtProxyPassword);
                this.gbProxy.Controls.Add(this.lblProxyDomain);
                this.gbProxy.Controls.Add(this.txtProxyDomain);
                // 
                // Settings
                // 
                this.AcceptButton = this.btnOK;
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
                this.CancelButton = this.btnCancel;
                this.ClientSize = new System.Drawing.Size(384, 351);
                this.Controls.Add(this.chkUseProxy);
                this.Controls.Add(this.gbProxy);
                this.Controls.Add(this.lblLogFile);
                this.Controls.Add(this.txtLogFile);
                this.Controls.Add(this.lblAppVersionFilter);
                this.Controls.Add(this.txtAppVersionFilter);
                this.Controls.Add(this.chkAutoRefreshPivots);
                this.Controls.Add(this.chkShowCompanyParameter);
                this.Controls.Add(this.btnOK);
                this.Controls.Add(this.btnCancel);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "Settings";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.gbProxy.ResumeLayout(false);
                this.ResumeLayout(false);
            }
        }
    }
}
