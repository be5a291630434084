/*
 * A paging bar. TotalCount and PageSize yield PageCount. The first, previous, next and last
 * buttons, and Enter in the page box, all go through OnPageChanging, which clamps the target page,
 * raises the cancellable PageChanging, then sets PageIndex and raises PageChanged with the last
 * picked date. Changes to the paging dependency properties raise PropertyChanged for
 * CanGoFirstOrPrev and CanGoLastOrNext so bound buttons re-evaluate. A date picker and a search
 * popup forward their input as SelectedData and SearchMessage events, and the page box accepts
 * only digits.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace WelriLix.Ui.Controls.WPF.Controls
{
	/// <summary>
	/// Navigator.xaml 的交互逻辑
    /// </summary>
    public partial class Navigator : UserControl, INotifyPropertyChanged,IDisposable
    {
        #region 自定义路由事件

        public delegate void PageChangingRouteEventHandler(object sender, PageChangingEventArgs e);

        /// <summary>
        /// Raised before the page moves; a handler can set IsCancel to keep the current page.
        /// </summary>
        public event PageChangingRouteEventHandler PageChanging;


        public delegate void PageChangedRouteEventHandler(object sender, PageChangedEventArgs e);
       
        /// <summary>
        /// Raised only after PageIndex has been updated.
        /// </summary>
        public event PageChangedRouteEventHandler PageChanged;


        public delegate void SelectedDateEventHandler(object sender, SelectDateEventArgs e);

        public event SelectedDateEventHandler SelectedData;

        public delegate void SearchMessageEventHandler(object sender, SearchMessageEventArgs e);

        public event SearchMessageEventHandler SearchMessage;

        
      

        #endregion


        #region 属性
        public static readonly DependencyProperty IsShowSearchProperty =
          DependencyProperty.Register("IsShowSearch", typeof(bool), typeof(Navigator), new UIPropertyMetadata(false, new PropertyChangedCallback((sender, e) =>
          {
              Navigator uc = sender as Navigator;
              if (uc == null) return;
              uc.WMbtSearch.Visibility = Visibility.Visible;

          })));

        public bool IsShowSearch
        {
            get { return (bool)GetValue(IsShowSearchProperty); }
            set { SetValue(IsShowSearchProperty, value); }
        }

        public static readonly DependencyProperty IsShowDateTimeProperty =
          DependencyProperty.Register("IsShowDateTime", typeof(bool), typeof(Navigator), new UIPropertyMetadata(true, new PropertyChangedCallback((sender, e) =>
          {
              Navigator uc = sender as Navigator;
              if (uc == null) return;
              uc.datePickerCtl.Visibility = Visibility.Hidden;

          })));

        public bool IsShowDateTime
        {
            get { return (bool)GetValue(IsShowDateTimeProperty); }
            set { SetValue(IsShowDateTimeProperty, value); }
        }

        /// <summary>
        /// Defaults to page 1; each change refreshes the CanGo flags.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(Navigator), new UIPropertyMetadata(1, ( sender,  e) =>
            {
               (sender as Navigator).ChangeNavigationButtonState(); 
            }));



        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(Navigator), new UIPropertyMetadata(20, new PropertyChangedCallback((sender, e) => 
            { Navigator ger = sender as Navigator;
                if (ger == null)
                    return;
                ger.ChangeNavigationButtonState();
            })));


        /// <summary>
        /// Changing TotalCount recomputes PageCount and re-clamps PageIndex before the button flags
        /// are refreshed.
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty =
            DependencyProperty.Register("TotalCount", typeof(int), typeof(Navigator), new UIPropertyMetadata(0, new PropertyChangedCallback((sender, e) =>
                {
                    Navigator ger = sender as Navigator;
                    if (ger == null)
                        return;
                    ger.InitData();
                    ger.ChangeNavigationButtonState();
                })));


        /// <summary>
        /// Has no change callback; InitData sets it through the private setter.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(Navigator), new UIPropertyMetadata(1));


        public int PageIndex
        {
            get { return (int)GetValue(PageIndexProperty); }
            set { SetValue(PageIndexProperty, value); }
        }

        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set
            {
                // InitData runs only when the size is set through this CLR setter. Bindings and
                // styles call SetValue directly, so in that case only the PageSize callback runs,
                // and that callback does not recompute PageCount.
                SetValue(PageSizeProperty, value);
                InitData();
            }
        }

        public int TotalCount
        {
            get { return (int)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }
        
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            private set { SetValue(PageCountProperty, value); }
        }


        /// <summary>
        /// These are plain computed properties; bindings learn of changes only through
        /// ChangeNavigationButtonState.
        /// </summary>
        public bool CanGoFirstOrPrev
        {
            get
            {
                if (this.PageIndex <= 1)
                    return false;
                else
                    return true;
            }
        }

        public bool CanGoLastOrNext
        {
            get
            {
                // Example: PageIndex 3 with PageCount 3 gives false, disabling next and last.
                if (PageIndex >= PageCount)
                    return false;
                else
                    return true;
            }
        }
        #endregion
       
        /// <summary>
        /// Set by the date picker handler and passed along with every PageChanged.
        /// </summary>
        public Nullable<DateTime> selectTime;

        public Navigator()
		{
			this.InitializeComponent();
        }

        #region 内部方法和事件
 
        public void Dispose() {
            // Clearing the events releases the references this control holds to its subscribers.
            this.PageChanging = null;
            this.PageChanged = null;
            this.SelectedData = null;
            this.SearchMessage = null;
            this.datePickerCtl.SelectedDateChanged -= datePickerCtl_SelectedDateChanged;
            // Removing a newly built delegate works because delegates compare equal when they wrap
            // the same method on the same target.
            this.txtPageIndex.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(txtPageIndex_PreviewKeyDown);
            this.txtPageIndex.KeyDown -= new System.Windows.Input.KeyEventHandler(txtPageIndex_KeyDown);
            this.txtPageIndex.PreviewTextInput -= new System.Windows.Input.TextCompositionEventHandler(this.txtPageIndex_PreviewTextInput);
            this.btnFirst.Click -= new System.Windows.RoutedEventHandler(this.btnFirst_Click);
            this.btnPrev.Click -= new System.Windows.RoutedEventHandler(this.btnPrev_Click);
            this.btnNext.Click -= new System.Windows.RoutedEventHandler(this.btnNext_Click);
            this.btnLast.Click -= new System.Windows.RoutedEventHandler(this.btnLast_Click);
            this.WMbtSearch.Click -= new System.Windows.RoutedEventHandler(this.WMbtSearch_Click);
            this.WMbtConfirm.Click -= new System.Windows.RoutedEventHandler(this.WMbtConfirm_Click);
            BindingOperations.ClearAllBindings(this);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
      
		private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            OnPageChanging(1);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Prev and next may pass 0 or PageCount + 1; OnPageChanging clamps them.
            OnPageChanging(this.PageIndex - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            OnPageChanging(this.PageIndex + 1);
        }

        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            OnPageChanging(this.PageCount);
        }

        private void GotoPageIndex()
        {
            // Starts at 1, so a failed conversion still navigates, to page 1; the finally block
            // calls OnPageChanging either way.
            int pageIndex = 1;
            try
            {
                pageIndex = Convert.ToInt32(this.txtPageIndex.Text);
            }
            catch { }
            finally
            {
                this.OnPageChanging(pageIndex);
            }
        }

		internal void OnPageChanging(int pageIndex) {
			// Example: with PageCount 3, a request for 0 becomes 1 and a request for 9 becomes 3.
			if(pageIndex<1) {
				pageIndex=1;
			}
			if(pageIndex>PageCount) {
				pageIndex=PageCount;
			}
			var oldPageIndex=PageIndex;
			var newPageIndex=pageIndex;

			var args=new PageChangingEventArgs() { OldPageIndex=oldPageIndex,NewPageIndex=newPageIndex };
			if(this.PageChanging != null) {
				this.PageChanging(this,args);
			}
			// When a handler cancels, PageIndex is left unchanged and PageChanged is not raised.
			if(!args.IsCancel) {
				// Setting PageIndex fires its callback, so the CanGo flags are refreshed before
				// PageChanged is raised.
				this.PageIndex=newPageIndex;
				if(this.PageChanged != null) {
					this.PageChanged(this,new PageChangedEventArgs { CurrentPageIndex=this.PageIndex,selectTime=this.selectTime });
				}
			}
        }      

        private void ChangeNavigationButtonState()
        {
            //refresh the can go first or last or next or prev
            NotifyPropertyChanged("CanGoFirstOrPrev");
            NotifyPropertyChanged("CanGoLastOrNext");
        }

        private void InitData()
        {
            // A size below 1 is replaced by 20; that assignment goes through the setter and runs
            // InitData once more with the valid size.
            if (this.PageSize < 1)
                this.PageSize = 20;

            // Pages are rounded up. TotalCount 45 with PageSize 20 gives 45 / 20 = 2, plus 1 for
            // the remainder of 5, so 3 pages; TotalCount 40 gives exactly 2. An empty list still
            // counts as one page.
            if (this.TotalCount == 0)
                this.PageCount = 1;
            else
                this.PageCount = (this.TotalCount % this.PageSize > 0) ? this.TotalCount / this.PageSize + 1 : this.TotalCount / this.PageSize;

            // PageIndex is then pulled back into 1..PageCount, for example from 5 to 3 when the
            // total shrinks to three pages.
            if (this.PageIndex < 1)
                this.PageIndex = 1;

            if (this.PageIndex > this.PageCount)
                this.PageIndex = this.PageCount;
        }
        #endregion
        
        #region 界面按钮事件
       
        //选择时间，执行事件
        private void datePickerCtl_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectDateEventArgs selectDateArgs = new SelectDateEventArgs { selectDateTime = this.datePickerCtl.SelectedDate };
            // Stored so later PageChanged events carry the chosen date; it is null when the picker
            // is cleared.
            selectTime = this.datePickerCtl.SelectedDate;
            if (this.SelectedData != null)
            {
                this.SelectedData(this, selectDateArgs);
            }
        }
       
        //搜索按钮打开popup的开关
        private void WMbtSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each click toggles the search popup open or closed.
            if (!popSearch.IsOpen)
            {
                popSearch.IsOpen = true;
            }
            else
            {
                popSearch.IsOpen = false;
            }
        }
      
        //搜索按钮，执行搜索事件
        private void WMbtConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The time range is passed as the combo box's selected index, -1 when nothing is
            // selected, and the search text is trimmed.
            SearchMessageEventArgs searchEventArgs = new SearchMessageEventArgs {searchTimeRange=this.cboSearchTime.SelectedIndex,searchMessageContent=this.tbSearch.Text.Trim() };
            if (this.SearchMessage != null)
            {
                this.SearchMessage(this, searchEventArgs);
            }
        }
       
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 输入检查

       
        //禁止粘贴非数字内容
        private void txtPageIndex_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only plain-string data made entirely of digits may be pasted; anything else cancels
            // the paste.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var k = (string)e.DataObject.GetData(typeof(string));
                if (!isNumberic(k))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }


        private void txtPageIndex_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space does not raise PreviewTextInput, so it has to be blocked here instead.
            if (e.Key == Key.Space)
            {
                e.Handled = true;//禁止空格
            }
        }

        private void txtPageIndex_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                // A lone "0", or a number above PageCount once parsed, shows an error; blank text
                // does nothing.
                if (txtPageIndex.Text != "0")
                {
                    if (string.IsNullOrEmpty(txtPageIndex.Text.Trim()))
                    {
                        return;
                    }
                    else
                    {
                        int target;
                        // Example: with PageCount 3, "3" passes (3 < 4) and "4" fails. Text such
                        // as "00" parses to 0, passes, and is clamped to page 1 by OnPageChanging.
                        if ((int.TryParse(this.txtPageIndex.Text, out target) && target < this.PageCount + 1) ? true : false)
                        {
                            this.GotoPageIndex();
                        }
                        else
                        {
                            MessageBox.Show("请输入正确的页码", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }

                }
                else
                {
                    MessageBox.Show("请输入正确的页码", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

		private void txtPageIndex_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {

			// Rejects each typed chunk that contains a non-digit, so letters, signs and separators
			// never reach the box.
			if(!isNumberic(e.Text)) {
				e.Handled=true;
			} else {
				e.Handled=false;
			}
		}

        public static bool isNumberic(String _string)
        {
            // Null or empty input counts as not numeric.
            if (string.IsNullOrEmpty(_string))
            {
                return false;
            }
			foreach(char c in _string) {
				// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
				if(!char.IsDigit(c))
				return false;
			}

            return true;
        }
        #endregion

    }
}
