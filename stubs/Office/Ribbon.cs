// Stand-in for VSTO's ribbon (Microsoft.Office.Tools.Ribbon): ribbons, tabs, groups, buttons and
// drop-downs, each backed by a real Windows Forms control (TabPage, GroupBox, Button, ComboBox)
// that the stand-in Excel window shows. As in Office, an exception thrown by a ribbon handler is
// traced and does not end the program. PerformClick and Select act as a user's click or pick.
using System;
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
        /// <summary>
        /// Only the id type is kept; VSTO's RibbonControlId also carries OfficeId, which names the
        /// built-in tab. Nothing here reads ControlIdType either.
        /// </summary>
        public RibbonControlIdType ControlIdType { get; set; }
    }

    /// <summary>Where Office places a control next to a built-in one (the stand-in keeps the item order).</summary>
    public sealed class RibbonPosition
    {
        internal RibbonPosition(string officeId) => OfficeId = officeId;

        public string OfficeId { get; }
    }

    public sealed class RibbonPositionBuilder
    {
        internal RibbonPositionBuilder() { }

        public RibbonPosition AfterOfficeId(string officeId) => new RibbonPosition(officeId);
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

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory factory;

        protected RibbonCollectionBase(RibbonFactory factory) => this.factory = factory;

        /// <summary>The ribbon of that type, as the add-in base created it.</summary>
        protected T GetRibbon<T>() where T : RibbonBase => factory.Ribbons.OfType<T>().FirstOrDefault();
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

        /// <summary>
        /// Stored only: nothing here reads it, so the window shows every ribbon it is given, while
        /// Office loads a ribbon only for the ribbon type it names.
        /// </summary>
        public string RibbonType { get; set; }

        public event RibbonUIEventHandler Load;

        /// <summary>
        /// These three do nothing in the stub, because layout is immediate; in VSTO they batch
        /// layout work.
        /// </summary>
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

        internal RibbonTab()
        {
            Groups = new RibbonList<RibbonGroup>(() =>
            {
                flow.Controls.Clear();
                flow.Controls.AddRange(Groups.Select(g => (Control)g.WinFormsControl).ToArray());
            });
            page.Controls.Add(flow);
        }

        public string Label { get => page.Text; set => page.Text = value; }

        public RibbonControlId ControlId { get; } = new RibbonControlId();

        public IList<RibbonGroup> Groups { get; }

        public TabPage WinFormsControl => page;
    }

    public sealed class RibbonGroup : RibbonComponent
    {
        private readonly GroupBox box = new GroupBox { Height = 108, Margin = new Padding(2, 2, 2, 0) };
        private readonly FlowLayoutPanel flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        internal RibbonGroup()
        {
            Items = new RibbonList<RibbonControl>(Relayout);
            box.Controls.Add(flow);
        }

        public string Label { get => box.Text; set { box.Text = value; Fit(); } }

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
                    column = null;
                else if (column == null || column.Controls.Count == 3)
                    flow.Controls.Add(column = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Margin = Padding.Empty });
                (column ?? (Control)flow).Controls.Add(item.Host);
            }
            old.ForEach(panel => panel.Dispose());
            Fit();
        }

        internal void Fit()
        {
            int content = flow.Controls.Cast<Control>().Sum(c => c.GetPreferredSize(Size.Empty).Width + c.Margin.Horizontal);
            box.Width = Math.Max(content + 12, TextRenderer.MeasureText(box.Text, box.Font).Width + 16);
        }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        private bool enabled = true;
        private string label, screenTip;
        internal RibbonGroup Owner;

        public bool Enabled { get => enabled; set { enabled = value; Changed(); } }

        public string Label { get => label; set { label = value; Changed(); } }

        public string ScreenTip { get => screenTip; set { screenTip = value; Changed(); } }

        /// <summary>Stand-in only: the Windows Forms control a user clicks (Button, ComboBox).</summary>
        public abstract Control WinFormsControl { get; }

        internal virtual Control Host => WinFormsControl;

        internal virtual bool IsLarge => false;

        internal abstract void Apply();

        internal void Changed()
        {
            Apply();
            WinFormsControl.Enabled = enabled;
            Tips.SetToolTip(WinFormsControl, screenTip ?? label);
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
            Changed();
        }

        public RibbonControlSize ControlSize { get => controlSize; set { controlSize = value; Changed(); Owner?.Relayout(); } }

        public Image Image { get => image; set { image = value; Changed(); } }

        public bool ShowImage { get => showImage; set { showImage = value; Changed(); } }

        public bool ShowLabel { get => showLabel; set { showLabel = value; Changed(); } }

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
            if (image != null && (shown == null || shown.Width != side || shown.Tag != image))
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
        private bool showImage, syncing;

        internal RibbonDropDown()
        {
            Items = new RibbonList<RibbonDropDownItem>(() => Sync(false));
            host.Controls.AddRange(new Control[] { picture, caption, combo });
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!syncing && combo.SelectedItem != selected)
                    Select(combo.SelectedItem as RibbonDropDownItem);
            };
            Changed();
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
                Sync(false);
            }
        }

        public Image Image { get => image; set { image = value; Changed(); } }

        public bool ShowImage { get => showImage; set { showImage = value; Changed(); } }

        /// <summary>
        /// Stored but never read: the combo shows only each item's label, whereas Office shows the
        /// items' images when this is set.
        /// </summary>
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

        internal void Sync(bool labelsChanged)
        {
            syncing = true;
            foreach (var item in Items)
                item.Owner = this;
            selected = Items.Contains(selected) ? selected : null;
            if (labelsChanged || !combo.Items.Cast<object>().SequenceEqual(Items))
            {
                combo.Items.Clear();
                combo.Items.AddRange(Items.ToArray());
            }
            if (combo.SelectedIndex != Items.IndexOf(selected))
                combo.SelectedIndex = Items.IndexOf(selected);
            syncing = false;
        }

        internal override void Apply()
        {
            picture.Image = image;
            picture.Visible = showImage && image != null;
            caption.Text = Label;
            caption.Enabled = Enabled;
        }
    }

    public sealed class RibbonDropDownItem : RibbonComponent
    {
        private string label;
        internal RibbonDropDown Owner;

        internal RibbonDropDownItem() { }

        public string Label { get => label; set { label = value; Owner?.Sync(true); } }

        public string ScreenTip { get; set; }

        public override string ToString() => label ?? string.Empty;
    }

    internal sealed class RibbonList<T> : Collection<T>
    {
        private readonly Action changed;

        public RibbonList(Action changed) => this.changed = changed;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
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
