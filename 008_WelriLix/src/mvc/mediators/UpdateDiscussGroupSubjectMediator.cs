using System;
using System.Windows;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    /// <summary>
    /// 修改讨论组主题 / 群名称
    /// </summary>
    public class UpdateDiscussGroupSubjectMediator : PopUpMangerMediator
    {
        private readonly string _groupName;
        private readonly bool _isGroup;

        /// <summary>
        /// isGroup 为 true 时修改群名称，否则修改讨论组主题
        /// </summary>
        public UpdateDiscussGroupSubjectMediator(UpdateDiscussGroupSubject ui, string groupName, bool isGroup)
            : base("UpdateDiscussGroupSubjectMediator", ui)
        {
            _groupName = groupName;
            _isGroup = isGroup;
            SetSubject();
        }

        public UpdateDiscussGroupSubject getUI()
        {
            return _viewUI as UpdateDiscussGroupSubject;
        }

        protected override void InitUI()
        {
            base.InitUI();
            getUI().btConsole.Click += WMbtClose_Click;
            getUI().btConfirm.Click += BtConfirm_Click;
        }

        /// <summary>
        /// 窗口关闭时从弹出窗口管理中释放，下次打开时重新创建
        /// </summary>
        public override void Dispose()
        {
            getUI().btConsole.Click -= WMbtClose_Click;
            getUI().btConfirm.Click -= BtConfirm_Click;
            PopWindowMangerProxy.Instance.Dispose(POPWindowType.UpdateDiscussGroupSubject.ToString());
            base.Dispose();
        }

        private void SetSubject()
        {
            getUI().LblUpdateName.Content = _isGroup ? "群名称" : "讨论组主题";
            var model = GroupFactory.GetGroupModel(_groupName);
            if (model != null)
            {
                getUI().tbSubject.Text = model.Group.Subject;
            }
        }

        private void BtConfirm_Click(object sender, RoutedEventArgs e)
        {
            string subject = getUI().tbSubject.Text.Trim();
            if (string.IsNullOrEmpty(subject))
            {
                SendNotification(LocalCmdType.PromptMsg, _isGroup ? "群名称不能为空" : "讨论组主题不能为空");
                return;
            }
            XMPPServerProxy.Instance.UpdateGroupSubject(_groupName, subject, arg => UpdateCallBack(arg, subject));
        }

        private void UpdateCallBack(XmppIqReturnEventArgs arg, string subject)
        {
            getUI().Dispatcher.BeginInvoke(new Action(() =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    GroupFactory.UpdateSubject(_groupName, subject);
                    CloseWindow();
                }
                else
                {
                    SendNotification(LocalCmdType.PromptMsg, _isGroup ? "修改群名称失败" : "修改讨论组主题失败");
                }
            }));
        }
    }
}
