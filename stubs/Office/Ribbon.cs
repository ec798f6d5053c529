// Stand-in for VSTO's ribbon (Microsoft.Office.Tools.Ribbon): ribbons, tabs, groups, buttons and
// drop-downs, each backed by a real Windows Forms control (TabPage, GroupBox, Button, ComboBox)
// that the stand-in Excel window shows. As in Office, an exception thrown by a ribbon handler is
// traced and does not end the program. PerformClick and Select act as a user's click or pick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) => Control = control;

        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs { }

    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }

        public string OfficeId { get; set; }
    }

    /// <summary>Where Office places a control next to a built-in one (the stand-in keeps item order).</summary>
    public sealed class RibbonPosition
    {
        internal RibbonPosition(string relation, string officeId)
        {
            Relation = relation;
            OfficeId = officeId;
        }

        public string Relation { get; }

        public string OfficeId { get; }
    }

    public sealed class RibbonPositionBuilder
    {
        internal RibbonPositionBuilder() { }

        public RibbonPosition AfterOfficeId(string officeId) => new RibbonPosition("After", officeId);

        public RibbonPosition BeforeOfficeId(string officeId) => new RibbonPosition("Before", officeId);
    }

    public interface IRibbonExtension { }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();

        internal RibbonFactory() { }

        public RibbonPositionBuilder RibbonPosition { get; } = new RibbonPositionBuilder();

        public RibbonTab CreateRibbonTab() => new RibbonTab();

        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();

        public RibbonButton CreateRibbonButton() => new RibbonButton();

        public RibbonDropDown CreateRibbonDropDown() => new RibbonDropDown();

        public RibbonDropDownItem CreateRibbonDropDownItem() => new RibbonDropDownItem();
    }

    /// <summary>The add-in's ribbons (Globals.Ribbons): each one as created by the add-in base.</summary>
    public abstract class RibbonCollectionBase : IEnumerable<RibbonBase>
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory) => this.factory = factory;

        protected T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();

        public IEnumerator<RibbonBase> GetEnumerator() => factory.Ribbons.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class RibbonBase : Component, IRibbonExtension
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory ?? throw new ArgumentNullException(nameof(factory));
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }

        public IList<RibbonTab> Tabs { get; } = new RibbonList<RibbonTab>(null);

        public string Name { get; set; }

        public string RibbonType { get; set; }

        public event RibbonUIEventHandler Load;

        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout = true) { }

        public void PerformLayout() { }

        internal void OnLoad() => RibbonComponent.Safely("Load of " + Name, () => Load?.Invoke(this, new RibbonUIEventArgs()));
    }

    public abstract class RibbonComponent
    {
        private static ToolTip tips;

        public string Name { get; set; }

        public object Tag { get; set; }

        /// <summary>Layout is immediate in the stand-in: these do nothing.</summary>
        public void SuspendLayout() { }

        public void ResumeLayout(bool performLayout = true) { }

        public void PerformLayout() { }

        internal static ToolTip Tips => tips ?? (tips = new ToolTip());

        /// <summary>Runs a ribbon handler; like Office, an exception is traced, not thrown on.</summary>
        internal static void Safely(string what, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Trace.TraceError("Ribbon: {0} failed: {1}", what, ex);
            }
        }
    }

    public sealed class RibbonTab : RibbonComponent
    {
        private readonly TabPage page = new TabPage();
        private readonly FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private string label;

        internal RibbonTab()
        {
            Groups = new RibbonList<RibbonGroup>(() =>
            {
                flow.Controls.Clear();
                flow.Controls.AddRange(Groups.Select(g => (Control)g.WinFormsControl).ToArray());
            });
            page.Controls.Add(flow);
        }

        public string Label
        {
            get => label;
            set => page.Text = label = value;
        }

        public RibbonControlId ControlId { get; } = new RibbonControlId();

        public IList<RibbonGroup> Groups { get; }

        public TabPage WinFormsControl => page;
    }

    public sealed class RibbonGroup : RibbonComponent
    {
        private readonly GroupBox box = new GroupBox { Height = 108, Margin = new Padding(2, 2, 2, 0) };
        private readonly FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private string label;

        internal RibbonGroup()
        {
            Items = new RibbonList<RibbonControl>(Relayout);
            box.Controls.Add(flow);
        }

        public string Label
        {
            get => label;
            set
            {
                box.Text = label = value;
                Fit();
            }
        }

        public IList<RibbonControl> Items { get; }

        public GroupBox WinFormsControl => box;

        /// <summary>Large items side by side; regular ones stacked three to a column.</summary>
        internal void Relayout()
        {
            var old = flow.Controls.OfType<FlowLayoutPanel>().ToList();
            flow.Controls.Clear();
            FlowLayoutPanel column = null;
            foreach (var item in Items)
            {
                item.Owner = this;
                if (item.IsLarge)
                {
                    flow.Controls.Add(item.Host);
                    column = null;
                    continue;
                }
                if (column == null || column.Controls.Count == 3)
                {
                    column = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Margin = Padding.Empty };
                    flow.Controls.Add(column);
                }
                column.Controls.Add(item.Host);
            }
            old.ForEach(panel => panel.Dispose());
            Fit();
        }

        internal void Fit()
        {
            int content = flow.Controls.Cast<Control>().Sum(c => c.GetPreferredSize(Size.Empty).Width + c.Margin.Horizontal);
            box.Width = Math.Max(content + 12, TextRenderer.MeasureText(label ?? string.Empty, box.Font).Width + 16);
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        private bool enabled = true;
        private string label, screenTip, superTip;
        internal RibbonGroup Owner;

        public bool Enabled
        {
            get => enabled;
            set => Changed(enabled = value);
        }

        public string Label
        {
            get => label;
            set => Changed(label = value);
        }

        public string ScreenTip
        {
            get => screenTip;
            set => Changed(screenTip = value);
        }

        public string SuperTip
        {
            get => superTip;
            set => Changed(superTip = value);
        }

        /// <summary>Stand-in only: the Windows Forms control a user clicks (Button, ComboBox).</summary>
        public abstract Control WinFormsControl { get; }

        internal virtual Control Host => WinFormsControl;

        internal virtual bool IsLarge => false;

        internal abstract void Apply();

        internal void Changed<T>(T _)
        {
            Apply();
            WinFormsControl.Enabled = enabled;
            Tips.SetToolTip(WinFormsControl, string.Join(Environment.NewLine,
                new[] { screenTip ?? label, superTip }.Where(s => !string.IsNullOrEmpty(s))));
            Owner?.Fit();
        }
    }

    public sealed class RibbonButton : RibbonControl
    {
        private readonly Button button = new Button { FlatStyle = FlatStyle.Flat, AutoSize = true, Margin = new Padding(1) };
        private RibbonControlSize controlSize;
        private Image image, shown;
        private bool showImage, showLabel = true;

        internal RibbonButton()
        {
            button.FlatAppearance.BorderColor = Color.Silver;
            button.Click += (s, e) => PerformClick();
            Changed(0);
        }

        public RibbonControlSize ControlSize
        {
            get => controlSize;
            set
            {
                controlSize = value;
                Changed(0);
                Owner?.Relayout();
            }
        }

        public Image Image
        {
            get => image;
            set => Changed(image = value);
        }

        public bool ShowImage
        {
            get => showImage;
            set => Changed(showImage = value);
        }

        public bool ShowLabel
        {
            get => showLabel;
            set => Changed(showLabel = value);
        }

        public RibbonPosition Position { get; set; }

        public event RibbonControlEventHandler Click;

        public override Control WinFormsControl => button;

        internal override bool IsLarge => controlSize == RibbonControlSize.RibbonControlSizeLarge;

        /// <summary>Stand-in only: clicks the button as a user does (refused while it is disabled).</summary>
        public void PerformClick()
        {
            if (!Enabled)
                throw new InvalidOperationException($"The ribbon button '{Name}' is disabled.");
            Safely("Click of " + Name, () => Click?.Invoke(this, new RibbonControlEventArgs(this)));
        }

        internal override void Apply()
        {
            int side = IsLarge ? 32 : 16;
            if (showImage && image != null && (shown == null || shown.Width != side || shown.Tag != image))
                shown = new Bitmap(image, side, side) { Tag = image };
            button.Image = showImage && image != null ? shown : null;
            button.Text = showLabel ? Label : string.Empty;
            button.TextImageRelation = IsLarge ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            button.MinimumSize = IsLarge ? new Size(52, 70) : new Size(26, 26);
        }
    }

    public sealed class RibbonDropDown : RibbonControl
    {
        private readonly ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        private readonly Label caption = new Label { AutoSize = true, Margin = new Padding(3, 6, 3, 0) };
        private readonly PictureBox picture = new PictureBox { Size = new Size(16, 16), SizeMode = PictureBoxSizeMode.StretchImage, Margin = new Padding(3, 5, 0, 0) };
        private readonly FlowLayoutPanel host = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(1) };
        private RibbonDropDownItem selected;
        private Image image;
        private bool showImage, showLabel = true, syncing;

        internal RibbonDropDown()
        {
            Items = new RibbonList<RibbonDropDownItem>(() => Sync());
            host.Controls.AddRange(new Control[] { picture, caption, combo });
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!syncing && combo.SelectedItem != selected)
                    Select(combo.SelectedItem as RibbonDropDownItem);
            };
            Changed(0);
        }

        public IList<RibbonDropDownItem> Items { get; }

        /// <summary>Set by code, it raises no event (as in Office).</summary>
        public RibbonDropDownItem SelectedItem
        {
            get => selected;
            set
            {
                if (value != null && !Items.Contains(value))
                    throw new ArgumentException("The item is not in this drop-down.", nameof(value));
                selected = value;
                Sync();
            }
        }

        public Image Image
        {
            get => image;
            set => Changed(image = value);
        }

        public bool ShowImage
        {
            get => showImage;
            set => Changed(showImage = value);
        }

        public bool ShowLabel
        {
            get => showLabel;
            set => Changed(showLabel = value);
        }

        public bool ShowItemImage { get; set; }

        public event RibbonControlEventHandler SelectionChanged;

        public override Control WinFormsControl => combo;

        internal override Control Host => host;

        /// <summary>Stand-in only: picks the item as a user does, raising SelectionChanged (refused while disabled).</summary>
        public void Select(RibbonDropDownItem item)
        {
            if (!Enabled)
                throw new InvalidOperationException($"The ribbon drop-down '{Name}' is disabled.");
            SelectedItem = item;
            Safely("SelectionChanged of " + Name, () => SelectionChanged?.Invoke(this, new RibbonControlEventArgs(this)));
        }

        /// <summary>Shows the items and the selection in the combo box (rebuilt when they changed).</summary>
        internal void Sync(bool labelsChanged = false)
        {
            foreach (var item in Items)
                item.Owner = this;
            if (selected != null && !Items.Contains(selected))
                selected = null;
            syncing = true;
            try
            {
                if (labelsChanged || !combo.Items.Cast<object>().SequenceEqual(Items))
                {
                    combo.BeginUpdate();
                    combo.Items.Clear();
                    combo.Items.AddRange(Items.Cast<object>().ToArray());
                    combo.EndUpdate();
                }
                int index = selected == null ? -1 : Items.IndexOf(selected);
                if (combo.SelectedIndex != index)
                    combo.SelectedIndex = index;
            }
            finally
            {
                syncing = false;
            }
        }

        internal override void Apply()
        {
            picture.Image = image;
            picture.Visible = showImage && image != null;
            caption.Text = Label;
            caption.Visible = showLabel && !string.IsNullOrEmpty(Label);
            caption.Enabled = Enabled;
        }
    }

    public sealed class RibbonDropDownItem : RibbonComponent
    {
        private string label;
        internal RibbonDropDown Owner;

        internal RibbonDropDownItem() { }

        public string Label
        {
            get => label;
            set
            {
                label = value;
                Owner?.Sync(true);
            }
        }

        public string ScreenTip { get; set; }

        public override string ToString() => label ?? string.Empty;
    }

    /// <summary>A list that tells its owner when it changes.</summary>
    internal sealed class RibbonList<T> : Collection<T>
    {
        private readonly Action changed;

        public RibbonList(Action changed) => this.changed = changed;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            changed?.Invoke();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed?.Invoke();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed?.Invoke();
        }
    }
}
