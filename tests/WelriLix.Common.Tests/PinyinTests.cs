/*
 * Checks that ConvertToPinYinContainSelf lists the lower-cased input first and then spellings such
 * as Az that keep non-Chinese characters. Blank or empty input gives an empty result.
 */
using System.Linq;
using WelriLix.Common.Common;
using Xunit;

namespace WelriLix.Common.Tests
{
    public class PinyinTests
    {
        [Fact]
        public void PinyinGivesSpellingsThenInitialsAndKeepsOtherCharacters()
        {
            var result = ChnToPinyinHelper.ConvertToPinYinContainSelf("A张").ToList();
            Assert.Equal("a张", result[0]);
            Assert.Contains("Az", result);
            Assert.Empty(ChnToPinyinHelper.ConvertToPinYinContainSelf(" "));
            Assert.Empty(ChnToPinyinHelper.ConvertToPinYin(""));
        }
    }
}
