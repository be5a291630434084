/*
 * Path segments, each beginning with a slash, for a user's directories.
 */
namespace WelriLix.Common.ConstData
{
    public class UserDirctoryStructure
    {
        public const string File = @"/file";
        public const string Images = @"/images";
        public const string Temp = @"/temp";
        public const string Face = @"/faces";
    }
}
