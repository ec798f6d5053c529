namespace GarroLix.Forms
{
    partial class QueryParameters
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox gbParameters;
        private System.Windows.Forms.Button btnColumns;
        private System.Windows.Forms.Label lblTopText;
        private System.Windows.Forms.CheckBox chkFillOneRow;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryParameters));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            this.btnColumns = new System.Windows.Forms.Button();
            this.lblTopText = new System.Windows.Forms.Label();
            this.chkFillOneRow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // gbParameters
            // 
            resources.ApplyResources(this.gbParameters, "gbParameters");
            this.gbParameters.Name = "gbParameters";
            this.gbParameters.TabStop = false;
            // 
            // btnColumns
            // 
            resources.ApplyResources(this.btnColumns, "btnColumns");
            this.btnColumns.Name = "btnColumns";
            this.btnColumns.UseVisualStyleBackColor = true;
            this.btnColumns.Click += new System.EventHandler(this.BtnColumns_Click);
            // 
            // lblTopText
            // 
            resources.ApplyResources(this.lblTopText, "lblTopText");
            this.lblTopText.AutoEllipsis = true;
            this.lblTopText.Name = "lblTopText";
            // 
            // chkFillOneRow
            // 
            resources.ApplyResources(this.chkFillOneRow, "chkFillOneRow");
            this.chkFillOneRow.Name = "chkFillOneRow";
            this.chkFillOneRow.UseVisualStyleBackColor = true;
            // 
            // QueryParameters
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.chkFillOneRow);
            this.Controls.Add(this.lblTopText);
            this.Controls.Add(this.btnColumns);
            this.Controls.Add(this.gbParameters);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryParameters";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
