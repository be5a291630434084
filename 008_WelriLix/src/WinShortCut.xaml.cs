/*
 * A full-screen window for capturing a region of the screen. The constructor takes a snapshot of
 * the primary screen and paints it as the window background, so the user selects on a frozen
 * image. Four grid parts (gv_left, gv_right, gv_top, gv_bottom) act as margins around the
 * selection. The first left-button drag sets these margins from the drag corners; later drags
 * shift the selection while keeping every margin non-negative. Double-clicking copies the selected
 * rectangle into a Bitmap, passes it to ProcedureImageHandler and closes the window; right-click
 * or Escape closes it without capturing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// WinShortCut.xaml 的交互逻辑
    /// </summary>
    public partial class WinShortCut : Window
    {
        /// <summary>
        /// Callback that receives the cropped bitmap on double-click; the bitmap is disposed after
        /// the callback returns, so a handler that keeps the image must copy it.
        /// </summary>
        public dProcedureImage ProcedureImageHandler;   //外部函数处理程序Handler

        #region 参数
        private bool isLeftButtonDown = false;  //左键是否按下
        /// <summary>
        /// Becomes true when the first drag ends; from then on, drags move the selection instead of
        /// redrawing it.
        /// </summary>
        private bool isSelected = false;    //鼠标是否选定区域
        private System.Windows.Point startPoint;   //鼠标崔按下所在点
        private System.Windows.Point finishPoint;   //鼠标抬起来进最后所在位置
        private Cursor oriCursor;
        /// <summary>
        /// Snapshot taken at construction; it is used for the background and for GetColor.
        /// </summary>
        private System.Drawing.Bitmap Desktop;
        #endregion

        public WinShortCut()
        {
            InitializeComponent();
            // The window and the top and left margins start at the full primary-screen size, so
            // the visible selection initially has no area.
            gv_top.Height = this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            gv_left.Width = this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            Left = Top = 0;

            Desktop = GetDesktop();
            // GetHbitmap creates a GDI handle that the converted BitmapSource does not own, so
            // DeleteObject frees it straight after conversion.
            IntPtr hBitmap = Desktop.GetHbitmap();
            BitmapSource deskop_image = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            this.Background = new ImageBrush(deskop_image);        //设置整个屏幕的截图作为背景
        }

        #region 释放相关资源

        private void Dispose()
        {
            if (Desktop != null)
                Desktop.Dispose();

            if(ProcedureImageHandler!=null)
            {
                ProcedureImageHandler= null;

            }
        }
        #endregion

        #region 获取屏幕截图
        public Bitmap GetDesktop()
        {
            // Relies on the window size set in the constructor, so it must be called after that
            // size is assigned.
            Bitmap bitmap = new Bitmap((int)this.Width, (int)this.Height);//实例化一个和窗口一样大小的位图
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);//从一个继承自Image类的对象中创建Graphics对象   
            g.CopyFromScreen(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, 0), new System.Drawing.Size((int)this.Width, (int)this.Height));
            return bitmap;
        }

        public Bitmap GetImage()
        {
            // The selection size is the window size minus the opposite margins, e.g. a width of
            // 1920 with left 100 and right 1420 gives 400.
            Bitmap bitmap = new Bitmap((int)(this.Width - gv_left.Width - gv_right.Width), (int)(this.Height - gv_top.Height - gv_bottom.Height));
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bitmap);
            System.Drawing.Point ponit1 = new System.Drawing.Point((int)gv_left.Width, (int)gv_top.Height);
            System.Drawing.Size size = new System.Drawing.Size((int)(this.Width - gv_left.Width - gv_right.Width), (int)(this.Height - gv_top.Height - gv_bottom.Height));
            // Copies from the live screen, starting at the selection's top-left corner.
            graph.CopyFromScreen(ponit1, new System.Drawing.Point(0, 0), size);
            return bitmap;
        }

        #endregion

        #region 生成遮罩

        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The cursor is saved so mouse-up can restore it; SizeAll signals moving an existing
            // selection, SizeNWSE drawing a new one.
            oriCursor = this.Cursor;
            isLeftButtonDown = true;
            if (isSelected)
                this.Cursor = System.Windows.Input.Cursors.SizeAll;
            else
                this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
            startPoint = e.GetPosition(this);   //第一次按下的位置
        }

        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Cursor = oriCursor;
            if (isLeftButtonDown == true)
            {
                isLeftButtonDown = false;
                isSelected = true;
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isLeftButtonDown)
                return;
            System.Windows.Point nowPosition = e.GetPosition(this);
           
            if (!isSelected )
            {
                // The smaller coordinate always becomes the near margin, whichever way the drag
                // goes, e.g. width 1920, start X 500 and pointer X 100 give left 100 and right
                // 1420.
                if (startPoint.X < nowPosition.X)   //如果开始选择区域，
                {
                    //确定最终选择区域和其他区域的占位
                    gv_left.Width = startPoint.X;
                    gv_right.Width = this.Width - nowPosition.X;
                }
                else
                {
                    gv_left.Width = nowPosition.X;
                    gv_right.Width = this.Width - startPoint.X;
                }
                if (startPoint.Y < nowPosition.Y)
                {
                    gv_top.Height = startPoint.Y;
                    gv_bottom.Height = this.Height - nowPosition.Y;
                }
                else
                {
                    gv_top.Height = nowPosition.Y;
                    gv_bottom.Height = this.Height - startPoint.Y;
                }
                finishPoint = nowPosition;
            }
            else if (isSelected )
            {
                //拖拽选区移动

                double xMoveLength = nowPosition.X - startPoint.X;
                // Both margins shift by the same delta, so the selection keeps its size; the move
                // is skipped on any axis where a margin would go negative.
                if (gv_left.Width + xMoveLength >= 0 && gv_right.Width - xMoveLength >= 0)
                {
                    gv_left.Width += xMoveLength;
                    gv_right.Width -= xMoveLength;
                }
                double yMoveLength = nowPosition.Y - startPoint.Y;
                if (gv_top.Height + yMoveLength >= 0 && gv_bottom.Height - yMoveLength >= 0)
                {
                    gv_top.Height += yMoveLength;
                    gv_bottom.Height -= yMoveLength;
                }
                // Resetting startPoint makes the next delta relative to this position instead of
                // the original press point.
                startPoint = nowPosition;
                finishPoint = nowPosition;
            }
            SetSPMsg(startPoint, finishPoint);
        }

        
        private void main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           
                // Nothing is captured when the selection lacks a positive width and height, e.g. a
                // double-click before any drag.
                if ((int)(this.Width - gv_left.Width - gv_right.Width) <= 0 || (int)(this.Height - gv_top.Height - gv_bottom.Height) <= 0)
                    return;
                Bitmap bmp = GetImage();    //截取图片
                if (ProcedureImageHandler != null)
                {
                    ProcedureImageHandler(bmp);
                }

                this.Close();
 
                if(bmp!=null)
                {
                    bmp.Dispose();

                }
                Dispose();
                


          }
     
        private void Cav_Back_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void Cav_Back_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The key is compared by its enum name.
            if (e.Key.ToString() == "Escape")
            {
                Close();
        
            }
        }
        #endregion

        #region 自动坐标支撑
        private void SetSPMsg(System.Windows.Point firstPoint, System.Windows.Point lastPoint)
        {
            // The size is last minus first, so it is negative when dragging up or to the left.
            double SizeX = lastPoint.X - firstPoint.X;
            double SizeY = lastPoint.Y - firstPoint.Y;
            SPMsg.Visibility = Visibility.Visible;
            System.Windows.Point pos = System.Windows.Input.Mouse.GetPosition(this);
            System.Windows.Media.Color color = GetColor(pos);
            txtSize.Text = "区域大小：" + SizeX.ToString() + " * " + SizeY.ToString();
            txtPos.Text = "鼠标位置：(" + pos.X.ToString() + "," + pos.Y.ToString() + ")";
            txtRGB.Text = "当前RGB：(" + color.R.ToString() + "," + color.G.ToString() + "," + color.B.ToString() + ")";
            double firstX = Math.Min(firstPoint.X, lastPoint.X);
            double firstY = Math.Min(firstPoint.Y, lastPoint.Y);
            // The info panel sits 8 units above the selection, or below its top edge when there is
            // no room above. For example, with SPMsg.Height 60 and a top of 30, 30 < 68, so the
            // panel's top margin becomes 38.
            if (firstY < SPMsg.Height + 8)
            {
                SPMsg.Margin = new System.Windows.Thickness(0, firstY + 8, 0, 0);
            }
            else
            {
                SPMsg.Margin = new System.Windows.Thickness(0, firstY - SPMsg.Height - 8, 0, 0);
            }
        }
        /// <summary>
        /// 返回鼠标所在位置RGB组成的颜色。
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public System.Windows.Media.Color GetColor(System.Windows.Point point)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // number.
                int x = Convert.ToInt32(point.X);   //x坐标
                int y = Convert.ToInt32(point.Y);   //y坐标

                // Reads from the snapshot taken at construction, so the colour shown comes from
                // the frozen screen.
                System.Drawing.Color pixel = Desktop.GetPixel(x, y);
                return System.Windows.Media.Color.FromArgb(pixel.A, pixel.R, pixel.G, pixel.B);
            }
            catch(Exception exp1)
            {
                // Points outside the snapshot make GetPixel throw; the result is then the default
                // colour, with every channel zero.
                return new System.Windows.Media.Color();
            }
        }
        #endregion
       
         /// <summary>
         /// Frees the GDI bitmap handle returned by GetHbitmap.
         /// </summary>
         [DllImport("gdi32")]
         private static extern int DeleteObject(IntPtr o);
    }
}
