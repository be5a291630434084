/*
 * Pattern strings; INTEGER matches positive whole numbers without leading zeros: "10" passes, "0"
 * and "012" fail.
 */
namespace WelriLix.Common
{
    public class RegexExpression
    {
        /// <summary>
        /// 验证E-mail邮箱
        /// </summary>
        public const string EMAIL = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
        /// <summary>
        /// 整数值
        /// </summary>
        public const string INTEGER= @"^[1-9]\d*$";
    }
}
