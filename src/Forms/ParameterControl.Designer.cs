namespace GarroLix.Forms
{
    partial class ParameterControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.LinkLabel labelReference;
        private System.Windows.Forms.ComboBox cmbValueType;
        private System.Windows.Forms.Label lblParamName;
        private System.Windows.Forms.Panel controlPlaceholder;
        private System.Windows.Forms.LinkLabel labelEmptyReference;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterControl));
            this.labelReference = new System.Windows.Forms.LinkLabel();
            this.cmbValueType = new System.Windows.Forms.ComboBox();
            this.lblParamName = new System.Windows.Forms.Label();
            this.controlPlaceholder = new System.Windows.Forms.Panel();
            this.labelEmptyReference = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // labelReference
            // 
            resources.ApplyResources(this.labelReference, "labelReference");
            this.labelReference.Name = "labelReference";
            this.labelReference.TabStop = true;
            this.labelReference.VisitedLinkColor = System.Drawing.Color.Blue;
            this.labelReference.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LabelReference_LinkClicked);
            // 
            // cmbValueType
            // 
            this.cmbValueType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbValueType.FormattingEnabled = true;
            this.cmbValueType.Items.AddRange(new object[] {
            resources.GetString("cmbValueType.Items"),
            resources.GetString("cmbValueType.Items1"),
            resources.GetString("cmbValueType.Items2")});
            resources.ApplyResources(this.cmbValueType, "cmbValueType");
            this.cmbValueType.Name = "cmbValueType";
            // 
            // lblParamName
            // 
            resources.ApplyResources(this.lblParamName, "lblParamName");
            this.lblParamName.Name = "lblParamName";
            // 
            // controlPlaceholder
            // 
            resources.ApplyResources(this.controlPlaceholder, "controlPlaceholder");
            this.controlPlaceholder.Name = "controlPlaceholder";
            // 
            // labelEmptyReference
            // 
            resources.ApplyResources(this.labelEmptyReference, "labelEmptyReference");
            this.labelEmptyReference.Name = "labelEmptyReference";
            this.labelEmptyReference.TabStop = true;
            this.labelEmptyReference.VisitedLinkColor = System.Drawing.Color.Blue;
            this.labelEmptyReference.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LabelReference_LinkClicked);
            // 
            // ParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelEmptyReference);
            this.Controls.Add(this.labelReference);
            this.Controls.Add(this.cmbValueType);
            this.Controls.Add(this.lblParamName);
            this.Controls.Add(this.controlPlaceholder);
            this.Name = "ParameterControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
