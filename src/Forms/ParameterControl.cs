/*
 * Builds a row editor for one query parameter: a caption, a type selector and a value editor
 * picked by the parameter's data type. The selector offers Value and Formula, plus an extra
 * value-0 entry for company filters and for optional parameters that are not value lists.
 * SetControlVisibility runs after each change of type or formula and shows only the editor
 * matching the selected type. IsEmptyValue, ValueType, Value and Formula read the current
 * selection back out. Formula mode shows one of two link labels, and clicking either opens an
 * Excel input box whose result becomes the formula text.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using GarroLix.Contracts;
using GarroLix.Properties;

namespace GarroLix.Forms
{
    public partial class ParameterControl
        : UserControl
    {
        /// <summary>
        /// Must be set before CreateParameterControlType runs, because the value-list branch there
        /// reads ListItems from this property rather than from its argument.
        /// </summary>
        public ParameterInstance ParameterInstance { get; }

        /// <summary>
        /// The editor made by CreateParameterControlType; it is placed over controlPlaceholder, and
        /// its concrete type decides how Value and IsEmptyValue read it.
        /// </summary>
        private Control ValueControl { get; set; }

        /// <summary>
        /// Returns two or three options. A company filter gets a value-0 entry described as the
        /// context company. An optional parameter whose data type is not ValueListItem gets a
        /// value-0 entry described as undefined. Required parameters and optional value lists get
        /// only Value and Formula.
        /// </summary>
        private List<ValueListItem> GetComboOptions()
        {
            if (ParameterInstance == null)
            {
                return new List<ValueListItem>();
            }
            var comboOptions = new List<ValueListItem>();
            if (ParameterInstance.Type == ParameterType.CompanyFilter)
            {
                comboOptions.Add(new ValueListItem { Value = 0, Description = Resources.RES_ContextCompany});
            }
            else if (!ParameterInstance.Required)
            {
                if (ParameterInstance.DataType != AttributeDataType.ValueListItem)
                {
                    comboOptions.Add(new ValueListItem { Value = 0, Description = Resources.RES_Undefined});
                }
            }
            comboOptions.Add(new ValueListItem { Value = (int)ParamValueType.Value, Description = Resources.RES_Value});
            comboOptions.Add(new ValueListItem { Value = (int)ParamValueType.Formula, Description = Resources.RES_Formula});
            return comboOptions;
        }

        public ParameterControl(ParameterInstance parameterInstance)
        {
            InitializeComponent();
            // With the formula text cleared, the empty-reference link starts out as the visible
            // one.
            labelReference.Text = string.Empty;
            labelEmptyReference.Visible = string.IsNullOrEmpty(labelReference.Text);

            ParameterInstance = parameterInstance;
            cmbValueType.DataSource = GetComboOptions();
            cmbValueType.DisplayMember = nameof(ValueListItem.Description);
            cmbValueType.ValueMember = nameof(ValueListItem.Value);
            cmbValueType.SelectedIndexChanged += CmbValueType_SelectedIndexChanged;
            // Selects the first option: the value-0 entry when the list has one, otherwise Value.
            cmbValueType.SelectedIndex = 0;

            lblParamName.Text = parameterInstance.Caption;
            ValueControl = CreateParameterControlType(parameterInstance);
            // The editor takes over the placeholder's position and anchoring, so resizing this
            // control moves it the same way the designer laid out the placeholder.
            ValueControl.Location = controlPlaceholder.Location;
            ValueControl.Anchor = controlPlaceholder.Anchor;
            Controls.Add(ValueControl);
            SetControlVisibility();
        }

        /// <summary>
        /// True when nothing usable has been entered. Options other than Value, Formula and Null go
        /// to the default branch and count as empty. In Value mode a NumericUpDown holding 0 counts
        /// as empty, while date pickers and check boxes never do. An editor of any other type
        /// breaks out of the switch and reaches the final return true.
        /// </summary>
        public virtual bool IsEmptyValue
        {
            get
            {
                if (cmbValueType.SelectedItem is ValueListItem item)
                {
                    switch (item.Value)
                    {
                        default:
                            {
                                return true;
                            }
                        case (int)ParamValueType.Value:
                            {
                                switch (ValueControl)
                                {
                                    case TextBox tb: return string.IsNullOrWhiteSpace(tb.Text);
                                    case ComboBox cbo: return cbo.SelectedIndex == -1;
                                    case NumericUpDown nud: return nud.Value == 0;
                                    case DateTimePicker _: return false;
                                    case CheckBox _: return false;
                                }
                                break;
                            }
                        case (int)ParamValueType.Formula:
                            {
                                return string.IsNullOrEmpty(labelReference.Text);
                            }
                        case (int)ParamValueType.Null:
                            {
                                return false;
                            }
                    }
                }
                return true;
            }
        }

        public ParamValueType ValueType
        {
            get
            {
                if (cmbValueType.SelectedItem is ValueListItem item)
                {
                    return (ParamValueType)item.Value;
                }
                // With no selected item this yields -1, a number that no option in the list uses.
                return (ParamValueType)(-1);
            }
            set
            {
                // SingleOrDefault returns null when no option has this number, for example -1, or
                // the value-0 entry on a required parameter; the next check then falls back to the
                // first option.
                cmbValueType.SelectedItem = (cmbValueType.DataSource as List<ValueListItem>).SingleOrDefault(i => i.Value == (int)value);
                if (cmbValueType.SelectedIndex < 0)
                {
                    cmbValueType.SelectedIndex = 0;
                }
                // Called directly because selecting an index that is already selected raises no
                // SelectedIndexChanged.
                SetControlVisibility();
            }
        }

        /// <summary>
        /// The getter returns null unless Value is selected. The setter writes into the editor
        /// whatever type is selected, so a stored value survives a later switch back to Value.
        /// </summary>
        public object Value
        {
            get
            {
                if (cmbValueType.SelectedItem is ValueListItem item && item.Value == (int)ParamValueType.Value)
                {
                    switch (ValueControl)
                    {
                        case TextBox tb: return tb.Text;
                        case ComboBox cbo: return cbo.SelectedValue;
                        case NumericUpDown nud:
                            {
                                // Integer-like data types come back as int, and all other types
                                // come back as decimal. AutoNumber also gets a zero-decimal
                                // NumericUpDown but is not listed here, so 5 is returned as 5m
                                // rather than 5.
                                switch (ParameterInstance.DataType)
                                {
                                    case AttributeDataType.Number:
                                    case AttributeDataType.Integer:
                                    case AttributeDataType.LineNumber:
                                        return Convert.ToInt32(nud.Value);
                                    case AttributeDataType.Decimal:
                                    case AttributeDataType.Money:
                                    case AttributeDataType.Percentage:
                                    case AttributeDataType.Currency:
                                        return nud.Value;
                                    default:
                                        return nud.Value;
                                }
                            }
                        case DateTimePicker dtp: return dtp.Value;
                        case CheckBox chk: return chk.Checked;
                    }
                    throw new InvalidOperationException();
                }
                return null;
            }
            set
            {
                if (ValueControl is TextBox tbx)
                {
                    tbx.Text = Convert.ToString(value);
                }
                else if (ValueControl is ComboBox cbo)
                {
                    cbo.SelectedValue = value;
                }
                else if (ValueControl is NumericUpDown nud)
                {
                    // The result must fall within the editor's Minimum and Maximum (the Int32
                    // range), or the NumericUpDown rejects it.
                    nud.Value = (decimal)Convert.ChangeType(value, typeof(decimal));
                }
                else if (ValueControl is DateTimePicker dtp)
                {
                    dtp.Value = Convert.ToDateTime(value);
                }
                else if (ValueControl is CheckBox chk)
                {
                    chk.Checked = Convert.ToBoolean(value);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string Formula
        {
            get
            {
                return labelReference.Text;
            }
            set
            {
                labelReference.Text = value;
                SetControlVisibility();
            }
        }

        /// <summary>
        /// Shared by both link labels. A blank input or a cancelled box leaves the current formula
        /// unchanged.
        /// </summary>
        private void LabelReference_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var current = labelReference.Text;
            // The label position is relative to this control, so PointToScreen converts it to
            // screen coordinates for the input box.
            var rv = GetReference(Globals.ThisAddIn.Application, current, PointToScreen(labelReference.Location));
            if (!string.IsNullOrWhiteSpace(rv))
            {
                labelReference.Text = rv;
                SetControlVisibility();
            }
        }

        private void CmbValueType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetControlVisibility();

        }

        private void SetControlVisibility()
        {
            // A null SelectedValue converts to 0, and 0 matches neither Value nor Formula, so the
            // editor and both links are hidden.
            var vt = Convert.ToInt32(cmbValueType.SelectedValue);
            ValueControl.Enabled = vt == (int)ParamValueType.Value;
            ValueControl.Visible = vt == (int)ParamValueType.Value;
            labelReference.Enabled = vt == (int)ParamValueType.Formula;
            // In Formula mode exactly one link is visible: this one when text exists, the
            // empty-reference link otherwise. For example, Formula with text "" shows only
            // labelEmptyReference.
            labelReference.Visible = vt == (int)ParamValueType.Formula && !string.IsNullOrEmpty(labelReference.Text);
            labelEmptyReference.Visible = vt == (int)ParamValueType.Formula && string.IsNullOrEmpty(labelReference.Text);
        }

        private Control CreateParameterControlType(ParameterInstance parameterInstance)
        {
            // View and any data type not listed fall through to the TextBox at the end.
            switch (parameterInstance.DataType)
            {
                case AttributeDataType.View:
                    break;
                case AttributeDataType.AutoNumber:
                case AttributeDataType.Number:
                case AttributeDataType.Integer:
                case AttributeDataType.LineNumber:
                    // Bounds use the Int32 range, so Value's Convert.ToInt32 on these types cannot
                    // overflow.
                    return new NumericUpDown { Minimum = Int32.MinValue, Maximum = Int32.MaxValue, DecimalPlaces = 0 };
                case AttributeDataType.Decimal:
                case AttributeDataType.Money:
                case AttributeDataType.Percentage:
                case AttributeDataType.Currency:
                    return new NumericUpDown { Minimum = Int32.MinValue, Maximum = Int32.MaxValue, DecimalPlaces = 6 };
                case AttributeDataType.Boolean:
                    return new CheckBox { Text = string.Empty };
                case AttributeDataType.DateTime:
                case AttributeDataType.Date:
                    // Dates get a fixed width of 100 and the placeholder's height; time pickers
                    // keep the default size.
                    return new DateTimePicker { Format = DateTimePickerFormat.Short, Size = new Size(100, controlPlaceholder.Size.Height) };
                case AttributeDataType.Time:
                    return new DateTimePicker { Format = DateTimePickerFormat.Time };
                case AttributeDataType.ValueListItem:
                    var cbo = new ComboBox
                    {
                        DropDownStyle = ComboBoxStyle.DropDownList,
                        DisplayMember = nameof(ValueListItem.Description),
                        ValueMember = nameof(ValueListItem.Value),
                        Size = controlPlaceholder.Size,
                    };
                    // https://stackoverflow.com/questions/781706/does-a-datagridviewcombobox-cell-have-to-be-attached-to-a-form-before-it-has-an
                    // for getting dynamic layout re-layed out (Dock/Anchor) inside combobox first add it to a hidden control or form temporarily, then set the DataSource
                    Controls.Add(cbo);
                    cbo.DataSource = ParameterInstance.ListItems;
                    Controls.Remove(cbo);
                    return cbo;
            }
            return new TextBox { Size = controlPlaceholder.Size };
        }

        /// <summary>
        /// Returns the text the user typed, or null when Excel returns something other than a
        /// string, which is what happens when the box is cancelled.
        /// </summary>
        public string GetReference(Microsoft.Office.Interop.Excel.Application application, string current, Point location)
        {
            object currentValue;
            if (string.IsNullOrEmpty(current))
            {
                // Type.Missing leaves the input box without a default when there is no formula
                // yet.
                currentValue = Type.Missing;
            }
            else
            {
                currentValue = current;
            }

            var myProd = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            // The final argument 0 asks Excel for a formula input. The title is the assembly
            // product name and may be null.
            if (application.InputBox(Resources.RES_EnterFormula, myProd, currentValue, location.X, location.Y, Type.Missing, Type.Missing, 0) is string rv)
            {
                return rv;
            }
            return null;
        }
    }
}
