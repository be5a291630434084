using System.Security.Cryptography;
using WelriLix.PlainObject.XMPP;

namespace WelriLix.DataAccess.XMPP
{
    using agsXMPP;

    /// <summary>
    /// 简介：  对ags.dll的一层封装，以便直接传递参数
    /// </summary>
    public class MyXmppObject
    {
        /// <summary>
        /// 简介：用于连接的功能的连接类
        /// </summary>
        private static XmppClientConnection con;
        /// <summary>
        /// 简介：当前使用的ip地址
        /// </summary>
        public static string ServerIpAddress { get; set; }
        /// <summary>
        /// 简介：当前使用的端口
        /// </summary>
        public static int Port { get; set; }
        /// <summary>
        /// 简介：登录成功后的用户信息
        /// </summary>
        private static UserData _registerUser;
        /// <summary>
        /// 简介：登录成功后的用户信息
        /// </summary>
        public static UserData RegisterUser { get { return _registerUser; } set { _registerUser = value; } }

        /// <summary>
        /// 简介：  服务器的jid用来发送一些消息
        /// </summary>
        private static string _serviceJID;

        /// <summary>
        /// 简介：  服务器的jid用来发送一些消息
        /// </summary>
        public static string ServiceJID { get { return _serviceJID; } set { _serviceJID = value; } }

        /// <summary>
        /// 简介：正使用的服务器
        /// </summary>
        private static string _serverDNS;
        /// <summary>
        /// 简介：正使用的服务器
        /// </summary>
        public static string ServerDNS { get { return _serverDNS; } set { _serverDNS = value; } }

        /// <summary>
        /// 简介：  用于登录时需要的resource
        /// </summary>
        private static string _resource;
        /// <summary>
        /// 简介：  用于登录时需要的resource
        /// </summary>
        public static string Resource { get { return _resource; } set { _resource = value; } }

        /// <summary>
        ///  功能描述：用户目录
        /// </summary>
        private static string _userdirectorypath;


        /// <summary>
        /// 功能描述：初始化程序所在目录
        /// </summary>
        private static string _InstallPath;

        /// <summary>
        /// Marked volatile so a thread that reads it outside the lock sees the latest assignment.
        /// </summary>
        private static volatile XmppClientConnection _xmpp = null;

        /// <summary>
        /// Private and readonly, so no outside code can take this lock or swap it for another
        /// object.
        /// </summary>
        private static readonly object lockHelper = new object();

        /// <summary>
        /// The constructor can only be called inside this class. Each call replaces the shared
        /// static connection for every user of the class.
        /// </summary>
        private MyXmppObject(XmppClientConnection connection)
        {
            con = connection;
        }

        /// <summary>
        ///  功能描述：用户目录
        /// </summary>
	    public static string Userdirectorypath
	    {
		    // The value is not checked, so null or an empty path is stored as given.
		    get { return _userdirectorypath;}
		    set { _userdirectorypath = value;}
	    }

    }

}
