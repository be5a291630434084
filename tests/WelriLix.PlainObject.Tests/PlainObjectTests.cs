/*
 * Checks IdEquality, which compares IGetId items by GetId. Two items with Id 1 collapse to one
 * under Distinct, two nulls are never equal, and an item with a null Id hashes to 0.
 */
using System.Linq;
using WelriLix.PlainObject.Common;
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
    }
}
