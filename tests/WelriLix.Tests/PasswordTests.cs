using System;
using System.Collections.Concurrent;
using TestShared;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.DataAccess.XMPP;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The password change of the settings window (WinEditPasswordMediator): it goes to the IM
    /// server as the IM server's own IQ through UserProxy and XMPPServerProxy, against prosody
    /// with stubs/prosody's module.
    /// </summary>
    public class PasswordTests : IClassFixture<ModuleProsodyFixture>
    {
        private static readonly TimeSpan Wait = Im.Wait;
        private const string UserNo = "teacher2";
        private const string OldPassword = "old-secret";
        private const string NewPassword = "new-secret-1";
        private readonly ModuleProsodyFixture _prosody;

        public PasswordTests(ModuleProsodyFixture prosody)
        {
            _prosody = prosody;
        }

        [Fact]
        public void APasswordChangeGoesToTheImServerAndTheOldPasswordNoLongerLogsIn()
        {
            Im.RegisterImUser(_prosody, UserNo, OldPassword);
            var run = Im.InProgramDomain<PasswordRun>("password");
            run.Init(_prosody.Host, _prosody.Port, UserNo, OldPassword);

            Assert.Equal(UserLoginStatus.LoginSuccess, run.Login(UserNo, OldPassword));
            Assert.Equal(IqReceiveStatus.Success, run.UpdatePassword(NewPassword));
            // The client's own credential for its next login is the new password.
            Assert.Equal(NewPassword, run.RegisteredPassword(NewPassword));
            run.LoginOut();

            // The server changed the account's password: the old one is refused.
            Assert.Equal(UserLoginStatus.AuthError, run.Login(UserNo, OldPassword));
        }

        /// <summary>The program's IM side in a domain of its own: settings, XMPPServerProxy and UserProxy.</summary>
        public class PasswordRun : ImRun
        {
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
        }
    }
}
