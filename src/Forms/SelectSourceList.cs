/*
 * A modal picker that lists a query item collection and returns the chosen item through Source; OK
 * is enabled only while an item is selected.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using GarroLix.Entities;
using GarroLix.Properties;

namespace GarroLix.Forms
{
    public partial class SelectSourceList : Form
    {
        public QueryItem Source => lstSources.SelectedItem as QueryItem;

        public SelectSourceList(QueryItemCollection queryItems)
        {
            InitializeComponent();
            Icon = Icon.FromHandle(Resources.add_box.GetHicon());
            Text = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            lstSources.DataSource = queryItems;
            // Binding the data source selects the first item, so the selection is cleared and the
            // handler is run by hand so that OK starts disabled.
            lstSources.SelectedIndex = -1;
            LstSources_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void LstSources_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = Source != null;
        }

        private void LstSources_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with nothing selected does nothing, so it cannot return OK without a
            // Source.
            if (Source != null)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
