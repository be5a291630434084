using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The password change of the settings window (WinEditPasswordMediator): it goes to the IM
    /// server as the IM server's own IQ through UserProxy and XMPPServerProxy, against prosody
    /// with stubs/prosody's module.
    /// </summary>
    public class PasswordTests : IClassFixture<LoginTests.ModuleProsody>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(40);
        private const string UserNo = "teacher2";
        private const string OldPassword = "old-secret";
        private const string NewPassword = "new-secret-1";
        private readonly LoginTests.ModuleProsody _prosody;

        public PasswordTests(LoginTests.ModuleProsody prosody)
        {
            _prosody = prosody;
        }

        /// <summary>Registers the IM account with the credential the client sends for the password, read from a first, failing login.</summary>
        private void RegisterImUser(string password)
        {
            var client = new XmppClient();
            client.SetAddress(_prosody.Host, "admin@" + _prosody.Host, "Msg_PC", "127.0.0.1", _prosody.Port, "1001");
            string auth = null;
            var closed = new BlockingCollection<UserLoginStatus>();
            client.Xmpp.OnWriteXml += (sender, xml) =>
            {
                if (auth == null && xml.StartsWith("<auth"))
                {
                    auth = xml;
                }
            };
            client.UserLoginResult += (sender, e) => closed.Add(e.Status);
            client.Login(UserNo, password, false);
            UserLoginStatus status;
            while (closed.TryTake(out status, Wait) && status != UserLoginStatus.Close)
            {
            }
            string plain = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(auth, ">([^<]+)<").Groups[1].Value));
            _prosody.RegisterUser(UserNo, plain.Split('\0')[2]);
        }

        [Fact]
        public void APasswordChangeGoesToTheImServerAndTheOldPasswordNoLongerLogsIn()
        {
            RegisterImUser(OldPassword);
            // The local settings need the program's base folder (ending with a separator, as at
            // the program's start), so the client runs in a domain of its own that has it.
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain("password", null, new AppDomainSetup { ApplicationBase = baseDirectory });
            try
            {
                var run = (PasswordRun)domain.CreateInstanceAndUnwrap(typeof(PasswordRun).Assembly.FullName, typeof(PasswordRun).FullName);
                run.Init(_prosody.Host, _prosody.Port);

                Assert.Equal(UserLoginStatus.LoginSuccess, run.Login(OldPassword));
                Assert.Equal(IqReceiveStatus.Success, run.UpdatePassword(NewPassword));
                // The client's own credential for its next login is the new password.
                Assert.Equal(NewPassword, run.RegisteredPassword(NewPassword));
                run.LoginOut();

                // The server changed the account's password: the old one is refused.
                Assert.Equal(UserLoginStatus.AuthError, run.Login(OldPassword));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>The program's IM side in a domain of its own: settings, XMPPServerProxy and UserProxy.</summary>
        public class PasswordRun : MarshalByRefObject
        {
            private readonly BlockingCollection<UserLoginStatus> _statuses = new BlockingCollection<UserLoginStatus>();

            public void Init(string imDomain, int port)
            {
                LocalSettingProxy setting = LocalSettingProxy.GetInstance();
                AppFacde.GetInstance().RegistProxy(setting.Key, setting);
                setting.ServerDNS = imDomain;
                setting.ServerJID = "admin";
                // As the login does: the IM proxy is registered with the program's facade.
                AppFacde.GetInstance().RegistProxy(XMPPServerProxy.Instance.Key, XMPPServerProxy.Instance);
                XMPPServerProxy.Instance.SetCompanyCodeInfo(new CompanyCodeInfo { LoginIp = "127.0.0.1", LoginPort = port, CompanyCode = "1001" });
                XMPPServerProxy.Instance.InitUser(new UserData { UserName = UserNo, PassWord = OldPassword });
                Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.LoginStatus, e => _statuses.Add(e.Status));
            }

            public UserLoginStatus Login(string password)
            {
                UserLoginStatus status;
                while (_statuses.TryTake(out status))
                {
                }
                XMPPServerProxy.Instance.Login(UserNo, password);
                while (_statuses.TryTake(out status, Wait))
                {
                    if (status == UserLoginStatus.LoginSuccess || status == UserLoginStatus.AuthError || status == UserLoginStatus.ConnectServerError)
                    {
                        return status;
                    }
                }
                throw new TimeoutException();
            }

            public IqReceiveStatus UpdatePassword(string password)
            {
                var results = new BlockingCollection<XmppIqReturnEventArgs>();
                UserProxy.Instance.UpdatePassword(password, results.Add);
                XmppIqReturnEventArgs result;
                if (!results.TryTake(out result, Wait))
                {
                    throw new TimeoutException();
                }
                return result.Status;
            }

            /// <summary>The password the client logs in with next, once the IQ's reply has been handled.</summary>
            public string RegisteredPassword(string expected)
            {
                DateTime until = DateTime.Now + Wait;
                while (MyXmppObject.RegisterUser.PassWord != expected && DateTime.Now < until)
                {
                    System.Threading.Thread.Sleep(50);
                }
                return MyXmppObject.RegisterUser.PassWord;
            }

            public void LoginOut()
            {
                XMPPServerProxy.Instance.LoginOut();
            }
        }
    }
}
