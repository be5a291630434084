/*
 * Scrolls a list of strings one at a time across a canvas, using a storyboard resource chosen by
 * ShowType and a per-item duration derived from the text size and Speed. Setting ItemsSource goes
 * through SetSource, which stops the animation, rebuilds the working list and starts ChangeItem at
 * its last entry. Each Completed event calls ChangeItem again for the next lower index. At index
 * 0, or with at most one item, the text is shown without scrolling in grd_msg. Nothing scrolls
 * until Loaded has picked the storyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace WelriLix
{
    /// <summary>
    /// MarqueeControl.xaml 的交互逻辑。
    /// 公告类型控件封装
    /// </summary>
    public partial class MarqueeControl : UserControl
    {
        /// <summary>
        /// Storyboard picked in Loaded from the canvas resources; it stays null until then, and
        /// SetSource checks for that null.
        /// </summary>
        Storyboard std;
        DoubleAnimation animation;
        /// <summary>
        /// Working copy holding the new list followed by the old list; index points into it and
        /// counts down toward 0.
        /// </summary>
        List<string> lst = new List<string>();
        int index = 0;
        /// <summary>
        /// Combined count of the new and old lists, used only to set the starting index.
        /// </summary>
        int total = 0;
        public MarqueeControl()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        #region 滚动方式

        /// <summary>
        /// Read in Loaded to pick the storyboard and in every ChangeItem call to set the direction,
        /// so switching between vertical and horizontal after Loaded keeps the storyboard already
        /// chosen.
        /// </summary>
        public MarqueeType ShowType
        {
            set { SetValue(ShowTypeProperty, value); }
            get { return (MarqueeType)GetValue(ShowTypeProperty); }
        }
        public static readonly DependencyProperty ShowTypeProperty =
            DependencyProperty.Register("ShowType", typeof(MarqueeType),
            typeof(MarqueeControl), new PropertyMetadata(MarqueeType.Up));

        #endregion

        #region 滚动速度

        /// <summary>
        /// Seconds of scrolling per unit of text-to-canvas size ratio, so a larger value scrolls
        /// more slowly.
        /// </summary>
        public double Speed
        {
            set { SetValue(SpeedProperty, value); }
            get { return (double)GetValue(SpeedProperty); }
        }
        public static readonly DependencyProperty SpeedProperty =
            DependencyProperty.Register("Speed", typeof(double),
            typeof(MarqueeControl), new PropertyMetadata(1.5));

        #endregion

        #region 滚动数据

        public List<string> ItemsSource
        {
            set { SetValue(ItemsSourceProperty, value); }
            get { return (List<string>)GetValue(ItemsSourceProperty); }
        }

        //使用事件语句来响应事件处理
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(List<string>),
            typeof(MarqueeControl), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Reassigning the same list instance does not re-run SetSource, so items added to that
        /// list in place are not picked up.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             if (e.NewValue == e.OldValue)
            return;
             var my = d as MarqueeControl;
             my.SetSource(e.NewValue as List<string>, e.OldValue as List<string>);
        }
        void SetSource(List<string> list,List<string> oldList)
        {
           // When both the incoming list and the current property value are null or empty, the
           // running animation is stopped and the items are cleared.
           if((list == null || list.Count <= 0) && (ItemsSource == null || ItemsSource.Count <= 0))
           {
               if(std != null)
                   std.Stop();
               lst.Clear();
               txtItem.Visibility = Visibility.Collapsed;
               grd_msg.Visibility = Visibility.Collapsed;
               return;
           }

            // std is assigned only in Loaded. Before that, a source change is stored in the
            // property and applied when Loaded runs.
            if(std != null)
            {
                std.Stop();//停止动画运行
                lst.Clear();//清空列表
                if(ItemsSource != null && ItemsSource.Count > 0)
                {
                    // Example: a new list of 2 and an old list of 3 give total 5 and index 4, the
                    // last slot of lst, which ChangeItem fills with the new items then the old
                    // ones, so the last old item scrolls first.
                    total = ItemsSource.Count + (oldList != null ? oldList.Count : 0);
                    index = total-1;
                    ChangeItem(list, oldList);
                }
            }
        }
        #endregion

       //执行动画事件
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ShowType == MarqueeType.Up || ShowType == MarqueeType.Down)//当类型为Up 或者Down 时
                std = canvas.Resources["stdUp"] as Storyboard;//storyboard为wpf中动画的容器
            if (ShowType == MarqueeType.Left || ShowType == MarqueeType.Right)//当类型为左右轮番滚动时
                std = canvas.Resources["stdLeft"] as Storyboard;
            // Only the storyboard's first child is retuned per item; its From, To and Duration are
            // overwritten before each Begin.
            animation = std.Children[0] as DoubleAnimation;
            // Each finished pass calls ChangeItem in stop mode, which either scrolls the next item
            // down or ends the cycle.
            std.Completed += (t, r) => ChangeItem(null, null, true);
            if (ItemsSource != null && ItemsSource.Count > 0)
                SetSource(ItemsSource, null);
        }
        /// <summary>
        /// IsStop false loads a new list and starts at index; IsStop true continues from the
        /// current index after a pass. Example with lst A, B, C and index 2: C scrolls, then B,
        /// then A is shown statically.
        /// </summary>
        void ChangeItem(List<string> list = null,List<string> oldList = null,bool IsStop = false)
        {
            if(!IsStop)
            {
                txtItem.Visibility = Visibility.Visible;
                grd_msg.Visibility = Visibility.Collapsed;
                lst.Clear();
                if (list != null)
                    lst.AddRange(list);
                if (oldList != null)
                    lst.AddRange(oldList);
            }
            else
            {
                // Reaching index 0 ends the cycle: that item goes to the static grd_msg view and
                // no further Begin is issued.
                if (index <= 0 || lst.Count <= 0)
                {
                    txtItem.Visibility = Visibility.Collapsed;
                    txt_str.Text = lst[index].ToString();
                    grd_msg.Visibility = Visibility.Visible;
                    return;
                }
            }
            txtItem.Text = lst[index].ToString();
            //列表个数等于一的时候，直接显示  防止没有数据的情况
            if(lst.Count <= 1)
            {
                txtItem.Visibility = Visibility.Collapsed;
                txt_str.Text = txtItem.Text;
                grd_msg.Visibility = Visibility.Visible;
                return;
            }
            //获取文字的文本高度
            txtItem.UpdateLayout();
            // Sizes are read after UpdateLayout so that they reflect the text just assigned.
            var width = canvas.ActualWidth;
            var height = canvas.ActualHeight;
            var textWidth = txtItem.ActualWidth;
            var textHeight = txtItem.ActualHeight;
            //设置滚动高度或者宽度
            if (ShowType == MarqueeType.Up)
            {
                // Vertical runs span the canvas height and minus the text height, horizontal runs
                // the canvas width and minus the text width, so each pass covers the canvas plus
                // the text's own size.
                animation.From = height;
                animation.To = -textHeight;
            }
            else if (ShowType == MarqueeType.Down)
            {
                animation.From = -textHeight;
                animation.To = height;
            }
            else if (ShowType == MarqueeType.Left)
            {
                animation.From = width;
                animation.To = -textWidth;
            }
            else if (ShowType == MarqueeType.Right)
            {
                animation.From = -textWidth;
                animation.To = width;
            }

            //计算滚动速度
            int speed = 0;
            if (ShowType == MarqueeType.Up || ShowType == MarqueeType.Down)
            {
                // The duration is (text size / canvas size) × Speed seconds, kept in whole
                // milliseconds. Example: 300 px of text on a 600 px canvas with the default Speed
                // of 1.5 scrolls for 750 ms; text of no size gives 0 and falls back to 400 ms.
                speed = (int)((textHeight / height) * Speed * 1000);
            }
            if (ShowType == MarqueeType.Left || ShowType == MarqueeType.Right)
            {
                speed = (int)((textWidth / width) * Speed * 1000);
            }
            if (speed < 1)//速度小于1时使用默认时长
                speed = 400;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, speed));

            //判断是否滚动到最后
            index--;//每次减一
            if(index <= -2)
            {
                return;
            }
            //处理滚动时间
            if (std != null)
            {
                std.Begin();//启动动画
            }
        }
    }
}
