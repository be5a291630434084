// Replacement for agsXMPP's DOM (vendor build not served): an XML element with attributes, text and child elements.
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

namespace agsXMPP.Xml.Dom
{
    public class Element : Node
    {
        private readonly List<KeyValuePair<string, string>> _attributes = new List<KeyValuePair<string, string>>();
        private readonly List<Element> _children = new List<Element>();

        public Element()
        {
        }

        public Element(string tagName)
        {
            TagName = tagName;
        }

        public Element(string tagName, string tagText) : this(tagName)
        {
            Value = tagText;
        }

        public Element(string tagName, string tagText, string ns) : this(tagName, tagText)
        {
            Namespace = ns;
        }

        public string TagName { get; set; }

        /// <summary>The text content of the element.</summary>
        public string Value { get; set; }

        /// <summary>The xmlns attribute, or the namespace inherited from the parent.</summary>
        public string Namespace
        {
            get
            {
                var ns = GetAttribute("xmlns");
                if (ns == null && Parent != null)
                {
                    return Parent.Namespace;
                }
                return ns;
            }
            set { SetAttribute("xmlns", value); }
        }

        /// <summary>
        /// Only child elements are held here. Text lives in Value rather than in text nodes as in
        /// agsXMPP's NodeList, so ToString writes the text ahead of every child and mixed content
        /// loses its order.
        /// </summary>
        public IEnumerable<Element> ChildNodes
        {
            get { return _children; }
        }

        public Element FirstChild
        {
            get { return _children.FirstOrDefault(); }
        }

        public bool HasChildElements
        {
            get { return _children.Count > 0; }
        }

        #region attributes

        public string GetAttribute(string name)
        {
            foreach (var a in _attributes)
            {
                if (a.Key == name)
                {
                    return a.Value;
                }
            }
            return null;
        }

        public int GetAttributeInt(string name)
        {
            int v;
            int.TryParse(GetAttribute(name), out v);
            return v;
        }

        public bool HasAttribute(string name)
        {
            return GetAttribute(name) != null;
        }

        public void SetAttribute(string name, string value)
        {
            RemoveAttribute(name);
            if (value != null)
            {
                _attributes.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        public void SetAttribute(string name, int value)
        {
            SetAttribute(name, value.ToString());
        }

        public void RemoveAttribute(string name)
        {
            _attributes.RemoveAll(a => a.Key == name);
        }

        internal void ClearAll()
        {
            _attributes.Clear();
            foreach (var c in _children)
            {
                c.Parent = null;
            }
            _children.Clear();
            Value = null;
        }

        #endregion

        #region children

        public Element AddChild(Element e)
        {
            if (e.Parent != null)
            {
                e.Parent.RemoveChild(e);
            }
            e.Parent = this;
            _children.Add(e);
            return e;
        }

        public void RemoveChild(Element e)
        {
            if (_children.Remove(e))
            {
                e.Parent = null;
            }
        }

        /// <summary>Removes every child element with this tag name.</summary>
        public bool RemoveTag(string tagName)
        {
            var found = _children.Where(c => c.TagName == tagName).ToList();
            found.ForEach(RemoveChild);
            return found.Count > 0;
        }

        /// <summary>Removes every child element of this type.</summary>
        public bool RemoveTag<T>() where T : Element
        {
            var found = _children.OfType<T>().Cast<Element>().ToList();
            found.ForEach(RemoveChild);
            return found.Count > 0;
        }

        public bool HasTag(string tagName)
        {
            return SelectSingleElement(tagName) != null;
        }

        /// <summary>The text of the first child with this tag name, or null when there is none.</summary>
        public string GetTag(string tagName)
        {
            return SelectSingleElement(tagName)?.Value;
        }

        /// <summary>Sets the text of the child with this tag name, adding the child when it is missing.</summary>
        public Element SetTag(string tagName, string tagText)
        {
            var e = SelectSingleElement(tagName);
            if (e == null)
            {
                e = AddChild(new Element(tagName));
            }
            e.Value = tagText;
            return e;
        }

        public Element SetTag(string tagName, int tagText)
        {
            return SetTag(tagName, tagText.ToString());
        }

        /// <summary>Sets the text of the child with this tag name in the namespace ns.</summary>
        public Element SetTag(string tagName, string tagText, string ns)
        {
            var e = SelectSingleElement(tagName, ns);
            if (e == null)
            {
                e = AddChild(new Element(tagName, null, ns));
            }
            e.Value = tagText;
            return e;
        }

        public Element SelectSingleElement(string tagName)
        {
            return _children.FirstOrDefault(c => c.TagName == tagName);
        }

        public Element SelectSingleElement(string tagName, string ns)
        {
            return _children.FirstOrDefault(c => c.TagName == tagName && c.Namespace == ns);
        }

        public T SelectSingleElement<T>() where T : Element
        {
            return _children.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> SelectElements<T>() where T : Element
        {
            return _children.OfType<T>().ToList();
        }

        public IEnumerable<Element> SelectElements(string tagName)
        {
            return _children.Where(c => c.TagName == tagName).ToList();
        }

        #endregion

        /// <summary>The element as XML text.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        private void Write(StringBuilder sb)
        {
            sb.Append('<').Append(TagName);
            foreach (var a in _attributes)
            {
                sb.Append(' ').Append(a.Key).Append("=\"").Append(SecurityElement.Escape(a.Value)).Append('"');
            }
            if (string.IsNullOrEmpty(Value) && _children.Count == 0)
            {
                sb.Append("/>");
                return;
            }
            sb.Append('>');
            if (!string.IsNullOrEmpty(Value))
            {
                sb.Append(SecurityElement.Escape(Value));
            }
            foreach (var c in _children)
            {
                c.Write(sb);
            }
            sb.Append("</").Append(TagName).Append('>');
        }
    }
}
