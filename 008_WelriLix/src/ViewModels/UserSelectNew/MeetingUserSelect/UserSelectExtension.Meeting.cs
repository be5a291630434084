/*
 * Provides the meeting-specific entry points into the user pickers. Multi-select creates the
 * meeting multi-select model, preloads the given users as already chosen and opens it through the
 * shared SelectUsers helper. Single-select opens a fresh meeting single-select model through
 * SelectUser.
 */
using System.Collections.Generic;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew.MeetingUserSelect;

namespace WelriLix.ViewModels.UserSelectNew
{
    public static partial class UserSelectExtension
    {
        public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers_Meeting(IEnumerable<PropertyNodeItem> users)
        {
            var model = new UserMultiSelectModel_Meeting();
            // Init clears any earlier selection and drops duplicate ids, and a null list opens
            // with nothing selected.
            model.Init(users);
            return SelectUsers(model);
        }
        public static KeyValuePair<bool, PropertyNodeItem> SelectUser_Meeting()
        {
            return SelectUser(new UserSelectModel_Meeting());
        }
    }
}
