/*
 * Drives a discussion-group chat window on top of ChatMediatorGroupBase. InitUI runs the base
 * setup and then adds three handlers: add members, leave the group, and double-click the header to
 * edit the subject. Dispose removes the same three handlers before base disposal. The header and
 * window title show the group's subject rather than its node name, and they read _groupVo, so that
 * field must be loaded before InitGroup or RefreshGroupName runs.
 */
using System.Windows;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.mvc.mediators;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.proxys;

namespace WelriLix.mediators
{
    /// <summary>
    /// 讨论组聊天窗口的调停者：主题、添加成员、退出讨论组；消息和成员列表由 ChatMediatorGroupBase 处理
    /// </summary>
    public class DicussGroupTalkMediator : ChatMediatorGroupBase
    {
        public DicussGroupTalkMediator(DiscussionGroupTalking ui, string key, string groupName) : base(key, ui, groupName)
        {
            // Tells the base class that this mediator is a group chat.
            _isGroupChat = true;
        }

        public DiscussionGroupTalking GetUI()
        {
            return _viewUI as DiscussionGroupTalking;
        }

        protected override ChatType GetCurChatType()
        {
            return ChatType.Discussion;
        }

        protected override void InitUI()
        {
            base.InitUI();
            var ui = GetUI();
            ui.imgAddDiscussUser.Click += ImgAddDiscussUserOnClick;
            ui.imgExitDiscussGroup.Click += ImgExitDiscussGroupOnClick;
            ui.lbUserHeader.MouseDoubleClick += LbUserHeaderOnMouseDoubleClick;
        }

        public override void Dispose()
        {
            var ui = GetUI();
            // Removes exactly the three handlers InitUI added, then lets the base release the
            // rest.
            ui.imgAddDiscussUser.Click -= ImgAddDiscussUserOnClick;
            ui.imgExitDiscussGroup.Click -= ImgExitDiscussGroupOnClick;
            ui.lbUserHeader.MouseDoubleClick -= LbUserHeaderOnMouseDoubleClick;
            base.Dispose();
        }

        protected override void InitGroup(GroupInfoModelBase gvo)
        {
            // The passed model is ignored; the name comes from _groupVo, so _groupVo must already
            // be set when this runs.
            RefreshGroupName();
        }

        protected override void RefreshGroupName()
        {
            // 讨论组显示主题
            var subject = _groupVo.Group.Subject;
            GetUI().lbUserHeader.Content = subject;
            GetUI().Title = subject;
        }

        protected override string GetGroupHint()
        {
            return "讨论组";
        }

        private void ImgAddDiscussUserOnClick(object sender, RoutedEventArgs e)
        {
            // The current _membersList is passed on unchanged; picking and adding users is left to
            // GroupAddUser.
            GroupAddUser(UserSelectType.DiscussAdd, _membersList);
        }

        /// <summary>
        /// 确认后由主窗口退出讨论组（_exitDiscuss）
        /// </summary>
        private void ImgExitDiscussGroupOnClick(object sender, RoutedEventArgs e)
        {
            // With no loaded group there is neither a name for the prompt nor a model to send, so
            // the click is dropped.
            if (_groupVo == null)
            {
                return;
            }
            // Only an OK result sends the exit notification; any other dialog result leaves the
            // group untouched.
            if (ShowDialogResult(string.Format("您确定要退出讨论组: {0} 吗？", _groupVo.NodeName), "提示") == MessageBoxResult.OK)
            {
                SendNotification("_exitDiscuss", _groupVo);
            }
        }

        /// <summary>
        /// 双击主题修改讨论组主题
        /// </summary>
        private void LbUserHeaderOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The edit window is keyed by its own type name, and its mediator gets _targetID and
            // false before ShowWindow displays it.
            var win = PopWindowMangerProxy.Instance.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            _facde.RegistMediator(new UpdateDiscussGroupSubjectMediator(win, _targetID, false));
            ShowWindow(win);
        }
    }
}
