/*
 * Registers GroupMemberChangedCommand with _facde under the name "_groupMemberChanged_iq".
 */
using WelriLix.ctrol;

namespace WelriLix
{
    public partial class App
    {
        partial void RegistGroupCommands()
        {
            _facde.RegistCommand("_groupMemberChanged_iq", typeof(GroupMemberChangedCommand));
        }
    }
}
