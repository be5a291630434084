/*
 * Shows a watermark text while the box is empty and a clear button while it has text, and raises
 * the bubbling SearchTextChanged event about 500 ms after typing stops. Each text change updates
 * the watermark and button visibility and re-arms a one-shot timer. The timer's tick is marshalled
 * to the Dispatcher, and the event fires there only if Text differs from the text at the previous
 * firing. Template parts are fetched in OnApplyTemplate; a missing part is replaced by a new,
 * detached element, so later code can use it without null checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace WelriLix.Ui.Controls.WPF.Controls.TextBox
{
	/// <summary>
	/// SearchTextBox
	/// </summary>
	[TemplatePart(Name = WateMarkTextBlockName, Type = typeof(TextBlock))]
	[TemplatePart(Name = ClearButtonName, Type = typeof(Button))]
	public class SearchTextBox : System.Windows.Controls.TextBox
	{
		private const string WateMarkTextBlockName = "PART_WateMarkTextBlock";

		private const string ClearButtonName = "PART_Clear";

		private TextBlock wateMarkBlock;

		private Button _clearButton;


		public static DependencyProperty WateMarkProperty;


		private static void OnWateMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var image = d as SearchTextBox;
			if (image == null)
				return;
			if (image.wateMarkBlock != null)
				image.wateMarkBlock.Text = (string)e.NewValue;
		}

		public string WateMark
		{
			get { return (string)GetValue(WateMarkProperty); }
			set { SetValue(WateMarkProperty, value); }
		}

		static SearchTextBox()
		{
			WateMarkProperty = DependencyProperty.Register("WateMark", typeof(string), typeof(SearchTextBox), new FrameworkPropertyMetadata("水印", OnWateMarkChanged));
			
			//声明事件
			SearchTextChangedEvent = EventManager.RegisterRoutedEvent("SearchTextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
		}
		//声明文本内容查询改变事件
		public static readonly RoutedEvent SearchTextChangedEvent;
		//添加或移除事件处理程序
		public event RoutedEventHandler SearchTextChanged
		{
			add
			{
				this.AddHandler(SearchTextChangedEvent, value);
			}
			remove
			{
				this.RemoveHandler(SearchTextChangedEvent, value);
			}
		}

		private string oldText = string.Empty;

		public SearchTextBox()
		{
			this.TextChanged += OnTextChanged;
			timer = null;
			createLock = new object();
			oldText = this.Text;
		}

		private void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			SetWateShow();
			CreateTimer();
			// Re-arming with period Infinite makes the timer fire once. Each keystroke pushes the
			// deadline back, so a burst of typing yields a single tick 500 ms after the last
			// change.
			timer.Change(500, Timeout.Infinite);
		}
		private Timer timer;
		private object createLock;
		private void CreateTimer()
		{
			// The lock guards lazy creation so only one timer exists. It is created with due time
			// Infinite, so it never fires until OnTextChanged arms it.
			lock (createLock)
			{
				if (timer == null)
				{
					TimerCallback timerCallback = new System.Threading.TimerCallback(KeepAliveTick);
					// Create an event waiter, and initially wait "forever" until we're asked to do a keep-alive.
					timer = new Timer(timerCallback, null, Timeout.Infinite, Timeout.Infinite);
				}
			}
		}

		private void KeepAliveTick(object state)
		{
			// Timer callbacks run on a thread-pool thread, but Text and RaiseEvent need the UI
			// thread, so the check is queued to the Dispatcher.
			Dispatcher.BeginInvoke(new Action(OnNormalButtonClick));
		}

		private void OnNormalButtonClick()
		{
			// Example: after "a" fires, typing "ab" and then backspacing to "a" within 500 ms
			// gives a tick that sees "a" equal to oldText, so no event is raised.
			var text = this.Text;
			//没变不触发
			if (this.oldText == text)
			{
				return;
			}
			this.oldText = text;
			//发送搜索事件
			this.RaiseEvent(new System.Windows.RoutedEventArgs(SearchTextChangedEvent));
		}

		private void SetWateShow()
		{
			if (wateMarkBlock == null) return;
			if (String.IsNullOrEmpty(this.Text))
			{
				wateMarkBlock.Visibility = System.Windows.Visibility.Visible;
				_clearButton.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				wateMarkBlock.Visibility = System.Windows.Visibility.Collapsed;
				_clearButton.Visibility = System.Windows.Visibility.Visible;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			wateMarkBlock = GetTemplateChild<TextBlock>(WateMarkTextBlockName);
			wateMarkBlock.Text = WateMark;
			_clearButton = GetTemplateChild<Button>(ClearButtonName);
			_clearButton.Click += BtnOnClick;
			// SetWateShow returns early while wateMarkBlock is null, so text set before the
			// template applied is reflected only here.
			SetWateShow();
		}


		private void BtnOnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// Clearing Text raises TextChanged, which shows the watermark again and schedules a
			// SearchTextChanged event.
			Text = string.Empty;
		}

		private T GetTemplateChild<T>(string childName) where T : FrameworkElement, new()
		{
			// A fallback new T() is not in the visual tree, so changing its visibility has no
			// visible effect.
			var child = Template.FindName(childName, this) as T;
			if (child == null)
			{
				child = new T();
			}
			return child;
		}
	}
}
