/*
 * Base for view models that captures the creating thread's SynchronizationContext and runs three
 * virtual hooks from its constructor: RegisterEvent, then RegisterMessenger, then Initialize.
 * Because they run inside the base constructor, overrides execute before any derived constructor
 * body, so fields that body assigns are still unset. Derived classes post work back to the
 * captured context with SyncContextPost, and Cleanup drops every messenger registration of the
 * instance.
 */
using GalaSoft.MvvmLight;
using System;
using System.Threading;
using ExamQueCollect.Model;
using ExamQueCollect.IService;
using GalaSoft.MvvmLight.Messaging;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 项目基类
    /// </summary>
    public class CommonModelBase : ViewModelBase
    {
        #region Field

        /// <summary>
        /// Must be captured on a thread that has a current context, such as the UI thread; if
        /// Current was null, both SyncContextPost overloads throw a NullReferenceException.
        /// </summary>
        private readonly SynchronizationContext _synContext;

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
        /// 异步
        /// </summary>
        /// <param name="action"></param>
        protected void SyncContextPost(Action action)
        {
            // Post queues the call and returns at once; the action runs later on the captured
            // context's thread.
            _synContext.Post((object state) => action(), null);
        }
        /// <summary>
        /// 异步
        /// </summary>
        /// <param name="d"></param>
        /// <param name="state"></param>
        protected void SyncContextPost(SendOrPostCallback d, object state)
        {
            _synContext.Post(d, state);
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
            // Removes this instance from every message on the default messenger, whatever token it
            // used, before the base cleanup runs.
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
