// Replacement for agsXMPP's BareJidComparer (vendor build not served): compares two Jids without their resources.
using System;
using System.Collections;

namespace agsXMPP.Collections
{
    public class BareJidComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = x as Jid;
            var b = y as Jid;
            if (a == null || b == null)
            {
                return a == b ? 0 : -1;
            }
            return string.Compare(a.Bare, b.Bare, StringComparison.OrdinalIgnoreCase);
        }
    }
}
