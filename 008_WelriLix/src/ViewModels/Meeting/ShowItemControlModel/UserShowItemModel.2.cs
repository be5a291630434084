/*
 * Single-user picker backed by the meeting user selector; a cancelled selector returns null and
 * the current user stays.
 */
using WelriLix.proxys.vos;
using WelriLix.UI;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class UserShowItemModel : ShowItemModel<PropertyNodeItem>
    {
        protected override PropertyNodeItem GetSelectValue()
        {
            var result = UserSelectExtension.SelectUser_Meeting();
            if (!result.Key)
                return null;
            return result.Value;
        }
    }
}
