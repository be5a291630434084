/*
 * Tests the CommonJson extension methods. By default, DateTime values are written as yyyy-MM-dd
 * HH:mm:ss and read back equal, and a format argument overrides that. The file helpers create a
 * missing folder on write and give null for an empty or absent file instead of throwing.
 */
using System;
using System.IO;
using CommonJson;
using Xunit;

namespace CommonJson.Tests
{
    public class JsonExtensionsTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public DateTime When { get; set; }
        }

        [Fact]
        public void RoundTripKeepsTheDateFormat()
        {
            // Worked example: 31 January 2024 at 13:05:00 is written as "2024-01-31 13:05:00" by
            // default, and as "31/01/2024" with the dd/MM/yyyy format.
            var sample = new Sample { Name = "a", When = new DateTime(2024, 1, 31, 13, 5, 0) };

            string json = sample.JsonSerializeObject();
            Assert.Contains("\"2024-01-31 13:05:00\"", json);
            var back = json.JsonDeserializeObject<Sample>();
            // Exact equality holds only because the value has no fractional seconds, which the
            // default format does not write.
            Assert.Equal(sample.When, back.When);
            Assert.Equal("a", back.Name);

            Assert.Contains("\"31/01/2024\"", sample.JsonSerializeObject("dd/MM/yyyy"));
        }

        [Fact]
        public void FileRoundTripAndEmptyOrMissingFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The sub folder does not exist yet, so the write must create it.
            string file = Path.Combine(dir, "sub", "sample.json");
            try
            {
                new Sample { Name = "b", When = new DateTime(2020, 2, 3, 4, 5, 6) }.JsonSerializeObjectToFile(file);
                Assert.Contains("2020-02-03 04:05:06", File.ReadAllText(file));
                Assert.Equal("b", file.JsonDeserializeObjectFromFile<Sample>().Name);

                // An empty file must deserialize to null, and so must a path that does not exist.
                File.WriteAllText(file, "");
                Assert.Null(file.JsonDeserializeObjectFromFile<Sample>());
                Assert.Null(Path.Combine(dir, "none.json").JsonDeserializeObjectFromFile<Sample>());
            }
            finally
            {
                // Deleting the whole temp directory removes both the file and the sub folder, even
                // after a failed assert.
                Directory.Delete(dir, true);
            }
        }
    }
}
