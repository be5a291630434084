/*
 * Builds one chat message on screen: a header with sender name and time, and below it a content
 * panel (gdContent) that callers fill in call order with text, face images, spacer lines and
 * status-icon rows. The header colour depends on IsMeSendMsg, so that flag must be set before
 * SetHeader is called. Brushes and the font style are static and shared by all instances: the
 * first constructor call creates them, and SetFontStyleInfo replaces the font style for every
 * item. Dispose empties the panel and detaches the image double-click handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.Common.Receive;
using WelriLix.Ui.Controls.WPF.Controls;

namespace WelriLix
{
	/// <summary>
	/// MessageItem.xaml 的交互逻辑
	/// </summary>
	public partial class MessageItem : UserControl,IDisposable
    {

        private Boolean isInUnReadBox;
	    /// <summary>
	    /// Shared by every MessageItem and created by initstyle during the first construction.
	    /// </summary>
	    private static Brush sendBrush;
        private static Brush reciveBrush;
        private static FontStyleInfo fontStyle;
        /// <summary>
        /// False by default, so header text uses the received-message brush unless this is set
        /// first.
        /// </summary>
        private Boolean isMeSendMsg=false;
        

		public MessageItem()
		{
			InitializeComponent();
		    initstyle();
		}

        /// <summary>
        /// Removes children from the front one at a time, detaching ImageMouseDown from each
        /// ImageExtendControl before it leaves the panel.
        /// </summary>
        public void Dispose()
        {
            while (gdContent.Children.Count > 0)
            {
                if (gdContent.Children[0] is ImageExtendControl)
                {
                    ((ImageExtendControl)gdContent.Children[0]).MouseLeftButtonDown -= ImageMouseDown;
                }
                gdContent.Children.RemoveAt(0);
            }
        }
      
        public Boolean IsInUnReadBox
        {
            get { return isInUnReadBox; }
            set { isInUnReadBox = value; }
        }
        
        public Boolean IsMeSendMsg
        {
            set { isMeSendMsg = value; }
            get { return isMeSendMsg; }
        }

        /// <summary>
        /// 设置字体样式
        /// </summary>
        /// <param name="fstyle"></param>
        public static void SetFontStyleInfo(FontStyleInfo fstyle)
        {
            // A null argument is ignored and the current style is kept; when none was ever given,
            // initstyle's size-12 style stays in use.
            if (fstyle != null)
            {
                fontStyle = fstyle;
            }
        }

        public void SetHeader(string UserName, string sendtime)
        {

            // Sent and received messages get different header colours from the static brushes.
            if(IsMeSendMsg)
            {
                tbUserName.Foreground = sendBrush;
                tbTime.Foreground = sendBrush;
            }
            else
            {
                tbUserName.Foreground = reciveBrush;
                tbTime.Foreground = reciveBrush;
            }

            // A blank or whitespace name leaves the previous user name in place, while the time is
            // always overwritten, even with null.
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                tbUserName.Text = UserName;
            }
            tbTime.Text = sendtime;
           
        }
        public void AppendText(string content)
        {
            // Each call adds its own wrapping TextBlock after whatever the panel already holds.
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Margin = new Thickness(0d, 2d, 3d, 2d);
            tb.Text = content;
            gdContent.Children.Add(tb);
        }
        
        public Boolean AppendFace(string code)
        {
            // Looks up the face by its code through the LoadFace singleton; an unknown code
            // returns false and adds nothing.
            ImageClass img = LoadFace.GetInstance().GetFace(code);
            if (img == null)
            {
                return false;
            }
            SymbolFace sf = new SymbolFace();
            sf.Code = code;
            sf.Stretch = System.Windows.Media.Stretch.None;
            // Loads the face picture as a System.Drawing image from the file path that LoadFace
            // returned, for the SymbolFace control.
            sf.Image = System.Drawing.Image.FromFile(img.FacePath);
            gdContent.Children.Add(sf);
            return true;
        }

        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click acts; single clicks are ignored.
            if (e.ClickCount == 2)
            {
                string filePath = (sender as ImageExtendControl).Location;
                // A path that no longer exists is skipped without notice; otherwise the file path
                // is started as a process.
                if (!IoHelper.Exists(filePath.Trim()))
                {
                    return;
                }
                Process process = new Process();
                process.StartInfo.FileName = filePath;
                process.Start();
            }
        }

        //添加换行
        public void AppendNewLine(double height)
        {
            // An empty TextBlock serves as vertical space: its height sets the gap, and its
            // MinWidth keeps it at least 500 units wide.
            TextBlock tb = new TextBlock();
            tb.Height = height;
            tb.MinWidth = 500;
            gdContent.Children.Add(tb);
        }

        public void AddTextMsg(ResponseStatus status,string content,string mtime)
        {
            // The header time is replaced by this message's time.
            tbTime.Text = mtime;
            string strHome = Directory.GetCurrentDirectory();
            string imgUrl=null;
            // Icon paths are relative to the current working directory. Any status not listed
            // leaves imgUrl null, and the combined path is then just that directory.
            switch (status)
            {
                case ResponseStatus.OK:
                    imgUrl = @"Images\SysImage\nt.png";
                    break;
                case ResponseStatus.None:
                    imgUrl = @"Images\SysImage\Right.png";
                    break;
                case ResponseStatus.Warning:
                    imgUrl = @"Images\SysImage\jingao.png";
                    break;
                case ResponseStatus.Exception:
                    imgUrl = @"Images\SysImage\error.png";
                    break;
            }
          
            BitmapImage img=LoadFace.GetInstance().GetImageByPath(System.IO.Path.Combine(strHome, imgUrl ?? string.Empty));


            System.Windows.Controls.Image image = new System.Windows.Controls.Image();

            // The icon is fixed at 16 high, stretched to fill, and placed left of the text in a
            // horizontal row.
            image.Height = 16;
            image.Stretch=System.Windows.Media.Stretch.Fill;
           
            image.Source =img;
            TextBlock textBlock = new TextBlock();
            textBlock.Text = content;

            StackPanel sp=new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(image);
            sp.Children.Add(textBlock);

            gdContent.Children.Add(sp); ;


        }

        public void AddShake(string userName)
        { }
        
        //初始化字体样式
        private void initstyle()
        {
            //加载字体
            if (sendBrush == null)
            {
                // Both brushes are created together, so testing sendBrush covers both: green
                // (#0bb400) for sent messages and blue (#0000FF) for received ones.
                BrushConverter bc = new BrushConverter();
                sendBrush = (Brush)bc.ConvertFromString("#0bb400");
                reciveBrush = (Brush)bc.ConvertFromString("#0000FF");
            }
            if (fontStyle == null)
            {
                 // Default used when SetFontStyleInfo has not been given a style.
                 fontStyle= new FontStyleInfo{FontSize=12};
            }
        }
    }
}
