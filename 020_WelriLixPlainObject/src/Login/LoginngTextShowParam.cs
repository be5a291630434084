/*
 * Holds the text to show during login and whether the user can cancel it.
 */
namespace WelriLix.PlainObject.Login
{
  public  class LoginngTextShowParam
    {
        public string Text { get; set; }
        public bool IsCanCancel { get; set; }
    }
}
