namespace WelriLix.proxys
{
    /// <summary>
    /// 本地配置
    /// </summary>
    public interface ILocalSetting
    {
        string ServerDNS { get; set; }

        string ServerJID { get; set; }

        string FileTranslateAddress { get; set; }

        string FileTranslatePort { get; set; }
    }
}
