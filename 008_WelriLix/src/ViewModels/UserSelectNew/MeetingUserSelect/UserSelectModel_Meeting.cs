/*
 * Provides a single-select user model marked Obsolete, with a fixed staff-selection title and a
 * node tree taken from UserSelectExtension.GetNodeTree_Meeting.
 */
using System;
using System.Collections.Generic;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.UserSelectNew.MeetingUserSelect
{
    [Obsolete("2020年2月4日 10:30:57 使用默认的人员选择器，这个作废")]
    public class UserSelectModel_Meeting : UserSelectModel
    {
        public override string Title
        {
            get
            {
                return "选择教职工";
            }
        }

        protected override IEnumerable<NodeItemBase> GetTree()
        {
            return UserSelectExtension.GetNodeTree_Meeting();
        }
    }
}
