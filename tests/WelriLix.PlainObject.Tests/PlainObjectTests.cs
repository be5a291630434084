using System.Linq;
using CommonJson;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Login;
using Xunit;

namespace WelriLix.PlainObject.Tests
{
    public class PlainObjectTests
    {
        private class Item : IGetId
        {
            public string Id;
            public string GetId() { return Id; }
        }

        [Fact]
        public void IdEqualityComparesByIdAndNeverMatchesNull()
        {
            var items = new IGetId[] { new Item { Id = "1" }, new Item { Id = "1" }, new Item { Id = "2" } };
            Assert.Equal(2, items.Distinct(IdEquality.Instance).Count());
            Assert.False(IdEquality.Instance.Equals(null, null));
            Assert.Equal(0, IdEquality.Instance.GetHashCode(new Item()));
        }

        [Fact]
        public void LoginReplyReadsBackThroughCommonJson()
        {
            string json = "{\"status\":200,\"message\":\"ok\",\"result\":{\"userId\":\"u1\",\"passId\":\"p\",\"userType\":2,\"updateUrl\":\"http://x\"}}";
            var reply = json.JsonDeserializeObject<Json_ResposeResultBase<JsonAccountCheckResultInfo>>();
            Assert.Equal(200, reply.Status);
            Assert.Equal("u1", reply.Result.UserId);
            Assert.Equal("p", reply.Result.Password);
            Assert.Equal("http://x", reply.Result.UpdatePwdUrl);
            Assert.Null(reply.Result.TypeCode);
        }
    }
}
