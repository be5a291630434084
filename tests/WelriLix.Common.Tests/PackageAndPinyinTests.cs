using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using WelriLix.Common.Common;
using Xunit;

namespace WelriLix.Common.Tests
{
    public class PackageAndPinyinTests
    {
        [Fact]
        public void ZipFileDecompressesEveryFileAndCanDeleteTheArchive()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "beta");
            string zip = Path.Combine(dir, "p.zip");
            System.IO.Compression.ZipFile.CreateFromDirectory(src, zip);
            try
            {
                string outDir = Path.Combine(dir, "out");
                var files = WelriLix.Common.Package.ZipFile.Decompression(zip, outDir, true).ToList();

                Assert.Equal(2, files.Count);
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(outDir, "a.txt")));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(outDir, "sub", "b.txt")));
                Assert.All(files, f => Assert.True(File.Exists(f)));
                Assert.False(File.Exists(zip));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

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
