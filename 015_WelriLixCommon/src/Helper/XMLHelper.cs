using System.Xml;

namespace WelriLix.Common
{
    /// <summary>
    /// 读取xml文件
    /// </summary>
    public class XMLHelper
    {
        /// <summary>
        /// xml文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 打开后的xml文档
        /// </summary>
        public XmlDocument xmlDoc;

        /// <summary>
        /// 打开FilePath指定的xml文件（不解析外部实体）
        /// </summary>
        public void OpenXML()
        {
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(FilePath);
        }
    }
}
