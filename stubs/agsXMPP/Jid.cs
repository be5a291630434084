// Replacement for agsXMPP's Jid (vendor build not served): user@server/resource.
namespace agsXMPP
{
    public class Jid
    {
        public Jid(string jid)
        {
            if (string.IsNullOrEmpty(jid))
            {
                return;
            }
            var rest = jid;
            var slash = rest.IndexOf('/');
            if (slash >= 0)
            {
                Resource = rest.Substring(slash + 1);
                rest = rest.Substring(0, slash);
            }
            var at = rest.IndexOf('@');
            if (at >= 0)
            {
                User = rest.Substring(0, at);
                rest = rest.Substring(at + 1);
            }
            Server = rest;
        }

        public Jid(string user, string server, string resource)
        {
            User = user;
            Server = server;
            Resource = resource;
        }

        public string User { get; set; }

        public string Server { get; set; }

        public string Resource { get; set; }

        /// <summary>user@server, without the resource.</summary>
        public string Bare
        {
            get { return string.IsNullOrEmpty(User) ? Server : User + "@" + Server; }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Resource) ? Bare : Bare + "/" + Resource;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Jid;
            return other != null && string.Equals(ToString(), other.ToString(), System.StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return ToString().ToLowerInvariant().GetHashCode();
        }
    }
}
