/*
 * Converts a Word document file to a fixed-layout HTML file with Aspose.Words. The static
 * constructor registers the library license once per process. The public method returns only
 * success or failure and logs the exception text when a conversion fails. The private overload
 * catches every exception and passes its text back through an out parameter.
 */
using System;
using System.IO;
using Aspose.Words;

using ExamQueCollect.Common.Log;

namespace ExamQueCollect.Common.ConvertHtml
{
    public class OfficeToHtml
    {
        private const string Key = "YOUR_ASPOSE_LICENSE_BASE64";
        /// <summary>
        /// Runs once before the class is first used, so the license is set before any Document is
        /// opened.
        /// </summary>
        static OfficeToHtml()
        {
            //设置Aspose许可证
            License license = new License();
            license.SetLicense(new MemoryStream(Convert.FromBase64String(Key)));
        }

        public static bool WordConvertToHtml(string docFileName, string htmlFileName)
        {
            string error = string.Empty;
            bool result = WordConvertToHtml(docFileName, htmlFileName, out error);
            if (!result)
            {
                LogHelper.Info("word转换失败" + error);
            }
            return result;
        }

        private static bool WordConvertToHtml(string docFileName, string htmlFileName, out string error)
        {
            try
            {
                //打开文档
                Document doc = new Document(docFileName);
                //保存为Html格式
                doc.Save(htmlFileName, Aspose.Words.SaveFormat.HtmlFixed);
                error = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.ToString();
                return false;
            }
        }
    }
}
