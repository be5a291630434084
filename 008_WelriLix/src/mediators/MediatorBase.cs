/*
 * Abstract base for mediators that bind a WPF UI object to a facade-driven notification system.
 * The constructor rejects a null UI. For a Window it wires Loaded, left-button drag and Closed
 * handlers and defers InitUI until Loaded; any other UI gets InitUI at once. OpenWindowType moves
 * from New to Open on Loaded and to Close on Closed, and closing also removes the mediator from
 * the facade by Key. Assigning facde triggers RegistSubMediator, and HandNotification queues
 * RefreshUI on the UI dispatcher; the popup helpers disable the owner window through Win32
 * EnableWindow until the popup closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

using WelriLix.core;
using WelriLix.PlainObject;
using System.Runtime.InteropServices;
using WelriLix.PlainObject.Enum;
using System.Windows.Interop;
using WelriLix.mvc.Common.Dialog;


namespace WelriLix.mediators
{
    /// <summary>
    ///   <para>视图调停者基类</para> 继承 IMediator 提供默认实现
    /// </summary>
    public abstract class MediatorBase : IMediator
    {
        /// <summary>
        ///   <para>标识名称</para> 视图用于订阅通知 key
        /// </summary>
        protected string _name = null;

        /// <summary>
        /// <para>操作的ui</para> window类型是否需要监听关闭
        /// </summary>
        protected DispatcherObject _viewUI = null;

        #region 窗体被外联方法调用
        //禁用屏幕窗口
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern bool EnableWindow(System.IntPtr hWnd, bool bEnable);
        #endregion

        /// <summary>
        /// 窗体当前状态
        /// </summary>
        protected OpenWindowType OpenWindowType { get; set; }

        /// <summary>
        /// 打开并确认窗体状态启动
        /// </summary>
        /// <param name="type"></param>
        protected virtual void SetOpenWindowType(OpenWindowType type)
        {
            OpenWindowType = type;
        }

        /// <summary>
        /// 是否允许鼠标拖拽窗口
        /// </summary>
        public bool IsAllowWindowMove { get; set; }

        /// <summary>
        ///   <para>将Ui 与处理类持有</para>
        /// </summary>
        /// <param name="name">标识名称</param>
        /// <param name="ui">UI对像</param>
        public MediatorBase(string name, DispatcherObject ui)
        {
            // Because this is a virtual call made from the constructor, an override runs before
            // the derived class's constructor body has executed.
            SetOpenWindowType(OpenWindowType.New);
            _name = name;
            IsAllowWindowMove = true;
            _viewUI = ui;
            // The field is assigned first, but a null UI aborts construction with a message
            // prefixed by the runtime type name.
            if (ui == null)
            {
                throw new Exception(GetType()?.ToString() + "#UI is null,add mediator error#");
            }
            // Each handler is removed before it is added, so this instance is subscribed at most
            // once, since delegate equality compares target and method.
            if (ui is Window)
            {
                (ui as Window).Loaded -= new RoutedEventHandler(Window_Load);
                (ui as Window).Loaded += new RoutedEventHandler(Window_Load);
                (ui as Window).MouseLeftButtonDown -= new MouseButtonEventHandler(window_MouseLeftButtonDown); //鼠标拖动事件
                (ui as Window).MouseLeftButtonDown += new MouseButtonEventHandler(window_MouseLeftButtonDown);
                (ui as Window).Closed -= new EventHandler(window_Closed); //首事件为关闭
                (ui as Window).Closed += new EventHandler(window_Closed);
                // RepairWindowBehavior is applied only when the window's namescope contains an
                // element named "WMbtMax".
                var xx = (ui as Window).FindName("WMbtMax");
                if (xx != null)
                {
                    WindowBehavior.RepairWindowBehavior(ui as Window);
                }
            }
            else
            {
                // Non-Window UIs have no Loaded hook here, so InitUI runs inside this constructor,
                // before any derived constructor body.
                InitUI();
            }
        }

        /// <summary>
        /// 禁用或启用窗口
        /// </summary>
        /// <param name="isEnable"></param>
        /// <returns></returns>
        protected bool EnableWindow(bool isEnable)
        {
            // Non-Window UIs return false without calling Win32; the Win32 call's return value
            // reports whether the window was previously disabled, not whether the call succeeded.
            var w = _viewUI as Window;
            if (w == null)
            {
                return false;
            }
            return EnableWindow(new WindowInteropHelper(w).Handle, isEnable);
        }

        /// <summary>
        /// 显示小于当前窗口窗体，当前窗口将会禁用，直到子窗口关闭
        /// 当前窗口中心居中显示
        /// </summary>
        /// <param name="win"></param>
        protected void ShowWindow(Window win)
        {
            // If the UI is not a Window, Owner becomes null and both EnableWindow calls do
            // nothing, so the child is shown unowned.
            var currWindow = _viewUI as Window;
            win.Owner = currWindow;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            EnableWindow(false);
            // The owner stays disabled for the child's whole lifetime; because Show is non-modal,
            // this method returns immediately and re-enabling and refocusing happen only in this
            // Closed handler.
            win.Closed += (sender, args) =>
            {
                EnableWindow(true);
                // Focus is skipped when currWindow is null, which happens when the UI is not a Window.
                currWindow?.Focus();
            };
            win.Show();
        }

        /// <summary>
        /// 在所监听的ui中显示弹出框
        /// </summary>
        /// <param name="text"></param>
        internal void ShowDialog(string text, string caption = "提示")
        {
            // Blank or whitespace text, and a UI that is not a Window, make the call a silent
            // no-op.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            var window = _viewUI as Window;
            if (window == null)
            {
                return;
            }
            // Invoke marshals to the window's thread, so callers on worker threads are allowed;
            // they wait only until the popup is shown, not until it closes.
            window.Dispatcher.Invoke(new Action(() =>
                {
                    var messagePopup = new MessagePopup(text, caption, MessageBoxButton.OK, MessageBoxImage.Information)
                    {
                        Owner = window,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    // Disabling the owner and using Show gives modal-like blocking of input
                    // without a nested message loop; the Closed handler restores input and focus.
                    EnableWindow(false);
                    messagePopup.Closed += (m, n) =>
                        {
                            EnableWindow(true);
                            window.Focus();
                        };
                    messagePopup.Show();
                }));
        }

        /// <summary>
        /// 关闭当前窗口
        /// 注意：
        /// 1.请启用UI事件closing检查在list中是否全部移初窗口(RemoveWinOnUnOpen)，调用event closing事件方法
        /// 2.如为主窗口，启用App Closing事件方法
        /// </summary>
        protected void CloseWindow()
        {
            var window = _viewUI as Window;
            if (window == null)
            {
                return;
            }
            window.Close();
        }

        /// <summary>
        /// 在所监听的ui中显示弹出框
        /// </summary>
        /// <param name="text"></param>
        internal void ShowDialogInvoke(string text, string caption = "提示")
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            var window = _viewUI as Window;
            if (window == null)
            {
                return;
            }
            // Here ShowDialog runs inside Invoke, so a calling worker thread blocks until the user
            // closes the popup; WPF disables the owner during ShowDialog, so no EnableWindow call
            // is needed.
            window.Dispatcher.Invoke(new Action(() =>
            {
                var messagePopup = new MessagePopup(text, caption, MessageBoxButton.OK, MessageBoxImage.Information)
                {
                    Owner = window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                messagePopup.ShowDialog();
                window.Focus();
            }));

        }

        /// <summary>
        /// 显示带结果的对话框
        /// </summary>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        protected MessageBoxResult ShowDialogResult(string text, string caption = "提示")
        {
            return DialogHelper.ShowDialogResult(_viewUI as Window, text, caption);
        }

        /// <summary>
        /// 根据不同元素查找上层指定元素
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected T VisualUpwardSearch<T>(object obj) where T : FrameworkElement
        {
            var parent = obj as DependencyObject;
            // Matching uses exact runtime type, so subclasses of T are skipped; the start object
            // itself is tested first. The result is null when obj is not a DependencyObject or no
            // ancestor matches, and GetParent throws for elements that are neither Visual nor
            // Visual3D.
            while (parent != null && parent.GetType() != typeof(T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        private void Window_Load(object sender, RoutedEventArgs routedEventArgs)
        {
            // Window mediators reach Open state and run InitUI only after the visual tree is
            // loaded, so named elements are available to InitUI.
            SetOpenWindowType(OpenWindowType.Open);
            InitUI();
        }

        protected virtual void window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //窗口拖动
            if (e.LeftButton == MouseButtonState.Pressed && _viewUI is Window)
            {
                // Mouse-down events bubble from child elements, so any press not handled below
                // drags the window unless a subclass clears IsAllowWindowMove; DragMove
                // exceptions, thrown when the button is no longer down, are swallowed.
                if (IsAllowWindowMove)
                {
                    try
                    {
                        (_viewUI as Window).DragMove();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        protected virtual void window_Closed(object sender, EventArgs e)
        {
            // State becomes Close before handlers are detached; the facade removal uses Key, so it
            // must match the key the mediator was registered under.
            SetOpenWindowType(OpenWindowType.Close);
            if (_viewUI is Window)
            {
                (_viewUI as Window).MouseLeftButtonDown -= new MouseButtonEventHandler(window_MouseLeftButtonDown);
                (_viewUI as Window).Closed -= new EventHandler(window_Closed);
            }
            if (_facde != null)
            {
                _facde.RemoveMediator(Key);
            }
        }

        #region foundation impl IMediator
        /// <summary>
        ///   <para>门面对象</para>
        /// </summary>
        public IFacde facde
        {
            get { return _facde; }
            set
            {
                // RegistSubMediator runs on every assignment, including reassignment or null, so
                // overrides may be invoked more than once.
                _facde = value;
                RegistSubMediator();
            }
        }
        protected IFacde _facde = null;

        /// <summary>
        ///   <para>标识名称</para>
        /// </summary>
        public string Key
        {
            get
            {
                // With a null name, a subclass named LoginMediator would get the key
                // "LoginMediator".
                if (_name == null)
                {
                    return this.GetType().Name;
                }
                return _name;
            }
        }

        /// <summary>
        ///在_loadSkin之前先执行 加载Ui
        /// </summary>
        /// <returns></returns>
        public DispatcherObject GetViewUI()
        {
            // After successful construction this is never null, as the constructor throws on a
            // null UI.
            return _viewUI;
        }

        /// <summary>
        ///   <para>获得 _Notifications</para>
        /// </summary>
        /// <returns></returns>
        public virtual List<string> LstNotification()
        {
            // The default subscription list holds only "_loadSkin"; an override that builds a new
            // list drops it unless it adds it back.
            return new List<string> { "_loadSkin" };
        }

        /// <summary>
        ///   <para>发送通知</para>
        /// </summary>
        /// <param name="notification"></param>
        protected void SendNotification(string cmd, object t = null)
        {
            // Requires facde to have been assigned; otherwise the call dereferences null.
            facde.SendNotification(cmd, t);
        }

        /// <summary>
        ///   <para>处理通知</para>
        /// </summary>
        /// <param name="notification"></param>
        public void HandNotification(INotification action)
        {
            //用BeginInvoke异步   用Invoke会有卡顿
            _viewUI.Dispatcher.BeginInvoke(new Action(delegate
            {
                // BeginInvoke queues the refresh and returns at once, so the sender never waits
                // and RefreshUI always runs on the UI thread in dispatcher queue order.
                RefreshUI(action);
            }));
        }

        /// <summary>
        /// an notification invokes ui refresh
        /// </summary>
        /// <param name="action"></param>
        public virtual void RefreshUI(INotification action)
        {
        }

        /// <summary>
        ///   <para>子类初始化 界面信息等等</para>
        /// </summary>
        protected virtual void InitUI()
        {
        }

        /// <summary>
        ///   <para>构建子调停者方法</para>
        /// </summary>
        protected virtual void RegistSubMediator()
        {
        }

        /// <summary>
        /// 加载皮肤
        /// </summary>
        /// <param name="skin"></param>
        private void LoadFormSkinStyle(string skin)
        {
        }
        #endregion

    }
}
