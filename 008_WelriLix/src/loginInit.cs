/*
 * Exposes a static Init that takes the login window and has an empty body.
 */
using WelriLix.proxys;
using WelriLix.core;
using System.Windows;



namespace WelriLix 
{
    class loginInit
    {
        public static void Init(UserLogin winLogin)
        {
        }
    }
}
