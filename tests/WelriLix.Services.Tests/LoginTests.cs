/*
 * Checks login through the process-wide DataService singletons against a server held by the
 * Platform class fixture, whose recorded data the tests read back. Because the singleton keeps
 * whatever the last Init set, every test calls Init first. A test that points it at a dead address
 * would otherwise leave later tests without a client. Issued tokens are checked by asking the
 * server's data which user owns them, which proves the server really issued them.
 */
using System.Linq;
using WelriLix.PlainObject.Common;
using WelriLix.Services;
using Xunit;

namespace WelriLix.Services.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit build one Platform for all tests in this class and dispose it
    /// after the last one, so the server and its recorded data are shared between tests.
    /// </summary>
    public class LoginTests : IClassFixture<Platform>
    {
        private readonly Platform _platform;

        public LoginTests(Platform platform)
        {
            _platform = platform;
        }

        [Fact]
        public void TheTypedAddressFindsTheServerThroughTheVersionRoute()
        {
            DataService.Instance.Init(_platform.TypedAddress);

            // The typed address has no scheme or path; the expected URL shows that Init settled on
            // the plain http candidate with the /ynedut path added.
            Assert.Equal("http://127.0.0.1:" + _platform.Server.Port + "/ynedut", DataService.Instance.ServerUrl);
            var info = DataService.Instance.GetCompanyCodeInfo();
            Assert.Equal("1001", info.CompanyCodeInfo.Code);
            Assert.Equal("测试学校", info.CompanyCodeInfo.CompanyName);
        }

        [Fact]
        public void GetFullAddressTriesHttpsThenHttpThenTheRawInput()
        {
            Assert.Equal(new[] { "https://school.example/ynedut", "http://school.example/ynedut", "School.Example//" },
                DataService.GetFullAddress("School.Example//").ToArray());
            // An input that already has a scheme and path yields only its slash-trimmed form
            // followed by the untouched input.
            Assert.Equal(new[] { "http://host:81/ynedut", "http://host:81/ynedut/" },
                DataService.GetFullAddress("http://host:81/ynedut/").ToArray());
        }

        [Fact]
        public void AnAddressWithNoPlatformGivesNoClient()
        {
            // Nothing listens on port 1 of loopback, so no candidate address answers.
            DataService.Instance.Init("127.0.0.1:1/");

            Assert.Null(DataService.Instance.LoginClient);
            Assert.Null(DataService.Instance.GetCompanyCodeInfo());
        }

        [Fact]
        public void WithNoPlatformTheSmsCodeCheckFails()
        {
            // The SMS login screen's check (SmsLoginControlModel) goes through WelriLix.Service.
            var service = WelriLix.Service.DataService.Instance;
            // This is the other DataService (WelriLix.Service), also a singleton, so it needs its
            // own Init.
            service.Init("127.0.0.1:1/");

            Assert.False(service.CheckValidCode(Platform.Phone, "123456", out var info));
            Assert.Null(info);
        }

        [Fact]
        public void PasswordLoginReturnsTheUserAndTokens()
        {
            DataService.Instance.Init(_platform.TypedAddress);

            var result = DataService.Instance.CheckAccountLogin(Platform.UserName, Platform.Password, null, null, out string token, out string longToken);

            Assert.Equal(200, result.Status);
            // Resolving the token on the server side shows it is a real token for this account and
            // not just any non-empty string.
            Assert.Equal(Platform.UserName, _platform.Server.Data.UserOfToken(token));
            Assert.False(string.IsNullOrEmpty(longToken));
            Assert.Contains("u-1001", Assert.IsType<Json_ResposeResultDefault>(result).Result.ToString());
        }

        [Fact]
        public void AWrongPasswordGivesTheServersErrorAndNoToken()
        {
            DataService.Instance.Init(_platform.TypedAddress);

            var result = DataService.Instance.CheckAccountLogin(Platform.UserName, "wrong", null, null, out string token, out string longToken);

            Assert.NotEqual(200, result.Status);
            Assert.Equal("用户名或密码错误", result.Message);
            // On a refused login both out tokens stay null, not empty.
            Assert.Null(token);
            Assert.Null(longToken);
        }

        [Fact]
        public void AutoLoginTradesTheLongTokenForANewToken()
        {
            DataService.Instance.Init(_platform.TypedAddress);
            DataService.Instance.CheckAccountLogin(Platform.UserName, Platform.Password, null, null, out _, out string longToken);

            var result = DataService.Instance.AutoLogin("account", longToken);
            // The same long token from the password login must be accepted, while an arbitrary
            // string is refused.
            var refused = DataService.Instance.AutoLogin("account", "not-a-long-token");

            Assert.True(result.GetIsSuccess());
            Assert.Equal(Platform.UserName, _platform.Server.Data.UserOfToken(result.Result));
            Assert.False(refused.GetIsSuccess());
        }
            [Fact]
        public void SmsLoginSendsACodeAndTradesItForTokens()
        {
            DataService.Instance.Init(_platform.TypedAddress);
            // Item1 false means no image captcha is required; Item2 is the key that the code
            // request and the code check both take.
            var captcha = DataService.Instance.GetIsShowImageValidCode("phone", Platform.Phone);
            Assert.False(captcha.Item1);

            Assert.Equal(200, DataService.Instance.GetVaildCode(Platform.Phone, captcha.Item2, null).Status);
            // The code is read from the server's record of sent messages, taking the most recent
            // entry.
            string code = (string)_platform.Server.Data.List("smsSent").Last()["code"];

            // The wrong code is chosen so it can never equal the real one; the call still returns
            // true, and the rejection shows only in Status.
            Assert.True(DataService.Instance.CheckValidCode(captcha.Item2, code == "000000" ? "111111" : "000000", out var wrong, out _, out _));
            Assert.Equal(2007, wrong.Status);
            Assert.True(DataService.Instance.CheckValidCode(captcha.Item2, code, out var info, out string token, out string longToken));
            Assert.Equal(200, info.Status);
            Assert.Equal(Platform.UserName, _platform.Server.Data.UserOfToken(token));
            Assert.False(string.IsNullOrEmpty(longToken));
        }
    }
}
