using System.Data;
using System.Xml;

namespace Reloader.Common
{
    /// <summary>
    /// Loads XML files and turns repeated elements into a table.
    /// </summary>
    public static class XmlHelper
    {
        public static XmlDocument loadXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// Each element the xpath selects becomes a row, and each of its child elements a column
        /// named after the element, holding its text.
        /// </summary>
        public static DataTable ConvertXmlToTable(XmlDocument doc, string xpath)
        {
            DataTable dt = new DataTable();
            XmlNodeList nodes = doc.SelectNodes(xpath);
            if (nodes == null)
            {
                return dt;
            }
            foreach (XmlNode node in nodes)
            {
                DataRow row = dt.NewRow();
                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    if (!dt.Columns.Contains(child.Name))
                    {
                        dt.Columns.Add(child.Name);
                    }
                    row[child.Name] = child.InnerText;
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
