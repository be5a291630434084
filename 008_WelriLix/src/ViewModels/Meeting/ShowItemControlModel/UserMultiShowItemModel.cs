/*
 * Multi-select of users. The picker opens with the currently selected users and returns null when
 * cancelled, which leaves the selection unchanged.
 */
using System.Collections.Generic;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class UserMultiShowItemModel:MultiShowItemModel<PropertyNodeItem>
    {
        protected override IEnumerable<PropertyNodeItem> GetSelectValues()
        {
            var result = UserSelectExtension.SelectUsers_Meeting(GetValues());
            if (!result.Key)
            {
                return null;
            }
            return result.Value;
        }
    }
}
