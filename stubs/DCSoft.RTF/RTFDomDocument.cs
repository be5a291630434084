// Replacement for DCSoft.RTF's DOM reader: parses RTF text into paragraphs holding text, line breaks and pictures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DCSoft.RTF
{
    public enum RTFPicType
    {
        Unknown,
        Emfblip,
        Pngblip,
        Jpegblip,
        Macpict,
        Pmmetafile,
        Wmetafile,
        Dibitmap,
        Wbitmap
    }

    public class RTFDomElementList : List<RTFDomElement>
    {
    }

    public class RTFDomElement
    {
        private readonly RTFDomElementList elements = new RTFDomElementList();

        public RTFDomElementList Elements
        {
            get { return elements; }
        }

        public virtual string InnerText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (RTFDomElement element in elements)
                {
                    sb.Append(element.InnerText);
                }
                return sb.ToString();
            }
        }
    }

    public class RTFDomParagraph : RTFDomElement
    {
    }

    public class RTFDomText : RTFDomElement
    {
        public string Text { get; set; }

        public override string InnerText
        {
            get { return Text; }
        }
    }

    public class RTFDomLineBreak : RTFDomElement
    {
        public override string InnerText
        {
            get { return Environment.NewLine; }
        }
    }

    /// <summary>
    /// Only the raw bytes and blip type are kept; size and scale words inside \pict are read and
    /// dropped, while the library's image element also reports width, height and scaling.
    /// </summary>
    public class RTFDomImage : RTFDomElement
    {
        public byte[] Data { get; set; }

        public RTFPicType PicType { get; set; }

        public override string InnerText
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// Table rows, cells and fields get no elements of their own here, so \cell and \row are
    /// ignored and cell texts run together within one paragraph, whereas DCSoft.RTF's DOM builds
    /// table, row, cell and field elements.
    /// </summary>
    public class RTFDomDocument : RTFDomElement
    {
        private string rtf;
        private int pos;
        private int uc = 1;
        private Encoding encoding = Encoding.GetEncoding(1252);
        private RTFDomParagraph paragraph;
        private StringBuilder text = new StringBuilder();

        public void LoadRTFText(string rtfText)
        {
            Elements.Clear();
            rtf = rtfText ?? string.Empty;
            pos = 0;
            paragraph = null;
            text.Clear();
            ReadGroupContent(0);
            FlushText();
            // 最后一段未以\par结束时也保留
            if (paragraph != null && paragraph.Elements.Count > 0)
            {
                Elements.Add(paragraph);
            }
            paragraph = null;
        }

        public void Load(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            {
                LoadRTFText(reader.ReadToEnd());
            }
        }

        RTFDomParagraph CurrentParagraph
        {
            get
            {
                if (paragraph == null)
                {
                    paragraph = new RTFDomParagraph();
                }
                return paragraph;
            }
        }

        void FlushText()
        {
            if (text.Length > 0)
            {
                CurrentParagraph.Elements.Add(new RTFDomText() { Text = text.ToString() });
                text.Clear();
            }
        }

        void EndParagraph()
        {
            FlushText();
            Elements.Add(CurrentParagraph);
            paragraph = null;
        }

        /// <summary>
        /// 读取一个组的内容，到对应的 } 为止
        /// </summary>
        void ReadGroupContent(int depth)
        {
            bool skip = false;
            bool first = true;
            List<byte> pending = new List<byte>();
            while (pos < rtf.Length)
            {
                char c = rtf[pos];
                if (c != '\\' || pos + 1 >= rtf.Length || rtf[pos + 1] != '\'')
                {
                    AppendBytes(pending, skip);
                }
                if (c == '{')
                {
                    pos++;
                    if (IsPicture())
                    {
                        ReadPicture();
                    }
                    else
                    {
                        ReadGroupContent(depth + 1);
                    }
                    first = false;
                }
                else if (c == '}')
                {
                    pos++;
                    return;
                }
                else if (c == '\\')
                {
                    pos++;
                    if (pos >= rtf.Length) break;
                    char n = rtf[pos];
                    if (n == '\\' || n == '{' || n == '}')
                    {
                        if (!skip) text.Append(n);
                        pos++;
                    }
                    else if (n == '\'')
                    {
                        pending.Add(byte.Parse(rtf.Substring(pos + 1, 2), NumberStyles.HexNumber));
                        pos += 3;
                    }
                    else if (n == '*')
                    {
                        skip = true;
                        pos++;
                    }
                    else if (char.IsLetter(n))
                    {
                        string word;
                        int? param;
                        ReadControlWord(out word, out param);
                        if (first && IsDestinationToSkip(word))
                        {
                            skip = true;
                        }
                        else if (!skip)
                        {
                            Apply(word, param);
                        }
                    }
                    else
                    {
                        // \~ \- \_ 等控制符号
                        if (!skip && n == '~') text.Append('\u00A0');
                        pos++;
                    }
                    first = false;
                }
                else
                {
                    if (c != '\r' && c != '\n' && !skip)
                    {
                        text.Append(c);
                    }
                    pos++;
                    first = false;
                }
            }
            AppendBytes(pending, skip);
        }

        void AppendBytes(List<byte> pending, bool skip)
        {
            if (pending.Count > 0)
            {
                if (!skip) text.Append(encoding.GetString(pending.ToArray()));
                pending.Clear();
            }
        }

        static bool IsDestinationToSkip(string word)
        {
            switch (word)
            {
                case "fonttbl":
                case "colortbl":
                case "stylesheet":
                case "info":
                case "listtable":
                case "listoverridetable":
                case "rsidtbl":
                case "generator":
                case "header":
                case "footer":
                case "xmlnstbl":
                case "themedata":
                case "latentstyles":
                    return true;
            }
            return false;
        }

        void Apply(string word, int? param)
        {
            switch (word)
            {
                case "par":
                    EndParagraph();
                    break;
                case "line":
                    FlushText();
                    CurrentParagraph.Elements.Add(new RTFDomLineBreak());
                    break;
                case "tab":
                    text.Append('\t');
                    break;
                case "ansicpg":
                    if (param.HasValue)
                    {
                        try { encoding = Encoding.GetEncoding(param.Value); } catch (Exception) { }
                    }
                    break;
                case "uc":
                    uc = param ?? 1;
                    break;
                case "u":
                    if (param.HasValue)
                    {
                        text.Append((char)(param.Value < 0 ? param.Value + 65536 : param.Value));
                        SkipFallback();
                    }
                    break;
            }
        }

        void SkipFallback()
        {
            int count = uc;
            while (count > 0 && pos < rtf.Length)
            {
                if (rtf[pos] == '\\' && pos + 1 < rtf.Length && rtf[pos + 1] == '\'')
                {
                    pos += 4;
                }
                else if (rtf[pos] == '{' || rtf[pos] == '}')
                {
                    break;
                }
                else
                {
                    pos++;
                }
                count--;
            }
        }

        void ReadControlWord(out string word, out int? param)
        {
            int start = pos;
            while (pos < rtf.Length && char.IsLetter(rtf[pos])) pos++;
            word = rtf.Substring(start, pos - start);
            param = null;
            int numStart = pos;
            if (pos < rtf.Length && rtf[pos] == '-') pos++;
            while (pos < rtf.Length && char.IsDigit(rtf[pos])) pos++;
            if (pos > numStart)
            {
                int value;
                if (int.TryParse(rtf.Substring(numStart, pos - numStart), out value))
                {
                    param = value;
                }
            }
            if (pos < rtf.Length && rtf[pos] == ' ') pos++;
        }

        bool IsPicture()
        {
            int p = pos;
            while (p < rtf.Length && char.IsWhiteSpace(rtf[p])) p++;
            if (string.CompareOrdinal(rtf, p, @"\pict", 0, 5) == 0 && (p + 5 >= rtf.Length || !char.IsLetter(rtf[p + 5])))
            {
                pos = p;
                return true;
            }
            if (string.CompareOrdinal(rtf, p, @"\*\shppict", 0, 10) == 0)
            {
                // {\*\shppict{\pict...}} 的外层
                pos = p + 10;
                return false;
            }
            return false;
        }

        /// <summary>
        /// 读取 {\pict ...} 组（已读过 {）
        /// </summary>
        void ReadPicture()
        {
            FlushText();
            RTFPicType picType = RTFPicType.Unknown;
            StringBuilder hex = new StringBuilder();
            int depth = 0;
            while (pos < rtf.Length)
            {
                char c = rtf[pos];
                if (c == '\\')
                {
                    pos++;
                    string word;
                    int? param;
                    ReadControlWord(out word, out param);
                    switch (word)
                    {
                        case "emfblip": picType = RTFPicType.Emfblip; break;
                        case "pngblip": picType = RTFPicType.Pngblip; break;
                        case "jpegblip": picType = RTFPicType.Jpegblip; break;
                        case "macpict": picType = RTFPicType.Macpict; break;
                        case "pmmetafile": picType = RTFPicType.Pmmetafile; break;
                        case "wmetafile": picType = RTFPicType.Wmetafile; break;
                        case "dibitmap": picType = RTFPicType.Dibitmap; break;
                        case "wbitmap": picType = RTFPicType.Wbitmap; break;
                    }
                }
                else if (c == '{')
                {
                    depth++;
                    pos++;
                }
                else if (c == '}')
                {
                    pos++;
                    if (depth == 0) break;
                    depth--;
                }
                else
                {
                    if (depth == 0 && Uri.IsHexDigit(c)) hex.Append(c);
                    pos++;
                }
            }
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = byte.Parse(hex.ToString(i * 2, 2), NumberStyles.HexNumber);
            }
            CurrentParagraph.Elements.Add(new RTFDomImage() { Data = data, PicType = picType });
        }
    }
}
