// Replacement for agsXMPP's stream parser (vendor build not served): cuts the incoming XML stream into top-level elements.
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using agsXMPP.Factory;
using agsXMPP.Xml.Dom;

namespace agsXMPP.Xml
{
    /// <summary>
    /// Reads the stream's bytes as they come: the stream header, then each element at depth one
    /// as a whole tree built through ElementFactory, then the stream's end.
    /// </summary>
    internal class StreamParser
    {
        private readonly Decoder _decoder = new UTF8Encoding(false).GetDecoder();
        private readonly StringBuilder _tag = new StringBuilder();
        private readonly StringBuilder _element = new StringBuilder();
        private string _header;
        private int _depth;
        private bool _inTag;
        private char _quote;

        public event Action<Element> OnStreamStart;
        public event Action<Element, string> OnStreamElement;
        public event Action OnStreamEnd;

        /// <summary>Forgets the current stream; the next bytes start a new one.</summary>
        public void Reset()
        {
            _decoder.Reset();
            _tag.Clear();
            _element.Clear();
            _header = null;
            _depth = 0;
            _inTag = false;
            _quote = '\0';
        }

        /// <summary>
        /// Bytes are always read from index 0. agsXMPP's Push takes an offset and a length.
        /// </summary>
        public void Push(byte[] buffer, int count)
        {
            var chars = new char[_decoder.GetCharCount(buffer, 0, count)];
            _decoder.GetChars(buffer, 0, count, chars, 0);
            foreach (var c in chars)
            {
                if (!_inTag)
                {
                    if (c == '<')
                    {
                        _inTag = true;
                        _tag.Clear();
                        _tag.Append(c);
                    }
                    else if (_depth > 1)
                    {
                        _element.Append(c);
                    }
                    continue;
                }
                _tag.Append(c);
                if (_quote != '\0')
                {
                    if (c == _quote)
                    {
                        _quote = '\0';
                    }
                }
                else if ((c == '"' || c == '\'') && !IsCData())
                {
                    _quote = c;
                }
                else if (c == '>' && TagComplete())
                {
                    _inTag = false;
                    Tag(_tag.ToString());
                }
            }
        }

        private bool IsCData()
        {
            return _tag.Length >= 9 && _tag.ToString(0, 9) == "<![CDATA[";
        }

        private bool TagComplete()
        {
            var s = _tag.ToString();
            if (s.StartsWith("<![CDATA["))
            {
                return s.EndsWith("]]>");
            }
            if (s.StartsWith("<!--"))
            {
                return s.EndsWith("-->");
            }
            return true;
        }

        private void Tag(string tag)
        {
            if (tag.StartsWith("<?") || tag.StartsWith("<!--"))
            {
                return;
            }
            if (tag.StartsWith("<![CDATA["))
            {
                if (_depth > 1)
                {
                    _element.Append(tag);
                }
                return;
            }
            if (tag.StartsWith("</"))
            {
                _depth--;
                if (_depth == 0)
                {
                    OnStreamEnd?.Invoke();
                    return;
                }
                _element.Append(tag);
                if (_depth == 1)
                {
                    Complete();
                }
                return;
            }
            if (_depth == 0)
            {
                _header = tag;
                _depth = 1;
                OnStreamStart?.Invoke(Parse(tag + "</" + TagName(tag) + ">"));
                return;
            }
            _element.Append(tag);
            if (tag.EndsWith("/>"))
            {
                if (_depth == 1)
                {
                    Complete();
                }
                return;
            }
            _depth++;
        }

        private static string TagName(string tag)
        {
            var end = tag.IndexOfAny(new[] { ' ', '\t', '\r', '\n', '>', '/' }, 1);
            return tag.Substring(1, end - 1);
        }

        private void Complete()
        {
            var xml = _element.ToString();
            _element.Clear();
            var root = Parse(_header + xml + "</" + TagName(_header) + ">");
            var e = root.FirstChild;
            if (e != null)
            {
                OnStreamElement?.Invoke(e, xml);
            }
        }

        /// <summary>Builds the element tree of the XML text.</summary>
        private static Element Parse(string xml)
        {
            // Malformed XML throws XmlException out of Push here. agsXMPP's parser raises
            // OnStreamError instead.
            var doc = XDocument.Parse(xml);
            return Build(doc.Root, null);
        }

        private static Element Build(XElement x, string parentNs)
        {
            var ns = x.Name.NamespaceName;
            var e = ElementFactory.GetElement(x.GetPrefixOfNamespace(x.Name.Namespace), x.Name.LocalName, ns);
            e.ClearAll();
            e.TagName = x.Name.LocalName;
            if (ns != parentNs)
            {
                e.Namespace = ns;
            }
            foreach (var a in x.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = a.Name.LocalName;
                if (a.Name.Namespace == XNamespace.Xml)
                {
                    name = "xml:" + name;
                }
                else if (a.Name.Namespace != XNamespace.None)
                {
                    name = x.GetPrefixOfNamespace(a.Name.Namespace) + ":" + name;
                }
                e.SetAttribute(name, a.Value);
            }
            var text = string.Concat(x.Nodes().OfType<XText>().Select(t => t.Value));
            if (text.Length > 0 && !(x.HasElements && string.IsNullOrWhiteSpace(text)))
            {
                e.Value = text;
            }
            foreach (var child in x.Elements())
            {
                e.AddChild(Build(child, ns));
            }
            return e;
        }
    }
}
