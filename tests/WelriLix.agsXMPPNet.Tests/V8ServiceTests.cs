/*
 * Starts a local token server, points the shared V8Service at its token route, and checks that two
 * token reads return the same token while the server logs a single token request.
 */
using WelriLix.agsXMPPNet.Third;
using Xunit;

namespace WelriLix.agsXMPPNet.Tests
{
    /// <summary>
    /// V8Service (a process-wide singleton) against the PlatformServer stand-in's token route.
    /// </summary>
    public class V8ServiceTests
    {
        [Fact]
        public void GetAccessTokenFetchesTheTokenOnceAndReusesItWhileItLasts()
        {
            using (var server = new PlatformServer.Server(0, null).Start())
            {
                V8Service.Instance.Init(server.BaseAddress, server.BaseAddress + "oauth/token.htm?client_id=pc", null, null, null, null);

                string token = V8Service.Instance.GetAccessToken();

                Assert.False(string.IsNullOrEmpty(token));
                Assert.Equal("pc", server.Data.UserOfToken(token));
                Assert.Equal(token, V8Service.Instance.GetAccessToken());
                // Exactly one logged token request shows that the second GetAccessToken call
                // reused the first token instead of fetching again.
                Assert.Single(server.Log, l => l.Contains("oauth/token"));
            }
        }
    }
}
