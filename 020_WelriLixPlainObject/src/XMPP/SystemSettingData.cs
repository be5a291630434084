/*
 * Holds the settings read from the local configuration file as plain properties with no parsing or
 * checks, so server time, versions and the file port all stay strings.
 */
namespace WelriLix.PlainObject.XMPP
{
    using System;
    using System.Collections.Generic;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 本地配置文件（config.ini）中的系统设置
    /// </summary>
    public class SystemSettingData
    {
        public String ThirdServer { get; set; }

        /// <summary>
        /// Null until assigned, since no constructor creates the list.
        /// </summary>
        public List<String> ServerIpAddressItems { get; set; }

        public String ServerDNS { get; set; }

        public String ServerJID { get; set; }

        public String City { get; set; }

        public String UserName { get; set; }

        public String PassWord { get; set; }

        public String Skin { get; set; }

        public String Resource { get; set; }

        public String ServerTime { get; set; }

        public String PreviousVersion { get; set; }

        public String InnerVersion { get; set; }

        public String ShowVersion { get; set; }

        public String FileAddress { get; set; }

        public String FilePort { get; set; }

        /// <summary>
        /// Nullable, so a file with no recorded login way can be told apart from every LoginWay
        /// value.
        /// </summary>
        public LoginWay? LastLoginWay { get; set; }

        public Boolean IsAutoLogin { get; set; }
    }
}
