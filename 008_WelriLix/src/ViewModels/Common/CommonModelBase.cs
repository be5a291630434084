using System;
using System.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.mvc.Common.Dialog;
using WelriLix.PlainObject.MvcModel.Bubble;

namespace WelriLix.ViewModels.Common
{
    /// <summary>
    /// 项目基类
    /// </summary>
    public class CommonModelBase : ViewModelBase
    {
        #region Field

        /// <summary>
        /// Captured once, on the thread that runs the constructor. Without a context the actions
        /// run on the calling thread.
        /// </summary>
        private readonly SynchronizationContext _synContext;

        private string _errorHint;

        private string _hint;

        private bool _isShowLoading;

        private string _loadingText;

        #endregion Field

        /// <summary>
        /// 构造函数
        /// </summary>
        protected CommonModelBase()
        {
            // 获取UI界面SynchronizationContext对象
            _synContext = SynchronizationContext.Current;

            // 注册所有事件
            RegisterEvent();

            // 注册所有消息
            RegisterMessenger();

            // 初始化
            Initialize();
        }

        /// <summary>
        /// 构造函数：isInitialize 为 false 时由子类在设好自己的字段后调用 BaseInitialize
        /// </summary>
        protected CommonModelBase(bool isInitialize)
        {
            _synContext = SynchronizationContext.Current;
            if (isInitialize)
            {
                BaseInitialize();
            }
        }

        /// <summary>
        /// 注册事件、消息并初始化
        /// </summary>
        protected void BaseInitialize()
        {
            RegisterEvent();
            RegisterMessenger();
            Initialize();
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorHint
        {
            get { return _errorHint; }
            set { Set(() => ErrorHint, ref _errorHint, value); }
        }

        /// <summary>
        /// 提示（非错误）
        /// </summary>
        public string Hint
        {
            get { return _hint; }
            set { Set(() => Hint, ref _hint, value); }
        }

        /// <summary>
        /// 是否显示加载中
        /// </summary>
        public bool IsShowLoading
        {
            get { return _isShowLoading; }
            set { Set(() => IsShowLoading, ref _isShowLoading, value); }
        }

        /// <summary>
        /// 加载是否出错
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            set { Set(() => IsError, ref _isError, value); }
        }
        private bool _isError;

        /// <summary>
        /// 加载中的文字
        /// </summary>
        public string LoadingText
        {
            get { return _loadingText; }
            set { Set(() => LoadingText, ref _loadingText, value); }
        }

        /// <summary>
        /// 异步
        /// </summary>
        /// <param name="action"></param>
        protected void SyncContextPost(Action action)
        {
            SyncContextPost((object state) => action(), null);
        }

        /// <summary>
        /// 异步
        /// </summary>
        /// <param name="d"></param>
        /// <param name="state"></param>
        protected void SyncContextPost(SendOrPostCallback d, object state)
        {
            if (_synContext == null)
            {
                d(state);
                return;
            }
            _synContext.Post(d, state);
        }

        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="action"></param>
        protected void SyncContextSend(Action action)
        {
            if (_synContext == null)
            {
                action();
                return;
            }
            _synContext.Send((object state) => action(), null);
        }

        /// <summary>
        /// 显示错误提示
        /// </summary>
        protected void ShowErrorHint(string hint)
        {
            SyncContextPost(() => ErrorHint = hint);
        }

        /// <summary>
        /// 显示成功提示，清除错误提示
        /// </summary>
        protected void ShowSuccessHint(string hint)
        {
            SyncContextPost(() =>
            {
                ErrorHint = string.Empty;
                Hint = hint;
            });
        }

        /// <summary>
        /// 清除错误提示
        /// </summary>
        protected void ClearErrorHint()
        {
            ShowErrorHint(string.Empty);
        }

        /// <summary>
        /// 提示框，确定返回true
        /// </summary>
        public bool ShowDialog(string text, string caption = "提示", string okButtonStr = null)
        {
            return DialogHelper.ShowDialog(null, text, caption, okButtonStr);
        }

        /// <summary>
        /// 关闭所在窗口（窗口经 CommonWindowBase.RegisterWindow 注册时由其设置）
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// 关闭
        /// </summary>
        public virtual void Close()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// 所在窗口正在关闭时调用（窗口经 CommonWindowBase.RegisterWindow 注册），返回 false 则不关闭
        /// </summary>
        public virtual bool Closing()
        {
            return true;
        }

        /// <summary>
        /// 所在窗口关闭后调用
        /// </summary>
        public virtual void CloseCompleted()
        {
        }

        /// <summary>
        /// 确认框，确定返回true
        /// </summary>
        protected bool ShowDialogResult(string text, string caption = "提示", string okButtonStr = null, string cancelButtonStr = null)
        {
            return DialogHelper.ShowDialogResult(null, text, caption, okButtonStr, cancelButtonStr);
        }

        /// <summary>
        /// 主窗口的气泡提示：type 为提示样式（BubbleType），activeTime 为显示的毫秒数
        /// </summary>
        protected void ShowBubblingTip(string text, int type, int activeTime)
        {
            Messenger.Default.Send(new BubbleMsg { Text = text, Type = type, ActiveTime = activeTime }, "ShowBubble");
        }

        protected void ShowBubblingTip(string text, BubbleType type, int activeTime)
        {
            ShowBubblingTip(text, (int)type, activeTime);
        }

        /// <summary>
        /// 子类重载，注册需要的事件
        /// </summary>
        protected virtual void RegisterEvent()
        {
        }

        /// <summary>
        /// 子类重载，注册需要的消息传递器
        /// </summary>
        protected virtual void RegisterMessenger()
        {
        }

        /// <summary>
        /// 清理注册的消息传递器
        /// </summary>
        public override void Cleanup()
        {
            // Removes every Messenger registration of this instance before the base cleanup runs.
            Messenger.Default.Unregister(this);
            base.Cleanup();
        }

        /// <summary>
        /// 给基本属性赋初值和注册相关事件
        /// </summary>
        protected virtual void Initialize()
        {
        }
    }
}
