/*
 * Registration names for mediators, one per enum member.
 */
namespace WelriLix.mediators
{
    /// <summary>
    /// 调停者注册名
    /// </summary>
    public enum MediatorNameTypeEnum
    {
        MainWindow,
        AppNotifyIconMediator
    }
}
