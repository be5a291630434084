/*
 * Parses an SVG XML string into a small Svg model: canvas width and height, one background fill,
 * and a list of paths with their data, fill and stroke. The constructor stores the text and
 * converts it at once. ConvertData loads an XmlDocument and hands its top-level nodes to
 * TraverseNodes. TraverseNodes walks every node depth first and passes svg, rect and path elements
 * to helpers that all write into the one shared Svg instance. GetPathCount reads the result
 * afterwards and gives 0 when nothing was parsed.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WelriLix.ViewModels.Common
{
    /// <summary>
    /// One path element: its d attribute plus fill and stroke as raw attribute text, except that a
    /// fill of "none" is stored as "Transparent".
    /// </summary>
    public class SvgPath
    {
        public string Data { get; set; }
        public string Fill { get; set; }
        public string Stroke { get; set; }
    }

    /// <summary>
    /// Result of a conversion; Paths stays null until the first path element is met.
    /// </summary>
    public class Svg
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public string Fill { get; set; }

        public List<SvgPath> Paths { get; set; }
    }

    public class XmlToValidCode : ViewModelBase
    {
        /// <summary>
        /// XML原始数据
        /// </summary>
        private string _xmlData;

        /// <summary>
        /// Conversion runs inside the constructor, so malformed XML makes construction throw, while
        /// a null or empty string leaves SvgData null.
        /// </summary>
        public XmlToValidCode(string xmlData)
        {
            _xmlData = xmlData;
            ConvertData();
        }

        /// <summary>
        /// Reads the whole file into a buffer sized from FileInfo.Length and decodes it as UTF-8; a
        /// path that does not exist gives an empty string.
        /// </summary>
        private string GetFileData(string path)
        {
            //否则就返回空字符串
            if (!File.Exists(path))
                return "";
            //文件存在，获取它的大小，开辟字节空间
            FileInfo fileInfo = new FileInfo(path);
            long size = fileInfo.Length;
            //文件流
            FileStream fileStream = new FileStream(path, FileMode.Open);
            //开辟数组空间
            byte[] binaryData = new byte[size];
            //数据读取出来并存入数组，四个参数：<要读取的文件，从文件的起始位置读取，读取的结尾，将读到的数据存储到数组中>
            fileStream.Read(binaryData, 0, (int)size);
            //他打开之后，一定记得关掉
            fileStream.Close();
            //把字符串完整的读取并返回到调用处
            return Encoding.UTF8.GetString(binaryData);
        }

        public Svg _svgData;
        public Svg SvgData
        {
            get { return _svgData; }
            set { Set(() => SvgData, ref _svgData, value); }
        }

        private bool ConvertData()
        {
            if (string.IsNullOrEmpty(_xmlData))
            {
                return false;
            }

            SvgData = new Svg();


            try
            {
                System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                // With no resolver, a DOCTYPE or external entity in the input is not fetched while
                // loading.
                xml.XmlResolver = null;
                xml.LoadXml(_xmlData);
                // Starts from the document's own children (declaration, comments, root element) so
                // the root svg element itself is visited too.
                var rootNode = xml.ChildNodes;
                Svg svg = SvgData;
                TraverseNodes(rootNode, in svg);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Copies numeric width and height from the svg element; a value with a unit such as "24px"
        /// fails TryParse and leaves the field at 0.
        /// </summary>
        private void TranverseNodesSvg(in System.Xml.XmlAttributeCollection xmlAttributes, in Svg svg)
        {
            foreach (System.Xml.XmlAttribute item in xmlAttributes)
            {
                if (item.Name.Equals("width"))
                {
                    if (double.TryParse(item.Value, out double w))
                    {
                        svg.Width = w;
                    }
                }
                if (item.Name.Equals("height"))
                {
                    if (double.TryParse(item.Value, out double h))
                    {
                        svg.Height = h;
                    }
                }
            }
        }

        private void TranverseNodesRect(in System.Xml.XmlAttributeCollection xmlAttributes, in Svg svg)
        {
            foreach (System.Xml.XmlAttribute item in xmlAttributes)
            {
                if (item.Name.Equals("fill"))
                {
                    // Each rect overwrites the same Fill, so with several rects the last one in
                    // document order wins.
                    svg.Fill = item.Value.Equals("none") ? "Transparent" : item.Value;
                }
            }
        }

        private void TranverseNodesPath(in System.Xml.XmlAttributeCollection xmlAttributes, in Svg svg)
        {
            SvgPath path = new SvgPath();
            // The list is created lazily here, which is why GetPathCount must also check for null.
            if (svg.Paths == null)
            {
                svg.Paths = new List<SvgPath>();
            }
            foreach (System.Xml.XmlAttribute item in xmlAttributes)
            {
                if (item.Name.Equals("d"))
                {
                    path.Data = item.Value;
                }
                if (item.Name.Equals("stroke"))
                {
                    path.Stroke = item.Value;
                }
                if (item.Name.Equals("fill"))
                {
                    path.Fill = item.Value.Equals("none") ? "Transparent" : item.Value;
                }
            }
            // A path is added even without a d attribute, so every path element counts toward
            // GetPathCount.
            svg.Paths.Add(path);
        }

        /// <summary>
        /// Pre-order walk: a node's attributes are handled before its children. Name checks are
        /// exact and case-sensitive, so "SVG" or a prefixed "svg:path" is not handled, but its
        /// children are still visited.
        /// </summary>
        private void TraverseNodes(System.Xml.XmlNodeList nodes, in Svg svg)
        {
            foreach (System.Xml.XmlNode node in nodes)
            {
                System.Xml.XmlAttributeCollection xmlAttributes;
                if (node.Name.Equals("svg"))
                {
                    xmlAttributes = node.Attributes;
                    TranverseNodesSvg(in xmlAttributes, in svg);
                }
                if (node.Name.Equals("rect"))
                {
                    xmlAttributes = node.Attributes;
                    TranverseNodesRect(in xmlAttributes, in svg);
                }
                if (node.Name.Equals("path"))
                {
                    xmlAttributes = node.Attributes;
                    TranverseNodesPath(in xmlAttributes, in svg);
                }
                TraverseNodes(node.ChildNodes, in svg);
            }
        }

        public int GetPathCount()
        {
            if (SvgData == null || SvgData.Paths == null)
            {
                return 0;
            }
            return SvgData.Paths.Count();
        }
    }
}
