using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using TestShared;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.facd;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.SQLite;
using Xunit;
using Message = agsXMPP.protocol.client.Message;

namespace WelriLix.Tests
{
    /// <summary>What the IM tests share against prosody with stubs/prosody's module.</summary>
    public static class Im
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(40);

        private static XmppClient NewClient(ProsodyFixture prosody)
        {
            var client = new XmppClient();
            client.SetAddress(prosody.Host, "admin@" + prosody.Host, "Msg_PC", "127.0.0.1", prosody.Port, "1001");
            return client;
        }

        /// <summary>Registers the IM account with the credential the client sends for the password.</summary>
        public static void RegisterImUser(ProsodyFixture prosody, string userNo, string password)
        {
            XmppClientHelpers.Register(prosody, NewClient(prosody), userNo, password, Wait);
        }

        /// <summary>A user's own client, logged in, online and reading its messages into <paramref name="received"/>.</summary>
        public static XmppClient LogIn(ProsodyFixture prosody, string userNo, string password, BlockingCollection<Message> received)
        {
            XmppClient client = NewClient(prosody);
            client.MessageReceived += msg => received.Add(msg);
            return XmppClientHelpers.LogIn(client, userNo, password, Wait);
        }

        /// <summary>The first stanza a client received that matches, once it arrived.</summary>
        public static T Take<T>(BlockingCollection<T> received, Func<T, bool> match)
        {
            T item;
            while (received.TryTake(out item, Wait))
            {
                if (match(item))
                {
                    return item;
                }
            }
            throw new TimeoutException("it did not arrive");
        }

        /// <summary>
        /// Makes <typeparamref name="T"/> in a domain of its own: the local settings and the program's paths
        /// (the config.ini template, the schema script) are built on the base folder, which ends with a separator
        /// when the program starts; the xunit domain's has none under Mono. The domain ends with the test process:
        /// Mono crashes unloading a domain whose IM connection's threads still run.
        /// </summary>
        public static T InProgramDomain<T>(string name)
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = baseDirectory });
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }
    }

    /// <summary>The program's IM side, in a domain of its own: the settings and XMPPServerProxy as the login sets them.</summary>
    public class ImRun : MarshalByRefObject
    {
        private readonly BlockingCollection<UserLoginStatus> _statuses = new BlockingCollection<UserLoginStatus>();

        public void Init(string imDomain, int port, string userNo, string password)
        {
            LocalSettingProxy setting = LocalSettingProxy.GetInstance();
            AppFacde.GetInstance().RegistProxy(setting.Key, setting);
            setting.ServerDNS = imDomain;
            setting.ServerJID = "admin";
            // As the login does: the IM proxy is registered with the program's facade.
            AppFacde.GetInstance().RegistProxy(XMPPServerProxy.Instance.Key, XMPPServerProxy.Instance);
            XMPPServerProxy.Instance.SetCompanyCodeInfo(new CompanyCodeInfo { LoginIp = "127.0.0.1", LoginPort = port, CompanyCode = "1001" });
            XMPPServerProxy.Instance.InitUser(new UserData { UserName = userNo, PassWord = password });
            Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.LoginStatus, e => _statuses.Add(e.Status));
        }

        /// <summary>Logs in through XMPPServerProxy: LoginSuccess, AuthError or ConnectServerError.</summary>
        public UserLoginStatus Login(string userNo, string password)
        {
            UserLoginStatus status;
            while (_statuses.TryTake(out status))
            {
            }
            XMPPServerProxy.Instance.Login(userNo, password);
            while (_statuses.TryTake(out status, Im.Wait))
            {
                if (status == UserLoginStatus.LoginSuccess || status == UserLoginStatus.AuthError || status == UserLoginStatus.ConnectServerError)
                {
                    return status;
                }
            }
            throw new TimeoutException();
        }

        public void LoginOut()
        {
            XMPPServerProxy.Instance.LoginOut();
        }
    }

    /// <summary>The program as teacher1, who knows teacher2: the user's database, the organisation, the login.</summary>
    public abstract class TwoUserRun : ImRun
    {
        public const string Me = "teacher1";
        public const string Other = "teacher2";
        public const string Password = "im-secret";

        public UserLoginStatus LogInAsMe(string imDomain, int port, string database)
        {
            // The user's database from the shipped schema, as the login makes it.
            SqliteConnectionDataSource.DataSource = database;
            SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));
            Prepare();
            Init(imDomain, port, Me, Password);
            // The organisation as the login loads it: both users are known.
            UserProxy.Instance.CurrentUserNo = Me;
            UserProxy.Instance.LoadUserDb(new List<User>
            {
                new User { UserNo = Me, UserName = "张三" },
                new User { UserNo = Other, UserName = "李四" }
            });
            UserLoginStatus status = Login(Me, Password);
            if (status == UserLoginStatus.LoginSuccess)
            {
                // As the login goes on: online, and the messages are read.
                XMPPServerProxy.Instance.ChangeStatusOnly(UserState.Online);
                XMPPServerProxy.Instance.IsReadMessage = true;
            }
            return status;
        }

        /// <summary>What the program has made or registered, for the test's jobs, before the login.</summary>
        protected abstract void Prepare();
    }

    /// <summary>prosody with the module, both accounts, the program logged in as teacher1 and teacher2's own client.</summary>
    public class TwoUserServers<TRun> : IDisposable where TRun : TwoUserRun
    {
        public TwoUserServers()
        {
            string name = typeof(TRun).Name.ToLowerInvariant();
            Prosody = new ModuleProsodyFixture();
            Dir = Path.Combine(Path.GetTempPath(), "welrilix-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Im.RegisterImUser(Prosody, TwoUserRun.Me, TwoUserRun.Password);
            Im.RegisterImUser(Prosody, TwoUserRun.Other, TwoUserRun.Password);
            Run = Im.InProgramDomain<TRun>(name);
            Assert.Equal(UserLoginStatus.LoginSuccess, Run.LogInAsMe(Prosody.Host, Prosody.Port, Path.Combine(Dir, "WelriLix.db")));
            OtherClient = Im.LogIn(Prosody, TwoUserRun.Other, TwoUserRun.Password, Received);
            OtherClient.PresenceReceived += Presences.Add;
        }

        public ModuleProsodyFixture Prosody { get; }

        public string Dir { get; }

        public TRun Run { get; }

        public XmppClient OtherClient { get; }

        /// <summary>What teacher2's client receives.</summary>
        public BlockingCollection<Message> Received { get; } = new BlockingCollection<Message>();

        /// <summary>The presences teacher2's client receives.</summary>
        public BlockingCollection<agsXMPP.protocol.client.Presence> Presences { get; } = new BlockingCollection<agsXMPP.protocol.client.Presence>();

        public void Dispose()
        {
            try { OtherClient.LoginOut(); } catch { }
            try { Run.LoginOut(); } catch { }
            Prosody.Dispose();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
