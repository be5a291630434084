/*
 * Multi-user picker that opens the meeting user selector with the current values already selected.
 * A cancelled selector returns null, which leaves the selection unchanged.
 */
using System.Collections.Generic;
using WelriLix.proxys.vos;
using WelriLix.UI;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 人员显示元素模型
    /// </summary>
    public class UserMultiShowItemModel : MultiShowItemModel<PropertyNodeItem>
    {
        protected override IEnumerable<PropertyNodeItem> GetSelectValues()
        {
            var result = UserSelectExtension.SelectUsers_Meeting(GetValues());
            if (!result.Key)
                return null;
            return result.Value;
        }
    }
}
