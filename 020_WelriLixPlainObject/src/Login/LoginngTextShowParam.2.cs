/*
 * Holds text shown during login and whether the user may cancel.
 */
namespace WelriLix.PlainObject.Login
{
    public  class LoginngTextShowParam
    {
        public string Text { get; set; }
        public bool IsCanCancel { get; set; }
    }
}
