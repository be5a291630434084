// Replacement for agsXMPP's SASL client side (vendor build not served): mechanisms, their factory and the start event.
using System;
using System.Collections.Generic;
using System.Text;
using agsXMPP.protocol.sasl;
using agsXMPP.Xml.Dom;

namespace agsXMPP.sasl
{
    /// <summary>A SASL mechanism: Init sends the auth element, Parse answers the server's challenges.</summary>
    public abstract class Mechanism
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public abstract void Init(XmppClientConnection con);

        public abstract void Parse(Node e);
    }

    public class SaslEventArgs : EventArgs
    {
        /// <summary>True: the connection picks the mechanism from those the server offers.</summary>
        public bool Auto { get; set; } = true;

        /// <summary>The name of the mechanism to use when Auto is false.</summary>
        public string Mechanism { get; set; }

        public override string ToString()
        {
            return "Auto=" + Auto + ", Mechanism=" + Mechanism;
        }
    }

    public delegate void SaslEventHandler(object sender, SaslEventArgs args);

    public static class SaslFactory
    {
        private static readonly Dictionary<string, Type> _mechanisms = new Dictionary<string, Type>
        {
            { "PLAIN", typeof(PlainMechanism) },
            { "ANONYMOUS", typeof(AnonymousMechanism) }
        };

        public static void AddMechanism(string name, Type t)
        {
            lock (_mechanisms)
            {
                _mechanisms[name] = t;
            }
        }

        /// <summary>A new instance of the mechanism registered under name, or null.</summary>
        public static Mechanism GetMechanism(string name)
        {
            Type t;
            lock (_mechanisms)
            {
                if (name == null || !_mechanisms.TryGetValue(name, out t))
                {
                    return null;
                }
            }
            return (Mechanism)Activator.CreateInstance(t, true);
        }
    }

    /// <summary>PLAIN: authzid NUL username NUL password, Base64.</summary>
    public class PlainMechanism : Mechanism
    {
        public override void Init(XmppClientConnection con)
        {
            var text = "\0" + Username + "\0" + Password;
            con.Send(new Auth(MechanismType.PLAIN, Convert.ToBase64String(Encoding.UTF8.GetBytes(text))));
        }

        public override void Parse(Node e)
        {
        }
    }

    public class AnonymousMechanism : Mechanism
    {
        public override void Init(XmppClientConnection con)
        {
            con.Send(new Auth(MechanismType.ANONYMOUS));
        }

        public override void Parse(Node e)
        {
        }
    }
}
