/*
 * Shows a watermark text block while the box is empty and raises a bubbling SearchTextChanged
 * event only once typing pauses. Each text change updates the watermark's visibility and pushes
 * back one shared one-shot timer to 500 ms. When the timer fires, its callback posts to the UI
 * thread, which compares the text with the last reported value and raises the event only if they
 * differ. The watermark block comes from the template, so its text and visibility are first
 * applied in OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using Button = System.Windows.Controls.Button;

namespace WelriLix.Ui.Controls.WPF.Controls.TextBox
{
    [TemplatePart(Name = WateMarkTextBlockName, Type = typeof(TextBlock))]
    public class SearchTextBox : System.Windows.Controls.TextBox
    {
        public static DependencyProperty WateMarkProperty = DependencyProperty.Register(
            "WateMark",
            typeof(string),
            typeof(SearchTextBox),
            new FrameworkPropertyMetadata("水印", OnWateMarkChanged)
            );

        /// <summary>
        /// This can run before the template is applied, while wateMarkBlock is still null;
        /// OnApplyTemplate then copies the current value.
        /// </summary>
        private static void OnWateMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchTextBox showNotifyTextBox = d as SearchTextBox;
            if (showNotifyTextBox==null)
            {
                return;
            }
            if (showNotifyTextBox.wateMarkBlock != null)
            {
                showNotifyTextBox.wateMarkBlock.Text = (string)e.NewValue;
            }
        }

        public string WateMark
        {
            get { return (string)GetValue(WateMarkProperty); }
            set { SetValue(WateMarkProperty, value); }
        }

        private const string WateMarkTextBlockName = "PART_WateMarkTextBlock";
        private TextBlock wateMarkBlock;

        public static readonly RoutedEvent SearchTextChangedEvent = EventManager.RegisterRoutedEvent("SearchTextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));
        /// <summary>
        /// Created lazily and then reused; its callback runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private Timer timer;
        public event RoutedEventHandler SearchTextChanged
        {
            add { this.AddHandler(SearchTextChangedEvent, value); }
            remove { this.RemoveHandler(SearchTextChangedEvent, value); }
        }
        static SearchTextBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }
        private object createLock;
        /// <summary>
        /// Holds the text last reported through SearchTextChanged, starting with the text at
        /// construction, so repeated timer ticks cannot raise the event twice for the same text.
        /// </summary>
        private string oldText = string.Empty;
        public SearchTextBox()
        {
            TextChanged += OnTextChanged;
            timer = null;
            createLock = new object();
            oldText = Text;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SetWateShow();
            CreateTimer();
            // A due time of 500 with period -1 fires once, and each keystroke restarts the wait:
            // typing "abc" quickly gives one tick 500 ms after "c".
            timer.Change(500, -1);
        }

        private void CreateTimer()
        {
            lock (createLock)
            {
                if (timer == null)
                {
                    var callback = new TimerCallback(KeepAliveTick);

                     // Created disabled (-1, -1); OnTextChanged arms it.
                     timer = new Timer(callback, null, -1, -1);
                }
            }
        }

        private void KeepAliveTick(object state)
        {
            // Reading Text and raising the routed event need the UI thread, so the work is posted
            // to the Dispatcher.
            Dispatcher.BeginInvoke(new Action(OnNormalButtonClick));
        }
        private void OnNormalButtonClick()
        {
            var text = Text;
            // Typing a letter and deleting it within 500 ms leaves the text unchanged, so no event
            // is raised.
            if (oldText == text)
            {
                return;
            }
            oldText = text;
            RaiseEvent(new RoutedEventArgs(SearchTextChangedEvent));
        }

        private void SetWateShow()
        {
            if (wateMarkBlock==null)
            {
                return;
            }
            if (string.IsNullOrEmpty(Text))
            {
                wateMarkBlock.Visibility = Visibility.Visible;
            }
            else
            {
                wateMarkBlock.Visibility = Visibility.Collapsed;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The helper returns a new, detached TextBlock when the part is missing, so
            // wateMarkBlock is never null after this line.
            wateMarkBlock = GetTemplateChild<TextBlock>(WateMarkTextBlockName);
            wateMarkBlock.Text = WateMark;
            SetWateShow();
        }

        private T GetTemplateChild<T>(String childName)
            where T : FrameworkElement, new()
        {
            T child = this.Template.FindName(childName, this) as T;
            if (child == null)
            {
                child = new T(); //在非运行时模式下Template.FindName获取不到，这我只能这样处理咯，否则都报错
            }
            return child;
        }
    }
}
