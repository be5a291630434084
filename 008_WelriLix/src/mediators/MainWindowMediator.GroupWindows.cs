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
                case POPWindowType.ProJectGroupTalk:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.ProJectGroupTalk, targetId);
                    med = new UserGroupTalkingMediator(subwin as ProjectGroupTalking, targetId, targetId);
                    break;
                case POPWindowType.GroupTalk:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.GroupTalk, targetId);
                    med = new UserGroupTalkingMediator(subwin as UserGroupTalking, targetId, targetId);
                    break;
                case POPWindowType.DiscussionGroupTalk:
                    subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.DiscussionGroupTalk, targetId);
                    med = new DicussGroupTalkMediator(subwin as DiscussionGroupTalking, targetId, targetId);
                    break;
            }
        }
    }
}
