/*
 * Opens the user pickers as modal dialogs and turns their outcome into a pair. The key is true
 * only when the picker's model reports confirmation, and the value then holds the chosen user or
 * users; a cancel gives (false, null). The list overload first builds and initialises a
 * multi-select model from the given users.
 */
using System.Collections.Generic;
using WelriLix.proxys.vos;
using WelriLix.Views;
using WelriLix.Views.UserSelectNew;

namespace WelriLix.ViewModels.UserSelectNew
{
    public static partial class UserSelectExtension
    {
        public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers(IEnumerable<PropertyNodeItem> users)
        {
            var model = new UserMultiSelectModel();
            model.Init(users);
            return SelectUsers(model);
        }
        public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers(UserMultiSelectModel model)
        {
            // ShowDialogOnOwner blocks until the picker window closes, so the confirmation flag is
            // read only after the user has finished.
            CommonWindowBase.ShowDialogOnOwner(new MultiUserSelectView { DataContext = model });
            if (!model.GetIsConfirm()) return new KeyValuePair<bool, IEnumerable<PropertyNodeItem>>(false, null);
            return new KeyValuePair<bool, IEnumerable<PropertyNodeItem>>(true, model.GetSelectValues());
        }
        public static KeyValuePair<bool, PropertyNodeItem> SelectUser()
        {
            return SelectUser(new UserSelectModel());
        }
        public static KeyValuePair<bool, PropertyNodeItem> SelectUser(UserSelectModel model)
        {
            CommonWindowBase.ShowDialogOnOwner(new UserSelectView { DataContext = model });
            if (!model.GetIsConfirm()) return new KeyValuePair<bool, PropertyNodeItem>(false, null);
            return new KeyValuePair<bool, PropertyNodeItem>(true, model.GetSelectValue());
        }
    }
}
