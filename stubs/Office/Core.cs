// Stand-in for Office core (Microsoft.Office.Core), the VSTO startup attribute and WPF's keyboard
// state (System.Windows.Input): custom XML parts over System.Xml, the UI language, the ribbon
// control sizes, and the modifier keys read from Windows Forms. Only what the add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID { msoLanguageIDUI = 2 }

    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    public class LanguageSettings
    {
        public int get_LanguageID(MsoAppLanguageID id) => CultureInfo.CurrentUICulture.LCID;
    }

    public class CustomXMLParts : IEnumerable
    {
        private readonly List<CustomXMLPart> parts;
        private readonly CustomXMLParts owner;

        public CustomXMLParts() : this(new List<CustomXMLPart>(), null) { }

        private CustomXMLParts(List<CustomXMLPart> parts, CustomXMLParts owner)
        {
            this.parts = parts;
            this.owner = owner ?? this;
        }

        public int Count => parts.Count;

        /// <summary>Adds a part holding the given XML, with a new id like {0F8A...}.</summary>
        public CustomXMLPart Add(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            var part = new CustomXMLPart(owner, "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}", doc);
            owner.parts.Add(part);
            return part;
        }

        public CustomXMLPart SelectByID(string id) => parts.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));

        public CustomXMLParts SelectByNamespace(string namespaceUri) =>
            new CustomXMLParts(parts.Where(p => p.NamespaceURI == namespaceUri).ToList(), owner);

        internal void Remove(CustomXMLPart part) => parts.Remove(part);

        public IEnumerator GetEnumerator() => parts.ToList().GetEnumerator();
    }

    public class CustomXMLPart
    {
        private readonly CustomXMLParts owner;
        private readonly XmlDocument document;

        internal CustomXMLPart(CustomXMLParts owner, string id, XmlDocument document)
        {
            this.owner = owner;
            this.document = document;
            Id = id;
        }

        public string Id { get; }

        public string XML => document.OuterXml;

        public string NamespaceURI => document.DocumentElement.NamespaceURI;

        public CustomXMLNode DocumentElement => new CustomXMLNode(document.DocumentElement);

        public void Delete() => owner.Remove(this);
    }

    public class CustomXMLNode
    {
        private readonly XmlNode node;

        internal CustomXMLNode(XmlNode node) => this.node = node;

        public string BaseName => node.LocalName;

        /// <summary>The child nodes as they are when enumerated.</summary>
        public CustomXMLNodes ChildNodes => new CustomXMLNodes(node);

        public void Delete() => node.ParentNode?.RemoveChild(node);

        /// <summary>Appends the given XML as the last children of this node, namespaces as written.</summary>
        public void AppendChildSubtree(string xml)
        {
            var fragment = new XmlDocument { PreserveWhitespace = true };
            fragment.LoadXml("<fragment>" + xml + "</fragment>");
            foreach (XmlNode child in fragment.DocumentElement.ChildNodes.Cast<XmlNode>().ToList())
                node.AppendChild(node.OwnerDocument.ImportNode(child, true));
        }
    }

    public class CustomXMLNodes : IEnumerable
    {
        private readonly XmlNode parent;

        internal CustomXMLNodes(XmlNode parent) => this.parent = parent;

        public int Count => parent.ChildNodes.Count;

        public IEnumerator GetEnumerator() => parent.ChildNodes.Cast<XmlNode>().ToList().Select(n => new CustomXMLNode(n)).GetEnumerator();
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) => Index = index;

        public int Index { get; }
    }
}

namespace System.Windows.Input
{
    using System.Windows.Forms;

    public enum Key { LeftShift = 116, RightShift, LeftCtrl, RightCtrl, LeftAlt, RightAlt }

    /// <summary>The state of the modifier keys, read from Windows Forms (left and right count alike).</summary>
    public static class Keyboard
    {
        private static Keys held;

        public static bool IsKeyDown(Key key) => ((Control.ModifierKeys | held) & ToModifier(key)) != 0;

        /// <summary>Stand-in only: holds the keys down, as a user would, until the result is disposed.</summary>
        public static IDisposable Hold(params Key[] keys)
        {
            var mask = keys.Aggregate(Keys.None, (m, k) => m | ToModifier(k));
            held |= mask;
            return new Release(mask);
        }

        private static Keys ToModifier(Key key) =>
            key == Key.LeftCtrl || key == Key.RightCtrl ? Keys.Control : key == Key.LeftAlt || key == Key.RightAlt ? Keys.Alt : Keys.Shift;

        private sealed class Release : IDisposable
        {
            private readonly Keys mask;

            public Release(Keys mask) => this.mask = mask;

            public void Dispose() => held &= ~mask;
        }
    }
}
