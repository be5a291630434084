/*
 * Login methods; each carries a two-digit Description code that matches its numeric value.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Enum
{
    public enum LoginWay
    {
        [Description("00")]
        Account =0,
        [Description("01")]
        Sms =1,
        [Description("02")]
        ScanCode =2
    }

    
}
