/*
 * Single-select of a user; a cancelled picker returns null, so ShowItemModel keeps the current
 * user.
 */
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class UserShowItemModel:ShowItemModel<PropertyNodeItem>
    {
        protected override PropertyNodeItem GetSelectValue()
        {
            var result = UserSelectExtension.SelectUser_Meeting();
            if (!result.Key)
            {
                return null;
            }
            return result.Value;
        }
    }
}
