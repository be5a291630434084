/*
 * Holds the key that GetUserTokenValue passes to EncryptHelper.Encode.
 */
namespace WelriLix.Common
{
    public class EncryptKey
    {
        public const string KEYONE = "learning";
    }
}
