/*
 * Dialog that shows one ParameterControl for each visible parameter of a query and preloads each
 * control with the parameter's stored type, value or formula. The form grows to fit the stacked
 * controls, or shrinks and hides the group when none are visible. When FillParameterValues is
 * called, it writes the edits, and the fill-one-row choice, back onto the same parameter objects
 * held in QueryInstance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using GarroLix.Contracts;
using GarroLix.Properties;
using GarroLix.QueryParameterEdit;

namespace GarroLix.Forms
{
    public partial class QueryParameters : Form
    {
        public QueryInstance QueryInstance { get; private set; }

        /// <summary>
        /// Pairs each created control with its parameter so FillParameterValues can copy values
        /// back without searching.
        /// </summary>
        private List<(ParameterControl Control, ParameterInstance Param)> RuntimeDefinition { get; set; }

        public QueryParameters(QueryInstance queryInstance)
        {
            InitializeComponent();
            Icon = Icon.FromHandle(Resources.contracts_fill.GetHicon());
            Text = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            // The resource text holds a format placeholder that receives the query name.
            lblTopText.Text = string.Format(lblTopText.Text, queryInstance.Name);

            QueryInstance = queryInstance;
            BuildUI();
        }

        private void BuildUI()
        {
            SuspendLayout();
            chkFillOneRow.Checked = QueryInstance.CustomProperties.FillOneRowWhenEmpty;

            RuntimeDefinition = new List<(ParameterControl Control, ParameterInstance Param)>();
            var pageCount = 0;
            // Company filters are added first and only when the setting allows, so they appear
            // above the other parameters.
            if (Settings.Default.ShowCompanyParameter)
            {
                // Display CompanyFilter parameter
                foreach (var param in QueryInstance.Parameters.Where(p => p.Type == ParameterType.CompanyFilter))
                {
                    if (CreateParameterControl(param))
                    {
                        pageCount++;
                    }
                }
            }

            // Display the other parameter than CompanyFilter
            foreach (var param in QueryInstance.Parameters.Where(p => p.Type != ParameterType.CompanyFilter))
            {
                if (CreateParameterControl(param))
                {
                    pageCount++;
                }
            }

            if (pageCount > 0)
            {
                // Grows the form by the lowest bottom edge among the group's children; a last
                // control ending at y = 180 adds 180 pixels.
                Height = Height + gbParameters.Controls.OfType<Control>().Max(c => c.Height + c.Location.Y);
            }
            else
            {
                // No visible parameters: the form gets a fixed compact height and the group box is
                // hidden.
                Height = 115;
                gbParameters.Visible = false;
            }

            ResumeLayout();
        }

        private bool CreateParameterControl(ParameterInstance parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            if (!parameter.IsVisible)
            {
                return false;
            }
            var paramControl = new ParameterControl(parameter)
            {
                Dock = DockStyle.Fill
            };
            gbParameters.Controls.Add(paramControl);
            // WinForms docks in reverse z-order, so bringing each new control to the front before
            // docking it Top places it below those added earlier.
            paramControl.BringToFront();
            paramControl.Dock = DockStyle.Top;
            // The type is set first so the matching editor is visible; only the field for that
            // type is then loaded.
            paramControl.ValueType = parameter.ValueType;
            if (parameter.ValueType == ParamValueType.Value)
            {
                paramControl.Value = parameter.Value;
            }
            else if (parameter.ValueType == ParamValueType.Formula)
            {
                paramControl.Formula = parameter.Formula;
            }
            RuntimeDefinition.Add((paramControl, parameter));

            return true;
        }

        public void FillParameterValues()
        {
            foreach (var (control, param) in RuntimeDefinition)
            {
                // Required parameters are always copied, even when empty. An optional parameter
                // left empty, such as one in Value mode with a blank TextBox, is reset to None
                // with no value or formula.
                if (param.Required || !control.IsEmptyValue)
                {
                    param.Value = control.Value;
                    param.ValueType = control.ValueType;
                    param.Formula = control.Formula;
                }
                else
                {
                    param.Value = null;
                    param.ValueType = ParamValueType.None;
                    param.Formula = null;
                }
            }
            QueryInstance.CustomProperties.FillOneRowWhenEmpty = chkFillOneRow.Checked;
        }

        private void BtnColumns_Click(object sender, EventArgs e)
        {
            using (var columnEdit = new ColumnEdit(QueryInstance))
            {
                columnEdit.ShowDialog(this);
            }
        }
    }
}
