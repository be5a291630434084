// Replacement for DCSoft.RTF's RTFDocumentWriter: writes RTF text (font table, paragraphs, text runs, line breaks, PNG pictures) to a TextWriter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace DCSoft.RTF
{
    public enum RTFAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>
    /// Holds only a font and an alignment, and WriteString turns the font into face and size alone,
    /// so bold, italic and underline are lost; DCSoft.RTF's format info also carries those styles
    /// and colours, which its writer emits.
    /// </summary>
    public class DocumentFormatInfo
    {
        public Font Font { get; set; }

        public RTFAlignment Align { get; set; }
    }

    public class RTFDocumentWriter
    {
        private readonly TextWriter writer;
        private readonly List<string> fonts = new List<string>();
        private bool headerWritten;

        public RTFDocumentWriter(TextWriter writer)
        {
            this.writer = writer;
        }

        /// <summary>
        /// true: only collect fonts and colours (a first pass); false: write
        /// </summary>
        public bool CollectionInfo { get; set; }

        public void WriteFont(Font font)
        {
            if (font != null && !fonts.Contains(font.Name))
            {
                fonts.Add(font.Name);
            }
        }

        public void WriteStartDocument()
        {
            if (CollectionInfo)
            {
                return;
            }
            writer.Write(@"{\rtf1\ansi\ansicpg1252\deff0");
            writer.Write(@"{\fonttbl");
            for (int i = 0; i < fonts.Count; i++)
            {
                writer.Write(@"{\f" + i + " " + Escape(fonts[i]) + ";}");
            }
            writer.Write("}");
            headerWritten = true;
        }

        public void WriteEndDocument()
        {
            if (!CollectionInfo && headerWritten)
            {
                writer.Write("}");
            }
        }

        public void WriteStartGroup()
        {
            if (!CollectionInfo) writer.Write("{");
        }

        public void WriteEndGroup()
        {
            if (!CollectionInfo) writer.Write("}");
        }

        public void WriteStartParagraph()
        {
            if (!CollectionInfo) writer.Write(@"\pard");
        }

        public void WriteEndParagraph()
        {
            if (!CollectionInfo) writer.Write(@"\par ");
        }

        public void WriteLineBreak()
        {
            if (!CollectionInfo) writer.Write(@"\line ");
        }

        public void WriteString(string text, DocumentFormatInfo info)
        {
            if (info != null && info.Font != null)
            {
                WriteFont(info.Font);
            }
            if (CollectionInfo || string.IsNullOrEmpty(text))
            {
                return;
            }
            StringBuilder sb = new StringBuilder("{");
            if (info != null)
            {
                switch (info.Align)
                {
                    case RTFAlignment.Center: sb.Append(@"\qc"); break;
                    case RTFAlignment.Right: sb.Append(@"\qr"); break;
                    case RTFAlignment.Justify: sb.Append(@"\qj"); break;
                    default: sb.Append(@"\ql"); break;
                }
                if (info.Font != null)
                {
                    sb.Append(@"\f").Append(fonts.IndexOf(info.Font.Name));
                    sb.Append(@"\fs").Append((int)Math.Round(info.Font.SizeInPoints * 2));
                }
                sb.Append(' ');
            }
            foreach (string line in text.Split('\r'))
            {
                if (sb.Length > 0 && sb[sb.Length - 1] != ' ' && sb[sb.Length - 1] != '{')
                {
                    sb.Append(@"\line ");
                }
                sb.Append(Escape(line.Replace("\n", string.Empty)));
            }
            sb.Append("}");
            writer.Write(sb.ToString());
        }

        /// <summary>
        /// 写入图片（以PNG写入）
        /// </summary>
        public void WriteImage(Image image, int width, int height, byte[] data)
        {
            if (CollectionInfo || image == null)
            {
                return;
            }
            byte[] bytes;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                bytes = ms.ToArray();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(@"{\pict\pngblip");
            sb.Append(@"\picw").Append(image.Width).Append(@"\pich").Append(image.Height);
            sb.Append(@"\picwgoal").Append(width * 15).Append(@"\pichgoal").Append(height * 15).Append(' ');
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            sb.Append("}");
            writer.Write(sb.ToString());
        }

        public void Close()
        {
            writer.Flush();
            writer.Close();
        }

        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sb.Append(@"\u").Append((short)c).Append('?');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
