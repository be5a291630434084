/*
 * Detects whether a user key is already logged in by trying to create a Windows named mutex whose
 * name is that key, and releases the handle on logout.
 */
using System.Threading;
using System.Runtime.InteropServices;

namespace WelriLix.Common
{
    public class IsUserLogin
    {
        [DllImport("kernel32.dll")]
        public static extern uint GlobalAddAtom(string lpString);

        [DllImport("kernel32.dll")]
        public static extern uint GlobalFindAtom(string lpString);

        [DllImport("kernel32.dll")]
        public static extern uint GlobalDeleteAtom(uint nAtom);

        public bool IsLogin(string userNameKey, ref Mutex mutex)
        {
            bool ret = false;

            if (mutex != null)
                mutex.Close();
            // Creates the named mutex and asks for initial ownership; ret is true only if this
            // call created it, so a second login with the same key gets false.
            mutex = new Mutex(true, userNameKey, out ret);
            // When the name was already taken, the ref is replaced with a new unnamed mutex and
            // the method reports the key as in use.
            if (!ret)
                mutex = new Mutex();

            // True means the key was already held when this call ran.
            return !ret;
        }


        public bool UnLogin(Mutex mutex)
        {
            if (mutex == null)
            {
                return true;
            }
            else
            {
                try
                {
                    // Errors closing the handle are swallowed, and the method returns true in
                    // every case.
                    mutex.Close();
                }
                catch
                { }
                return true;
            }
        }
    }
}
