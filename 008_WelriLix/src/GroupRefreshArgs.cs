/*
 * Plain data holder with public fields and an empty constructor; callers set the fields after
 * creating it.
 */
using WelriLix.proxys;


/// <summary>
/// 讨论组消息接收到后，刷新界面用到的参数
/// </summary>
public class GroupRefreshArgs
{
    public string groupName;
    public string fromid;
    public  agsXMPP.protocol.client.Presence presence;
    public bool isGroup;
    public GroupProxy groupProxy;

    public GroupRefreshArgs()
{
}
}
