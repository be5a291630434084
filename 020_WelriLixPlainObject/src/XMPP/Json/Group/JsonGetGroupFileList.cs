namespace WelriLix.PlainObject.XMPP.Json.Group
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.MvcModel;

    /// <summary>
    /// 群共享文件列表
    /// </summary>
    public class JsonGetGroupFileList
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        public List<GroupFileModel> LstFile { get; set; }
    }
}
