/*
 * Static helpers that edit HTML courseware files on disk with HtmlAgilityPack: they copy script or
 * resource files into a package, inject script, link and button nodes, set redirecting body onload
 * handlers, read page titles and resave pages as UTF-8. Each editing method first sniffs the
 * file's encoding with GetType, loads the document through a StreamReader in that encoding, and
 * finds html, head and body, falling back to the document node. It then changes nodes through
 * GetNodeInHtml, removeNodeInHtml and createNodeInHtml and saves over the same path.
 * patchConvertToUTF8 walks a folder tree with getAllHtmlFileFromFolder and passes each page to
 * ConvertToUtf8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HtmlAgilityPack;
using System.Text;
namespace Reloader.Common
{
    public class HtmlHelper
    {
        /// <summary>
        /// Looks only at the immediate subfolders of loFolder and takes the first whose name
        /// contains "script" in any case, such as "Scripts" or "js_scripts", else creates
        /// "scripts". The source file is always copied under the name SCORMAPI.js, overwriting any
        /// existing copy. The return value is a relative URL with a forward slash, e.g.
        /// "Scripts/SCORMAPI.js", the form updateIndex expects as scormjsPath.
        /// </summary>
        public static string addScormJsToFolder(string loFolder, string scormJsFilePath)
        {
            string dirName = string.Empty;
            string HtmlFileScriptPath = string.Empty;
            string[] dirs = Directory.GetDirectories(Path.GetFullPath(loFolder).ToString());
            bool isScriptsDir = false;
            // dirName keeps the last inspected name even when no folder matches, so the else
            // branch below must reset it.
            for (int i = 0; i < dirs.Length; i++)
            {
                //匹配脚本目录
                dirName = Path.GetFileName(dirs[i]);
                if (dirName.ToLower().Contains("script"))
                {
                    isScriptsDir = true;
                    break;
                }
            }
            if (isScriptsDir)
            {
                HtmlFileScriptPath = loFolder + @"\" + dirName + @"\SCORMAPI.js";
            }
            else
            {
                //创建脚本目录
                Directory.CreateDirectory(loFolder + @"\scripts");
                dirName = "scripts";
                HtmlFileScriptPath = loFolder + @"\" + dirName + @"\SCORMAPI.js";
            }
            //复制scormJs文件到该目录
            File.Copy(scormJsFilePath, HtmlFileScriptPath, true);
            return dirName + @"/SCORMAPI.js";
        }

        /// <summary>
        /// Removes earlier SCORM injections before adding new ones, so a second run leaves one src
        /// script and one inline script rather than two. For example, a previous src of
        /// "scripts/SCORMAPI.js" is stripped, and so is any inline script containing "SCOFinish()".
        /// The src script goes into head and the inline script into body, each falling back to the
        /// html or document node.
        /// </summary>
        public static void updateIndex(string startFile, string scormjsPath)
        {
            //检测编码格式
            FileStream fs = new FileStream(startFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            // GetType is this class's encoding sniffer, not object.GetType; it reads the whole
            // stream and closes it through its BinaryReader. WebName (e.g. "utf-8") is turned back
            // into an Encoding so the file is read and saved in the same encoding.
            string encode = GetType(fs).WebName;

            using (StreamReader sr = new StreamReader(startFile, Encoding.GetEncoding(encode)))
            {
                HtmlDocument htmlDocument = new HtmlDocument();
                htmlDocument.Load(sr);
                HtmlNode headNode = null;
                HtmlNode bodyNode = null;
                //判断地址层次
                HtmlNode htmlNode = htmlDocument.DocumentNode.SelectSingleNode("//html[1]");
                if (htmlNode == null)
                {
                    htmlNode = htmlDocument.DocumentNode;
                }
                headNode = htmlNode.SelectSingleNode("//head[1]");
                bodyNode = htmlNode.SelectSingleNode("//body[1]");
                List<HtmlNode> scriptNodeList = new List<HtmlNode>();
                string tagName = "script";
                //从html文件中获得script节点集合
                GetNodeInHtml(htmlNode, tagName, scriptNodeList);
                string attributeName = "src";
                string jsKeyWord = "SCORMAPI.js";
                string jsKeyWord2 = "SCOFinish()";
                //在script节点集中删除需要的script节点
                removeNodeInHtml(scriptNodeList, attributeName, jsKeyWord, jsKeyWord2);
                //创建节点列表
                List<HtmlNode> actList = new List<HtmlNode>();
                // createNodeInHtml appends to head or body but prepends to any other parent, so
                // without a head the SCORM script lands first in the html node.
                if (headNode != null)
                {
                    actList.Add(headNode);
                }
                else
                {
                    actList.Add(htmlNode);
                }
                tagName = "script";
                List<string> attributeList = new List<string>() { "src", "type", "name" };
                List<string> valueList = new List<string>() { scormjsPath, "text/javascript", "cmifrag" };
                string text = "";
                //创建script节点
                createNodeInHtml(htmlDocument, actList, tagName, attributeList, valueList, text);

                actList.Clear();
                if (bodyNode != null)
                {
                    actList.Add(bodyNode);
                }
                else
                {
                    actList.Add(htmlNode);
                }
                tagName = "script";
                attributeList = new List<string>() { "type", "language" };
                valueList = new List<string>() { "text/javascript", "javascript" };
                // The inline code calls SCOFinish and waitForAPI and reads g_intPollSecs without
                // defining them, so it relies on the head script added above. Its text contains
                // "SCOFinish()", which is what lets removeNodeInHtml find and drop it on a later
                // run.
                text = "        \r\n //窗口关闭时，执行Terminate\r\n   window.onunload = function()\r\n   {\r\n       SCOFinish();\r\n   }\r\n   window.onbeforeunload = function()\r\n   {\r\n       SCOFinish();\r\n   }\r\n   //开始检查并启动SCO\r\n   g_varInterval = setInterval('waitForAPI()', (g_intPollSecs * 1000));\r\n";
                //创建script节点
                createNodeInHtml(htmlDocument, actList, tagName, attributeList, valueList, text);
                // StreamReader opened by path shares the file only for reading, so it must be
                // closed before Save reopens the same path for writing.
                sr.Close();
                htmlDocument.Save(startFile, Encoding.GetEncoding(encode));
            }
        }

        /// <summary>
        /// Sets the body onload to redirect to ./Website/&lt;webStartFileName&gt; when that name is
        /// non-empty, else to ./Courseware/frame/&lt;frameStartFile&gt;. When both are empty the
        /// document is only reloaded and saved again in its own encoding.
        /// </summary>
        public static void updateStartIndex(string filePath, string webStartFileName, string frameStartFile)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            string encode = GetType(fs).WebName;
            //判断文件编码
            using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding(encode)))
            {
                HtmlDocument htmlDocument = new HtmlDocument();
                htmlDocument.Load(sr);
                // Unlike the other methods there is no fallback here: a redirect is only set if
                // body sits directly under the first html element, since SetAttributeValue is
                // called on the result.
                HtmlNode bodyNode = htmlDocument.DocumentNode.SelectSingleNode("//html[1]/body[1]");
                if (webStartFileName != "")
                {
                    bodyNode.SetAttributeValue("onload", "window.location.href='./Website/" + webStartFileName + "'");
                }
                else if (frameStartFile != "")
                {
                    bodyNode.SetAttributeValue("onload", "window.location.href='./Courseware/frame/" + frameStartFile + "'");
                }
                sr.Close();
                htmlDocument.Save(filePath, Encoding.GetEncoding(encode));
            }
        }

        /// <summary>
        /// Returns the inner text of the first title element found depth-first from the html node,
        /// or an empty string when there is none; the file is only read, never saved.
        /// </summary>
        public static string GetHtmlFileTitle(string startFile)
        {
            string title = string.Empty;
            FileStream fs = new FileStream(startFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            string encode = GetType(fs).WebName;
            //判断文件编码
            using (StreamReader sr = new StreamReader(startFile, Encoding.GetEncoding(encode)))
            {
                HtmlDocument htmlDocument = new HtmlDocument();
                htmlDocument.Load(sr);
                HtmlNode htmlNode = htmlDocument.DocumentNode.SelectSingleNode("//html[1]");
                if (htmlNode == null)
                {
                    htmlNode = htmlDocument.DocumentNode;
                }
                HtmlNode headNode = htmlNode.SelectSingleNode("//head[1]");
                HtmlNode bodyNode = htmlNode.SelectSingleNode("//body[1]");
                List<HtmlNode> titleNodeList = new List<HtmlNode>();
                string tagName = "title";
                //从html文件中获得title节点集合
                GetNodeInHtml(htmlNode, tagName, titleNodeList);
                if (titleNodeList.Count > 0)
                {
                    title = titleNodeList[0].InnerText;
                }
                sr.Close();
            }
            return title;
        }

        /// <summary>
        /// Builds the page at indexFolderPath\indexFileName with a floating button. The button is a
        /// div with id btn_float_div holding a link that opens the courseware frame start page in a
        /// new window, by default ../Courseware/frame/index.html. Any old button div is removed
        /// first, so the page keeps one. The head (or html node) gets the scripts/btn_float.js
        /// script and the css/btn_float.css stylesheet, both relative to indexFolderPath.
        /// </summary>
        public static void updateWebIndex(string indexFolderPath, string indexFileName, string frameStartFile)
        {
            string startFile = Path.Combine(indexFolderPath, indexFileName);
            FileStream fs = new FileStream(startFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            string encode = GetType(fs).WebName;
            using (StreamReader sr = new StreamReader(startFile, Encoding.GetEncoding(encode)))
            {
                HtmlDocument htmlDocument = new HtmlDocument();
                htmlDocument.Load(sr);
                HtmlNode htmlNode = htmlDocument.DocumentNode.SelectSingleNode("//html[1]");
                if (htmlNode == null)
                {
                    htmlNode = htmlDocument.DocumentNode;
                }
                HtmlNode headNode = null;
                HtmlNode bodyNode = null;
                HtmlNode tempNode = null;
                headNode = htmlNode.SelectSingleNode("//head[1]");
                bodyNode = htmlNode.SelectSingleNode("//body[1]");

                //创建父节点列表
                List<HtmlNode> actList = new List<HtmlNode>();
                if (bodyNode != null)
                {
                    actList.Add(bodyNode);
                }
                else
                {
                    actList.Add(htmlNode);
                }
                //先移除已经存在的悬浮按钮节点
                tempNode = actList[0].SelectSingleNode("//div[@id='btn_float_div']");
                if (tempNode != null)
                {
                    tempNode.Remove();
                }
                //创建悬浮按钮节点
                tempNode = htmlDocument.CreateElement("div");
                tempNode.SetAttributeValue("id", "btn_float_div");
                HtmlNode ANode = htmlDocument.CreateElement("a");
                if (frameStartFile == "")
                {
                    ANode.SetAttributeValue("href", "../Courseware/frame/index.html");
                }
                else
                {
                    ANode.SetAttributeValue("href", "../Courseware/frame/" + frameStartFile);
                }
                ANode.SetAttributeValue("target", "_blank");
                // A non-breaking space gives the link some content even though it shows no text.
                ANode.InnerHtml = "&nbsp;";
                tempNode.AppendChild(ANode);
                //插入悬浮按钮节点
                if (bodyNode != null)
                {
                    // PrependChild makes the button the first child of body.
                    bodyNode.PrependChild(tempNode);
                }
                else
                {
                    // Without a body, the div is placed after the first existing child of the html
                    // node.
                    actList[0].ChildNodes.Insert(1, tempNode);
                }

                //创建悬浮按钮js激活节点
                tempNode = htmlDocument.CreateElement("script");
                tempNode.SetAttributeValue("type", "text/javascript");
                tempNode.SetAttributeValue("language", "javascript");
                // The activation script is appended last to the same parent so the div exists when
                // it runs. btn_float_scrollBar is not defined in this inline code; the page relies
                // on the scripts/btn_float.js tag added to the head below.
                tempNode.InnerHtml = "    \r\nbtn_float_scrollBar(\"btn_float_div\", \"right\", 150, 0, 1);\r\n";
                actList[0].AppendChild(tempNode);

                //创建子节点列表
                actList.Clear();
                if (headNode != null)
                {
                    actList.Add(headNode);
                }
                else
                {
                    actList.Add(htmlNode);
                }
                string tagName = "script";
                List<string> attributeList = new List<string>() { "src", "type" };
                List<string> valueList = new List<string>() { "scripts/btn_float.js", "text/javascript" };
                string text = "";
                //创建悬浮按钮所需script节点
                createNodeInHtml(htmlDocument, actList, tagName, attributeList, valueList, text);

                tagName = "link";
                attributeList = new List<string>() { "href", "rel", "type" };
                valueList = new List<string>() { @"css/btn_float.css", "stylesheet", "text/css" };
                text = "";
                //创建悬浮按钮所需link节点
                createNodeInHtml(htmlDocument, actList, tagName, attributeList, valueList, text);

                sr.Close();
                htmlDocument.Save(startFile, Encoding.GetEncoding(encode));
            }
        }

        /// <summary>
        /// 指定tagName, 将parentNode下所有匹配的子节点加入xdList
        /// </summary>
        private static void GetNodeInHtml(HtmlNode parentNode, string tagName, List<HtmlNode> xdList)
        {
            // The search is depth-first in document order and compares tag names
            // case-insensitively. Once a node matches, its own descendants are not searched, so a
            // match nested inside another match is not collected. A null parent leaves xdList
            // unchanged.
            HtmlNodeCollection childNodes = null;
            if (parentNode != null)
            {
                childNodes = parentNode.ChildNodes;
            }
            if (childNodes != null)
            {
                foreach (HtmlNode node in childNodes)
                {
                    if (string.Compare(node.Name, tagName, true) == 0)
                    {
                        xdList.Add(node);
                    }
                    else
                    {
                        if (node.HasChildNodes)
                        {
                            GetNodeInHtml(node, tagName, xdList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 去掉xdList节点集中属性值文件名为jsFileKeyWord或内容含有jsKeyWord字符串的节点
        /// </summary>
        private static void removeNodeInHtml(List<HtmlNode> xdList, string attributeName, string jsFileKeyWord, string jsKeyWord)
        {
            // Nodes are only detached from the document; xdList itself is not changed, so walking
            // it by the saved count is stable. Example: src "scripts/SCORMAPI.js" splits into
            // ["scripts", "SCORMAPI.js"], and the last part matches case-insensitively, so the
            // node is removed. A bare "SCORMAPI.js" with no slash yields one part and is kept.
            int xdCount = xdList.Count;
            for (int i = 0; i < xdCount; i++)
            {
                HtmlNode node = xdList[i];
                string value = string.Empty;
                if (node.Attributes[attributeName] != null)
                {
                    value = node.Attributes[attributeName].Value;
                }
                string[] valueParts = value.Split('/');
                if (valueParts.Length > 1 && string.Compare(valueParts[valueParts.Length - 1], jsFileKeyWord, true) == 0)
                {
                    node.Remove();
                }
                // Passing an empty jsKeyWord turns off the content check, leaving only the file
                // name match.
                if (jsKeyWord != "" && node.InnerHtml != "" && node.InnerHtml.Contains(jsKeyWord))
                {
                    node.Remove();
                }
            }
        }

        /// <summary>
        /// 在父节点中添加一级新的子节点
        /// </summary>
        private static void createNodeInHtml(HtmlDocument htmlDocument, List<HtmlNode> parentXdList, string tagName, List<string> attributeNameList, List<string> attributeValueList, string text)
        {
            // One element is created and its attributes are paired by index, so attributeValueList
            // needs at least as many entries as attributeNameList. text is set as InnerHtml, so it
            // is parsed as markup; an empty string gives an empty element.
            HtmlNode tempNode = htmlDocument.CreateElement(tagName);
            for (int i = 0; i < attributeNameList.Count; i++)
            {
                tempNode.SetAttributeValue(attributeNameList[i], attributeValueList[i]);
            }
            tempNode.InnerHtml = text;
            foreach (HtmlNode parentNode in parentXdList)
            {
                // head and body get the node as their last child; any other parent, such as the
                // html or document node, gets it as its first child.
                if (parentNode.Name.ToLower() == "head" || parentNode.Name.ToLower() == "body")
                {
                    parentNode.AppendChild(tempNode);
                }
                else
                {
                    parentNode.PrependChild(tempNode);
                }
            }
        }

        /// <summary>
        /// 检测文件流编码格式
        /// </summary>
        public static Encoding GetType(FileStream fs)
        {
            // The whole file is read into memory. Encoding.Default is returned when neither the
            // UTF-8 check nor a UTF-16 byte order mark matches.
            Encoding reVal = Encoding.Default;

            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            int i;
            // The length goes through a string into an int; a length too big for int leaves i at
            // 0, so nothing is read.
            int.TryParse(fs.Length.ToString(), out i);
            byte[] ss = r.ReadBytes(i);
            // Data that already passes IsUTF8Bytes, including plain ASCII and an empty file, is
            // reported as UTF-8 before the byte order marks are checked. A UTF-16 mark fails that
            // check: the lead byte 0xFF counts as 8 bytes, which is more than 6, so IsUTF8Bytes
            // returns false and the FE FF and FF FE tests are reached. If IsUTF8Bytes throws on a
            // sequence cut off at the end, the exception passes through to the caller.
            if (IsUTF8Bytes(ss) || (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (ss[0] == 0xFE && ss[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss[0] == 0xFF && ss[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            r.Close();
            return reVal;
        }

        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        public static bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter of 1 means "between characters"; a lead byte raises it to the length
            // of its sequence and each continuation byte lowers it back. Example: 0xE4 (1110 0100)
            // sets it to 3, and the next two bytes must both be 10xxxxxx, bringing it back to 1.
            int charByteCounter = 1; //计算当前正分析的字符应还有的字节数
            byte curByte; //当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前 
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首比特判断，至少2个，至多6个所以1不符合 
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1 
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data that ends in the middle of a multi-byte sequence raises an exception instead of
            // returning false.
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式");
            }
            return true;
        }

        /// <summary>
        /// Appends to the caller's htmlFileList and returns that same list. Each folder's own
        /// .html, .htm and .shtml files, with extensions matched in any case, are added before its
        /// subfolders are visited depth-first.
        /// </summary>
        public static List<string> getAllHtmlFileFromFolder(string FolderPath, List<string> htmlFileList)
        {
            List<string> htmlExtensiones = new List<string>() { ".html", ".htm", ".shtml" };
            List<string> localHtmlFileList = new List<string>();
            string[] filePaths = Directory.GetFiles(FolderPath);
            if (filePaths.Length > 0)
            {
                foreach (string loFile in filePaths)
                {
                    string fileExtension = Path.GetExtension(loFile);
                    if (htmlExtensiones.Contains(fileExtension.ToLower()))
                    {
                        localHtmlFileList.Add(loFile);
                    }
                }
            }


            htmlFileList.AddRange(localHtmlFileList);
            string[] folderPaths = Directory.GetDirectories(FolderPath);
            if (folderPaths.Length > 0)
            {
                foreach (string loFolder in folderPaths)
                {
                    getAllHtmlFileFromFolder(loFolder, htmlFileList);
                }
            }
            return htmlFileList;
        }

        /// <summary>
        /// Files sniffed as "utf-8", which includes ASCII-only and empty files, are left untouched.
        /// Any other file has its http-equiv Content-Type meta rewritten to charset utf-8 and is
        /// saved as UTF-8. A meta without http-equiv, such as a bare charset meta, is not changed.
        /// </summary>
        public static void ConvertToUtf8(string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            string encode = GetType(fs).WebName;
            if (encode.ToLower() != "utf-8")
            {
                using (StreamReader sr = new StreamReader(filePath, Encoding.GetEncoding(encode)))
                {
                    HtmlDocument htmlDocument = new HtmlDocument();
                    htmlDocument.Load(sr);
                    HtmlNode headNode = null;
                    HtmlNodeCollection nodeCollection = null;
                    //判断层次
                    HtmlNode htmlNode = htmlDocument.DocumentNode.SelectSingleNode("//html[1]");
                    if (htmlNode == null)
                        htmlNode = htmlDocument.DocumentNode;
                    headNode = htmlNode.SelectSingleNode("//head[1]");
                    if (headNode != null)
                    {
                        // Both branches use an absolute "//meta" XPath, so every meta element in
                        // the document is checked either way.
                        nodeCollection = headNode.SelectNodes("//meta");
                    }
                    else
                    {
                        nodeCollection = htmlNode.SelectNodes("//meta");
                    }
                    if (nodeCollection != null)
                    {
                        foreach (HtmlNode meta in nodeCollection)
                        {
                            if (meta.Attributes["http-equiv"] != null && meta.Attributes["http-equiv"].Value != null && meta.Attributes["http-equiv"].Value.ToLower().Trim() == "content-type")
                            {
                                meta.SetAttributeValue("content", "text/html;charset=utf-8");
                            }
                        }
                    }
                    sr.Close();
                    htmlDocument.Save(filePath, Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Does nothing when the folder does not exist; otherwise runs ConvertToUtf8 on every HTML
        /// file found beneath it, subfolders included.
        /// </summary>
        public static void patchConvertToUTF8(string FolderPath)
        {
            if (Directory.Exists(FolderPath))
            {
                List<string> htmlFilePaths = new List<string>();
                getAllHtmlFileFromFolder(FolderPath, htmlFilePaths);
                for (int i = 0; i < htmlFilePaths.Count; i++)
                {
                    ConvertToUtf8(htmlFilePaths[i]);
                }
            }
        }

        /// <summary>
        /// Like addScormJsToFolder, but the subfolder must be named exactly keyFolderName, with a
        /// case-sensitive comparison, and the file keeps its own name. Example: parentFolder
        /// "Website", keyFolderName "css" and a source named btn_float.css copy to
        /// Website\css\btn_float.css and return "css/btn_float.css", the href form updateWebIndex
        /// writes.
        /// </summary>
        public static string addSrcToWebDestFolder(string parentFolder, string keyFolderName, string srcFilePath)
        {
            string dirName = string.Empty;
            string HtmlFileDestPath = string.Empty;
            string fileName = Path.GetFileName(srcFilePath);
            string[] dirs = Directory.GetDirectories(Path.GetFullPath(parentFolder).ToString());
            bool isKeyDir = false;
            for (int i = 0; i < dirs.Length; i++)
            {
                //匹配资源目录
                dirName = Path.GetFileName(dirs[i]);
                // string.Compare without an ignore-case flag is case-sensitive, so "CSS" does not
                // match "css" and a new "css" folder is created beside it.
                if (string.Compare(dirName, keyFolderName) == 0)
                {
                    isKeyDir = true;
                    break;
                }
            }
            if (isKeyDir)
            {
                HtmlFileDestPath = parentFolder + @"\" + dirName + @"\" + fileName;
            }
            else
            {
                //创建资源目录
                Directory.CreateDirectory(parentFolder + @"\" + keyFolderName);
                dirName = keyFolderName;
                HtmlFileDestPath = parentFolder + @"\" + dirName + @"\" + fileName;
            }
            //复制file文件到该目录
            File.Copy(srcFilePath, HtmlFileDestPath, true);
            return dirName + @"/" + fileName;
        }
    }

}
