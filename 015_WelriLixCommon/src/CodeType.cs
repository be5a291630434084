/*
 * Holds three status codes as strings, so compare them as text.
 */
namespace WelriLix.Common
{
    public class CodeType
    {
        public const string SUCCESSCODE = "200";
        public const string STATUSCODE = "201";

        public const string STATUSKITUSERCODE = "307";//被踢下线
    }
}
