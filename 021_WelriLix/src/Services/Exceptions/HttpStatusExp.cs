/*
 * Extension predicates that compare a response result's Status to 200, 1 or 0. Each returns false
 * for a null result instead of throwing.
 */
using WelriLix.PlainObject.Common;

namespace WelriLix.Services.Exceptions
{
    public static class HttpStatusExp
    {
        public static bool CheckHttpStatusTo200<T>(this Json_ResposeResultBase<T> obj) where T : class
        {
            return obj != null && obj.Status == 200;
        }
        public static bool CheckHttpStatusTo1<T>(this Json_ResposeResultBase<T> obj) where T : class
        {
            return obj != null && obj.Status == 1;
        }
        public static bool CheckHttpStatusTo0<T>(this Json_ResposeResultBase<T> obj) where T : class
        {
            return obj != null && obj.Status == 0;
        }
    }
}
