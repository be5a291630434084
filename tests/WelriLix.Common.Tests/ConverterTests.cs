/*
 * Checks that the WelriLix.Common converters map enum values to their text or codes and back, and
 * what they return for unknown, null or out-of-list input.
 */
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using Xunit;

namespace WelriLix.Common.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void UserStatusConvertsBothWays()
        {
            // Each listed state must survive a trip to text and back; UserState.None is left out
            // because it maps to "offline", which reads back as Offline.
            foreach (UserState state in new[] { UserState.Online, UserState.Leaveing, UserState.Busy, UserState.Disturb, UserState.Offline })
            {
                Assert.Equal(state, UserStatus.GetUserStatus(UserStatus.GetUserStatus(state)));
            }
            Assert.Equal("busy", UserStatus.GetUserStatus(UserState.Busy));
            // Unknown text reads as online.
            Assert.Equal(UserState.Online, UserStatus.GetUserStatus("Busy"));
            Assert.Equal("offline", UserStatus.GetUserStatus(UserState.None));
        }

        [Fact]
        public void ChatMesTypeConvertsBothWays()
        {
            // Every ChatMesType member must be recovered both from ChatMesTypeConvert's text and
            // from the enum's own name.
            foreach (ChatMesType type in System.Enum.GetValues(typeof(ChatMesType)))
            {
                Assert.Equal(type, ChatMesTypeConvert.ToEnum(ChatMesTypeConvert.ToString(type)));
                Assert.Equal(type, ChatMesTypeConvert.ToEnum(type.ToString()));
            }
            // Unknown text and null both fall back to ErrorMeg rather than throwing.
            Assert.Equal(ChatMesType.ErrorMeg, ChatMesTypeConvert.ToEnum("no such type"));
            Assert.Equal(ChatMesType.ErrorMeg, ChatMesTypeConvert.ToEnum(null));
        }

        [Fact]
        public void GroupRoleConvertsBothWays()
        {
            // Roles convert to numeric codes. ToEnum accepts a code as a string or an int and also
            // the word "creator"; here 50 gives User.
            Assert.Equal("20", GroupUserRoleConvert.ConvertToString(GroupUserRole.Administrator));
            Assert.Equal(GroupUserRole.Administrator, GroupUserRoleConvert.ToEnum("20"));
            Assert.Equal(GroupUserRole.User, GroupUserRoleConvert.ToEnum(50));
            Assert.Equal(GroupUserRole.Create, GroupUserRoleConvert.ToEnum("creator"));

            Assert.Equal("2", GroupTypeConverter.ConvertToString(GroupDbType.Discuss));
            Assert.Equal(GroupDbType.Group, GroupTypeConverter.ToEnum("1"));
            // Text that matches no group type falls back to Organization.
            Assert.Equal(GroupDbType.Organization, GroupTypeConverter.ToEnum("x"));
        }
    }
}
