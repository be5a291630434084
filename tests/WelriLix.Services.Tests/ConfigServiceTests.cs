/*
 * Exercises the ConfigService singleton's saved logins and verification-code counter against files
 * under its app directory. A new instance is made for each test: the constructor checks that the
 * directory lies under Platform.AppData and creates UserData, and Dispose deletes all of AppData.
 * Saving an existing user name updates its entry and keeps the order. Removing drops the entry by
 * name. The password is written to LoginUserNew.xml in a form other than its plain text, yet reads
 * back unchanged.
 */
using System;
using System.IO;
using WelriLix.PlainObject.Login;
using WelriLix.Services;
using Xunit;

namespace WelriLix.Services.Tests
{
    /// <summary>
    /// The saved logins live under the user's application data folder (Platform.AppData here).
    /// </summary>
    public class ConfigServiceTests : IDisposable
    {
        public ConfigServiceTests()
        {
            Assert.StartsWith(Platform.AppData, ConfigService.GetAppDirectory());
            // UserData must exist before the first save. Dispose removes it with the rest of
            // AppData, so it is recreated for every test.
            Directory.CreateDirectory(Path.Combine(ConfigService.GetAppDirectory(), "UserData"));
        }

        public void Dispose()
        {
            Directory.Delete(Platform.AppData, true);
        }

        [Fact]
        public void SavedLoginsRoundTripWithThePasswordStoredEncoded()
        {
            var config = ConfigService.Instance;
            config.SaveAccountLoginUser(new LoginAccountUserData { UserName = "a", Password = "secret-a", IsSave = true, UserNo = "1" });
            config.SaveAccountLoginUser(new LoginAccountUserData { UserName = "b", Password = "secret-b", IsSave = false, UserNo = "2" });
            // Saving user a again replaces the first entry rather than adding a third, and a stays
            // ahead of b.
            config.SaveAccountLoginUser(new LoginAccountUserData { UserName = "a", Password = "secret-a2", IsSave = true, UserNo = "1" });
            config.SaveSmsLoginUser(new LoginSmsUserData { PhoneNumber = "13800000000" });

            var users = config.GetHistoryLoginAccountUser();

            Assert.Equal(new[] { "a", "b" }, users.ConvertAll(u => u.UserName));
            Assert.Equal("secret-a2", users[0].Password);
            Assert.True(config.GetAccountIsSavePassword("a"));
            Assert.DoesNotContain("secret-a2", File.ReadAllText(Path.Combine(ConfigService.GetAppDirectory(), "UserData", "LoginUserNew.xml")));
            Assert.Equal("13800000000", config.GetHistoryLoginSmsUser().PhoneNumber);

            // Only UserName is filled in, so removal matches by name alone.
            config.RemoveAccountLoginUser(new LoginAccountUserData { UserName = "a" });
            Assert.Equal("b", Assert.Single(config.GetHistoryLoginAccountUser()).UserName);
        }

        [Fact]
        public void TheValidCodeCountAddsUpAndClears()
        {
            var config = ConfigService.Instance;
            // Clearing first makes the count independent of earlier calls. AddValidCodeCount
            // without an amount adds 1, so 1 + 2 gives 3.
            config.ClearValidCodeCount("13800000000");

            config.AddValidCodeCount("13800000000");
            config.AddValidCodeCount("13800000000", 2);
            Assert.Equal(3, config.GetValidCodeCount("13800000000"));

            config.ClearValidCodeCount("13800000000");
            Assert.Equal(0, config.GetValidCodeCount("13800000000"));
        }
    }
}
