namespace GarroLix
{
    partial class RoseRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RoseRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoseRibbon));
            this.RoseTab = this.Factory.CreateRibbonTab();
            this.Login = this.Factory.CreateRibbonGroup();
            this.btnLogin = this.Factory.CreateRibbonButton();
            this.btnLogout = this.Factory.CreateRibbonButton();
            this.btnConfig = this.Factory.CreateRibbonButton();
            this.btnHelp = this.Factory.CreateRibbonButton();
            this.groupContext = this.Factory.CreateRibbonGroup();
            this.cmbSubscriptions = this.Factory.CreateRibbonDropDown();
            this.ddCompanies = this.Factory.CreateRibbonDropDown();
            this.groupDataAccess = this.Factory.CreateRibbonGroup();
            this.btnAdicionar = this.Factory.CreateRibbonButton();
            this.btnRefresh = this.Factory.CreateRibbonButton();
            this.btnRefreshWithParams = this.Factory.CreateRibbonButton();
            this.btnRefreshTudo = this.Factory.CreateRibbonButton();
            this.RoseTab.SuspendLayout();
            this.Login.SuspendLayout();
            this.groupContext.SuspendLayout();
            this.groupDataAccess.SuspendLayout();
            this.SuspendLayout();
            // 
            // RoseTab
            // 
            this.RoseTab.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.RoseTab.Groups.Add(this.Login);
            this.RoseTab.Groups.Add(this.groupContext);
            this.RoseTab.Groups.Add(this.groupDataAccess);
            resources.ApplyResources(this.RoseTab, "RoseTab");
            this.RoseTab.Name = "RoseTab";
            // 
            // Login
            // 
            this.Login.Items.Add(this.btnLogin);
            this.Login.Items.Add(this.btnLogout);
            this.Login.Items.Add(this.btnConfig);
            this.Login.Items.Add(this.btnHelp);
            resources.ApplyResources(this.Login, "Login");
            this.Login.Name = "Login";
            // 
            // btnLogin
            // 
            this.btnLogin.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.btnLogin.Image = global::GarroLix.Properties.Resources.login;
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.ShowImage = true;
            this.btnLogin.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnLogin_Click);
            // 
            // btnLogout
            // 
            this.btnLogout.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnLogout, "btnLogout");
            this.btnLogout.Image = global::GarroLix.Properties.Resources.logout;
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.ShowImage = true;
            this.btnLogout.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnLogout_Click);
            // 
            // btnConfig
            // 
            this.btnConfig.Image = global::GarroLix.Properties.Resources.settings;
            resources.ApplyResources(this.btnConfig, "btnConfig");
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Position = this.Factory.RibbonPosition.AfterOfficeId("btnLogout");
            this.btnConfig.ShowImage = true;
            this.btnConfig.ShowLabel = false;
            this.btnConfig.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnConfig_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Image = global::GarroLix.Properties.Resources.help_circle;
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Position = this.Factory.RibbonPosition.AfterOfficeId("btnConfig");
            this.btnHelp.ShowImage = true;
            this.btnHelp.ShowLabel = false;
            this.btnHelp.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnHelp_Click);
            // 
            // groupContext
            // 
            this.groupContext.Items.Add(this.cmbSubscriptions);
            this.groupContext.Items.Add(this.ddCompanies);
            resources.ApplyResources(this.groupContext, "groupContext");
            this.groupContext.Name = "groupContext";
            // 
            // cmbSubscriptions
            // 
            resources.ApplyResources(this.cmbSubscriptions, "cmbSubscriptions");
            this.cmbSubscriptions.Image = global::GarroLix.Properties.Resources.layers;
            this.cmbSubscriptions.Name = "cmbSubscriptions";
            this.cmbSubscriptions.ShowImage = true;
            this.cmbSubscriptions.ShowItemImage = false;
            this.cmbSubscriptions.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.CmbSubscriptions_SelectionChanged);
            // 
            // ddCompanies
            // 
            resources.ApplyResources(this.ddCompanies, "ddCompanies");
            this.ddCompanies.Image = global::GarroLix.Properties.Resources.domain;
            this.ddCompanies.Name = "ddCompanies";
            this.ddCompanies.ShowImage = true;
            this.ddCompanies.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.DdCompanies_SelectionChanged);
            // 
            // groupDataAccess
            // 
            this.groupDataAccess.Items.Add(this.btnAdicionar);
            this.groupDataAccess.Items.Add(this.btnRefresh);
            this.groupDataAccess.Items.Add(this.btnRefreshWithParams);
            this.groupDataAccess.Items.Add(this.btnRefreshTudo);
            resources.ApplyResources(this.groupDataAccess, "groupDataAccess");
            this.groupDataAccess.Name = "groupDataAccess";
            // 
            // btnAdicionar
            // 
            this.btnAdicionar.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnAdicionar, "btnAdicionar");
            this.btnAdicionar.Image = global::GarroLix.Properties.Resources.add_box;
            this.btnAdicionar.Name = "btnAdicionar";
            this.btnAdicionar.ShowImage = true;
            this.btnAdicionar.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnAdicionar_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Image = global::GarroLix.Properties.Resources.refresh;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ShowImage = true;
            this.btnRefresh.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnRefresh_Click);
            // 
            // btnRefreshWithParams
            // 
            this.btnRefreshWithParams.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnRefreshWithParams, "btnRefreshWithParams");
            this.btnRefreshWithParams.Image = global::GarroLix.Properties.Resources.contracts_fill;
            this.btnRefreshWithParams.Name = "btnRefreshWithParams";
            this.btnRefreshWithParams.ShowImage = true;
            this.btnRefreshWithParams.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnRefresh_Click);
            // 
            // btnRefreshTudo
            // 
            this.btnRefreshTudo.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            resources.ApplyResources(this.btnRefreshTudo, "btnRefreshTudo");
            this.btnRefreshTudo.Image = global::GarroLix.Properties.Resources.processing;
            this.btnRefreshTudo.Name = "btnRefreshTudo";
            this.btnRefreshTudo.ShowImage = true;
            this.btnRefreshTudo.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.BtnRefreshTudo_Click);
            // 
            // RoseRibbon
            // 
            this.Name = "RoseRibbon";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.RoseTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.RoseRibbon_Load);
            this.RoseTab.ResumeLayout(false);
            this.RoseTab.PerformLayout();
            this.Login.ResumeLayout(false);
            this.Login.PerformLayout();
            this.groupContext.ResumeLayout(false);
            this.groupContext.PerformLayout();
            this.groupDataAccess.ResumeLayout(false);
            this.groupDataAccess.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab RoseTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup Login;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLogin;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAdicionar;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown ddCompanies;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown cmbSubscriptions;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRefresh;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRefreshWithParams;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnRefreshTudo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnConfig;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupDataAccess;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLogout;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupContext;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnHelp;
    }

    partial class ThisRibbonCollection
    {
        internal RoseRibbon RoseRibbon
        {
            get { return this.GetRibbon<RoseRibbon>(); }
        }
    }
}
