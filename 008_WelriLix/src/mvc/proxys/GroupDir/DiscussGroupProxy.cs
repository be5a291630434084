/*
 * Gives the discussion-group version of GroupProxyBase. The overrides supply its fixed search
 * type, window key, node type, type prefix "dis_" and model class. The icon for a discussion
 * depends on whether the signed-in user holds the Create role in its member list. Sorting goes
 * through DispatcherHelper and reorders the shared _groupList with its view's time grouping taken
 * off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.ViewModels.UserSelectNew.NodeItem;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.GroupDir
{
    /// <summary>
    /// 讨论组代理
    /// </summary>
    public class DiscussGroupProxy : GroupProxyBase
    {
        public override MainSearchType MainSearchType
        {
            get { return MainSearchType.DiscussGroup; }
        }

        public override string OpenWindowKey
        {
            get { return @"_openDiscussWindow"; }
        }

        public override GroupNodeType GroupNodeType
        {
            get { return GroupNodeType.Discuss; }
        }

        protected override GroupInfoModelBase CreateModel()
        {
            return new DiscussInfoModel();
        }

        public override string GroupType
        {
            // Type prefix "dis_" that marks discussion groups.
            get { return "dis_"; }
        }

        protected override string GetIconUriStr(string targetId)
        {
            // A targetId with no loaded model keeps isCreateUser false, so it gets the plain
            // discussion icon.
            var model = GetGroupModel(targetId);
            var isCreateUser = false;
            if (model != null)
            {
                isCreateUser = GetIsCreateUser(model.Members);
            }
            if (isCreateUser)
            {
                return @"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/discussCreate.png";
            }
            return @"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/discuss.png";
        }

        /// <summary>
        /// 是否当前登录用户创建
        /// </summary>
        private bool GetIsCreateUser(IEnumerable<Member> models)
        {
            // Compares the creator's account number with UserProxy.Instance.CurrentUserNo.
            return GetCreateUserNo(models) == UserProxy.Instance.CurrentUserNo;
        }

        /// <summary>
        /// 获取讨论组的创建者账号
        /// </summary>
        private string GetCreateUserNo(IEnumerable<Member> models)
        {
            if (models == null)
            {
                return string.Empty;
            }
            // The first member with the Create role wins, and later Create members are never
            // checked. A null list or no creator gives string.Empty.
            foreach (var m in models)
            {
                if (m.UserRole == PlainObject.Enum.GroupUserRole.Create)
                {
                    return GroupFactory.GetUserNo(m);
                }
            }
            return string.Empty;
        }

        public override void Sort()
        {
            DispatcherHelper.BeginInvoke(() =>
                                             {
                                                 // The grouping is cleared before _groupList.Sort()
                                                 // and added back afterwards. The default view then
                                                 // groups the sorted items by LastMessage.TimeGroup.
                                                 ICollectionView iv = CollectionViewSource.GetDefaultView(_groupList);
                                                 iv.GroupDescriptions.Clear();
                                                 _groupList.Sort();
                                                 iv.GroupDescriptions.Add(new PropertyGroupDescription("LastMessage.TimeGroup"));
                                             });
        }
    }
}
