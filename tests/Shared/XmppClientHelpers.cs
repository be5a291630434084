// Test helpers: what the tests of WelriLix.agsXMPPNet's XmppClient share against prosody.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Enum;
using Xunit;

namespace TestShared
{
    public static class XmppClientHelpers
    {
        /// <summary>
        /// Registers the user on prosody with the credential the client sends: a first login of the
        /// unknown user shows the PLAIN payload the client builds, then closes.
        /// </summary>
        public static void Register(ProsodyFixture prosody, XmppClient client, string user, string password, TimeSpan wait)
        {
            string auth = null;
            var statuses = new BlockingCollection<UserLoginStatus>();
            client.Xmpp.OnWriteXml += (sender, xml) =>
            {
                if (auth == null && xml.StartsWith("<auth"))
                {
                    auth = xml;
                }
            };
            client.UserLoginResult += (sender, e) => statuses.Add(e.Status);
            client.Login(user, password, false);
            UserLoginStatus status;
            while (statuses.TryTake(out status, wait) && status != UserLoginStatus.Close)
            {
            }
            string plain = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(auth, ">([^<]+)<").Groups[1].Value));
            prosody.RegisterUser(user, plain.Split('\0')[2]);
        }

        /// <summary>Logs the client in, then makes it available and reading messages, as after the program's login.</summary>
        public static XmppClient LogIn(XmppClient client, string user, string password, TimeSpan wait)
        {
            var statuses = new BlockingCollection<UserLoginStatus>();
            client.UserLoginResult += (sender, e) => statuses.Add(e.Status);
            client.Login(user, password, false);
            UserLoginStatus status;
            while (statuses.TryTake(out status, wait) && status != UserLoginStatus.LoginSuccess && status != UserLoginStatus.AuthError)
            {
            }
            Assert.Equal(UserLoginStatus.LoginSuccess, status);
            client.IsPauseReadMessage = false;
            client.ChangeStatus(UserState.Online);
            return client;
        }

        /// <summary>Sends one request and waits for its XmppIqReturn.</summary>
        public static XmppIqReturnEventArgs Ask(XmppClient client, Func<string> send, TimeSpan wait)
        {
            var returns = new BlockingCollection<XmppIqReturnEventArgs>();
            XmppClient.XmppIqReturnHandel handler = (sender, e) => returns.Add(e);
            client.XmppIqReturn += handler;
            try
            {
                string id = send();
                XmppIqReturnEventArgs e;
                while (returns.TryTake(out e, wait))
                {
                    if (e.IqId == id)
                    {
                        return e;
                    }
                }
                throw new TimeoutException("no XmppIqReturn for " + id);
            }
            finally
            {
                client.XmppIqReturn -= handler;
            }
        }
    }
}
