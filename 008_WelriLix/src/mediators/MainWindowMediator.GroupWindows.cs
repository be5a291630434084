/*
 * Builds the chat window and its mediator for the three group conversation kinds and hands both
 * back through the ref parameters, so the caller can show the window and register the mediator.
 * Any other window type leaves subwin and med as the caller passed them.
 */
using System.Windows;
using WelriLix.Common;
using WelriLix.core;

namespace WelriLix.mediators
{
    public partial class MainWindowMediator
    {
        /// <summary>
        /// 新建群、项目群和讨论组的聊天窗口和它的调停者
        /// </summary>
        partial void CreateGroupWindow(POPWindowType type, string targetId, ref Window subwin, ref IMediator med)
        {
            switch (type)
            {
                case POPWindowType.ProjectGroupTalking:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.ProjectGroupTalking, targetId);
                    // Project groups also get a UserGroupTalkingMediator, and targetId is passed
                    // as both of its identifier arguments.
                    med = new UserGroupTalkingMediator(subwin as ProjectGroupTalking, targetId, targetId);
                    break;
                case POPWindowType.UserGroupTalking:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.UserGroupTalking, targetId);
                    med = new UserGroupTalkingMediator(subwin as UserGroupTalking, targetId, targetId);
                    break;
                case POPWindowType.DiscussionGroupTalking:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.DiscussionGroupTalking, targetId);
                    med = new DicussGroupTalkMediator(subwin as DiscussionGroupTalking, targetId, targetId);
                    break;
            }
        }
    }
}
