/*
 * App entry kinds numbered 0 through 10 in declaration order; the inline comments mark 9 and 10 as
 * unused.
 */
namespace WelriLix.PlainObject.Enum
{
    public enum BottomAppType
    {
        Sms = 0,
        Backlog = 1,
        AppCenter = 2,
        Reloader = 3,
        WeiJiangShiTool=4,
        PkTool=5,
        Question=6,
        Live=7,
        Home=8,
        WeiJiangShiStudent=9,//未使用
        WeiJiangShiTeacher=10,//未使用
    }
}
