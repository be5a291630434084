using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelriLix.ThreeTools.CaptureImage
{
    /// <summary>
    /// 截图工具：全屏显示桌面截图，拖动鼠标选取区域，双击或回车确定（DialogResult.OK，Image 为所选区域），
    /// 右键或 Esc 取消
    /// </summary>
    public class CaptureImageTool : Form
    {
        private readonly Bitmap _desktop;
        private Point _startPoint;
        private Rectangle _selectRect = Rectangle.Empty;
        private bool _isDrawing;

        public CaptureImageTool()
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            _desktop = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(_desktop))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            ShowInTaskbar = false;
            DoubleBuffered = true;
            KeyPreview = true;
            BackgroundImage = _desktop;
        }

        /// <summary>
        /// 选取区域的图片（确定后有效）
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// 未选取时的光标
        /// </summary>
        public Cursor SelectCursor { get; set; }

        /// <summary>
        /// 选取时的光标
        /// </summary>
        public Cursor DrawCursor { get; set; }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Cursor = SelectCursor ?? Cursors.Arrow;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                Cancel();
                return;
            }
            if (e.Button != MouseButtons.Left) return;
            _isDrawing = true;
            _startPoint = e.Location;
            _selectRect = new Rectangle(e.Location, Size.Empty);
            Cursor = DrawCursor ?? Cursors.Cross;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_isDrawing) return;
            _selectRect = Rectangle.FromLTRB(Math.Min(_startPoint.X, e.X), Math.Min(_startPoint.Y, e.Y),
                Math.Max(_startPoint.X, e.X), Math.Max(_startPoint.Y, e.Y));
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left) return;
            _isDrawing = false;
            Cursor = SelectCursor ?? Cursors.Arrow;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Confirm();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                Cancel();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                Confirm();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selectRect.Width > 0 && _selectRect.Height > 0)
            {
                using (var pen = new Pen(Color.DeepSkyBlue, 1))
                {
                    e.Graphics.DrawRectangle(pen, _selectRect);
                }
            }
        }

        private void Confirm()
        {
            if (_selectRect.Width <= 0 || _selectRect.Height <= 0) return;
            Image = _desktop.Clone(_selectRect, _desktop.PixelFormat);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _desktop.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
