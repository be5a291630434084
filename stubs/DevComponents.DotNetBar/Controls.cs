// Stand-in for DotNetBar's controls (CircularProgress, DataGridViewX, DataGridViewCheckBoxXColumn, ComboBoxEx, TextBoxX, ComboItem) over stock Windows Forms controls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>
    /// A ring that fills with Value/Maximum, or turns while IsRunning, with ProgressText or the
    /// percentage in its middle.
    /// </summary>
    public class CircularProgress : Control
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private bool _isRunning;
        private int _angle;
        private int _value;
        private int _maximum = 100;

        public CircularProgress()
        {
            BackgroundStyle = new ElementStyle();
            ProgressColor = Color.SteelBlue;
            DoubleBuffered = true;
            _timer.Tick += (s, e) =>
            {
                _angle = (_angle + 30) % 360;
                Invalidate();
            };
        }

        public ElementStyle BackgroundStyle { get; private set; }
        /// <summary>
        /// The ring is always drawn as a thin arc, and ProgressBarType and BackgroundStyle are only
        /// stored, while the library draws the line, dot or donut type chosen.
        /// </summary>
        public eCircularProgressType ProgressBarType { get; set; }
        public Color ProgressColor { get; set; }
        public string ProgressText { get; set; }
        public bool ProgressTextVisible { get; set; }
        public eDotNetBarStyle Style { get; set; }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value;
                _timer.Enabled = value;
                Invalidate();
            }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Invalidate();
            }
        }

        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var size = Math.Min(Width, Height) - 6;
            if (size <= 0)
            {
                return;
            }
            var rect = new Rectangle((Width - size) / 2, (Height - size) / 2, size, size);
            var color = ProgressColor == Color.Transparent ? ForeColor : ProgressColor;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var pen = new Pen(color, 3))
            {
                if (_isRunning)
                {
                    e.Graphics.DrawArc(pen, rect, _angle, 270);
                }
                else if (_maximum > 0)
                {
                    e.Graphics.DrawArc(pen, rect, -90, 360f * _value / _maximum);
                }
            }
            var text = _isRunning || !ProgressTextVisible ? ProgressText : (_maximum > 0 ? (100 * _value / _maximum) + "%" : string.Empty);
            if (!string.IsNullOrEmpty(text))
            {
                TextRenderer.DrawText(e.Graphics, text, Font, rect, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class DataGridViewX : DataGridView
    {
    }

    public class DataGridViewCheckBoxXColumn : DataGridViewCheckBoxColumn
    {
        public bool Checked { get; set; }
        public CheckState CheckState { get; set; }
        public object CheckValue { get; set; }
    }

    /// <summary>
    /// A combo box that draws its own entries, by their display text.
    /// </summary>
    public class ComboBoxEx : ComboBox
    {
        public eDotNetBarStyle Style { get; set; }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    /// <summary>
    /// A text box that shows WatermarkText while it is empty.
    /// </summary>
    public class TextBoxX : TextBox
    {
        private string _watermarkText;

        public TextBoxX()
        {
            Border = new ElementStyle();
        }

        /// <summary>
        /// Border, DisabledBackColor and PreventEnterBeep are only stored. With this stub a
        /// single-line box still beeps on Enter, and a disabled box takes the system colour rather
        /// than the one set.
        /// </summary>
        public ElementStyle Border { get; private set; }
        public Color DisabledBackColor { get; set; }
        public bool PreventEnterBeep { get; set; }

        public string WatermarkText
        {
            get { return _watermarkText; }
            set
            {
                _watermarkText = value;
                if (string.IsNullOrEmpty(Text))
                {
                    Invalidate();
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // WM_PAINT
            if (m.Msg == 0x000F && string.IsNullOrEmpty(Text) && !Focused && !string.IsNullOrEmpty(_watermarkText))
            {
                using (var g = CreateGraphics())
                {
                    TextRenderer.DrawText(g, _watermarkText, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                }
            }
        }
    }
}

namespace DevComponents.Editors
{
    /// <summary>
    /// An entry of a ComboBoxEx, shown by its Text.
    /// </summary>
    public class ComboItem
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
