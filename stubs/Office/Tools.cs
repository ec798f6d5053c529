// Stand-in for the VSTO runtime (Microsoft.Office.Tools and Microsoft.Office.Tools.Excel): the
// add-in base with Excel's life cycle (AddInHost drives it), the application factory, VSTO's
// worksheet and table host objects, and data binding of a table to an IList (+ ITypedList).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using XL = Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Tools
{
    /// <summary>Stand-in only: loads and unloads an add-in the way Excel does.</summary>
    public static class AddInHost
    {
        /// <summary>Creates the add-in with a factory for the application, then runs Initialize,
        /// CreateRibbonObjects, each ribbon's Load and FinishInitialization (Startup).</summary>
        public static T Load<T>(XL.Application application, Func<ApplicationFactory, T> create) where T : AddInBase
        {
            var addIn = create(new ApplicationFactory(application));
            addIn.Start();
            return addIn;
        }

        /// <summary>Runs the add-in's shutdown (Shutdown) and disposes its ribbons.</summary>
        public static void Unload(AddInBase addIn) => addIn.Stop();
    }

    /// <summary>The document cache of VSTO; the stand-in has none (DataHost is null).</summary>
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object host);
        void StartCaching(object host, string memberName);
        void StopCaching(object host, string memberName);
        bool IsCached(object host, string memberName);
        bool NeedsFill(object host, string memberName);
    }

    public abstract class AddInBase
    {
        private readonly ApplicationFactory factory;
        private readonly List<RibbonBase> ribbons = new List<RibbonBase>();

        protected AddInBase(ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        /// <summary>Stand-in only: the ribbons created by CreateRibbonObjects, once loaded.</summary>
        public IReadOnlyList<RibbonBase> Ribbons => ribbons;

        protected ICachedDataHost DataHost => null;

        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            if (!type.IsInstanceOfType(factory.Application))
                throw new ArgumentException($"No host item of type {type} ('{primaryCookie}').", nameof(type));
            return (T)(object)factory.Application;
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected virtual void Initialize() { }

        protected virtual void InitializeDataBindings() { }

        protected virtual void FinishInitialization() { }

        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        /// <summary>Creates one of each non-abstract RibbonBase class of the add-in's assembly.</summary>
        protected virtual IRibbonExtension[] CreateRibbonObjects() => GetType().Assembly.GetTypes()
            .Where(t => typeof(RibbonBase).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => (IRibbonExtension)Activator.CreateInstance(t, true)).ToArray();

        internal void Start()
        {
            Initialize();
            InitializeDataBindings();
            ribbons.AddRange((CreateRibbonObjects() ?? new IRibbonExtension[0]).OfType<RibbonBase>());
            foreach (var ribbon in ribbons)
                ribbon.OnLoad();
            FinishInitialization();
        }

        internal void Stop()
        {
            OnShutdown();
            foreach (var ribbon in ribbons)
                ribbon.Dispose();
        }
    }

    /// <summary>VSTO's task panes and smart tags: the add-in only initializes and disposes them.</summary>
    public sealed class CustomTaskPaneCollection : ISupportInitialize, IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }

    public sealed class SmartTagCollection : ISupportInitialize, IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        internal ApplicationFactory(XL.Application application) => Application = application;

        internal XL.Application Application { get; }

        public RibbonFactory GetRibbonFactory() => ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent) =>
            new CustomTaskPaneCollection();

        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent) =>
            new SmartTagCollection();

        public Worksheet GetVstoObject(XL._Worksheet worksheet)
        {
            var native = (XL.Worksheet)worksheet;
            return (Worksheet)(native.Vsto ?? (native.Vsto = new Worksheet(native)));
        }

        public ListObject GetVstoObject(XL.ListObject listObject) =>
            (ListObject)(listObject.Vsto ?? (listObject.Vsto = new ListObject(listObject)));
    }

    public class Worksheet
    {
        internal Worksheet(XL.Worksheet native)
        {
            InnerObject = native;
            Controls = new ControlCollection(native);
        }

        public XL.Worksheet InnerObject { get; }

        public ControlCollection Controls { get; }

        public XL.ListObjects ListObjects => InnerObject.ListObjects;
    }

    public class ControlCollection
    {
        private readonly XL.Worksheet sheet;

        internal ControlCollection(XL.Worksheet sheet) => this.sheet = sheet;

        /// <summary>Makes a table over the range (a single cell gives a header and one empty row).</summary>
        public ListObject AddListObject(XL.Range range, string name)
        {
            if (range == null || range.Worksheet != sheet)
                throw new ArgumentException("The range must be on this worksheet.", nameof(range));
            var native = new XL.ListObject(sheet, range, name);
            return (ListObject)(native.Vsto = new ListObject(native));
        }
    }

    /// <summary>A table that can be bound to a data source: the header shows the browsable
    /// properties' display names, and each item of the source gives one row.</summary>
    public class ListObject
    {
        private object dataSource;
        private IBindingList notifying;

        internal ListObject(XL.ListObject native) => InnerObject = native;

        public XL.ListObject InnerObject { get; }

        public bool AutoSetDataBoundColumnHeaders { get; set; }

        public object DataSource { get => dataSource; set => SetDataBinding(value); }

        public string Name { get => InnerObject.Name; set => InnerObject.Name = value; }

        public XL.ListColumns ListColumns => InnerObject.ListColumns;

        public XL.ListRows ListRows => InnerObject.ListRows;

        public void SetDataBinding(object dataSource)
        {
            Disconnect();
            if (dataSource == null)
                return;
            var list = (dataSource as IListSource)?.GetList() ?? dataSource as IList
                ?? throw new ArgumentException("The data source must be an IList or IListSource.", nameof(dataSource));
            this.dataSource = dataSource;
            notifying = list as IBindingList;
            if (notifying != null)
                notifying.ListChanged += SourceChanged;
            Write(list);
        }

        /// <summary>Ends the binding; the values stay in the cells.</summary>
        public void Disconnect()
        {
            if (notifying != null)
                notifying.ListChanged -= SourceChanged;
            notifying = null;
            dataSource = null;
        }

        private void SourceChanged(object sender, ListChangedEventArgs e) => Write((IList)sender);

        private void Write(IList list)
        {
            // The rows are read by index: some sources (like the add-in's) can't be enumerated.
            var properties = list is ITypedList typed ? typed.GetItemProperties(null)
                : list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : PropertyDescriptorCollection.Empty;
            var columns = properties.Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).ToList();
            var oldHeaders = InnerObject.HeaderRowRange;
            var headers = columns.Select((p, i) => AutoSetDataBoundColumnHeaders ? p.DisplayName
                : i < InnerObject.ColumnCount ? ((XL.Range)oldHeaders[1, i + 1]).Text : "Column" + (i + 1)).ToList();
            var rows = Enumerable.Range(0, list.Count).Select(i => list[i]).Select(item => columns.Select(p => p.GetValue(item)).ToArray()).ToList();
            InnerObject.Fill(headers, rows);
        }
    }
}
