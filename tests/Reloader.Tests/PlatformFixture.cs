/*
 * Writes a JSON data set into the given folder as platform.json and starts PlatformServer.Server
 * on it at port 0. The Server property then exposes it for its BaseAddress and Data until Dispose
 * stops it.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Reloader.Tests
{
    /// <summary>
    /// stubs/PlatformServer on a free loopback port, with the client's access key, one teacher,
    /// the base data and a small request size so that uploads go in several pieces.
    /// </summary>
    public sealed class PlatformFixture : IDisposable
    {
        public const string UserName = "teacher";
        public const string Password = "pw";

        /// <summary>
        /// Callers can pass a different inByte to change reloaderInByte from the default of 400.
        /// </summary>
        public PlatformFixture(string folder, int inByte = 400)
        {
            // The user, course and specialty ids come from ReloaderDb's constants, so what a login
            // loads matches what ReloaderDb selects. The second course belongs to user "other", so
            // a correct load filters it out.
            var data = new JObject
            {
                // The client's access key pair as Common/ServiceClient.cs holds it.
                ["accessKeys"] = new JArray(new JObject { ["accessKey"] = "ACCESS_KEY_PLACEHOLDER", ["accessSecret"] = "ACCESS_SECRET_PLACEHOLDER" }),
                ["accounts"] = new JArray(new JObject { ["userName"] = UserName, ["password"] = Password, ["userId"] = ReloaderDb.UserId, ["name"] = "教师一" }),
                ["resourceTypes"] = new JArray(new JObject { ["id"] = "7", ["resTypeName"] = "行业标准" }, new JObject { ["id"] = "8", ["resTypeName"] = "教学课件" }),
                ["courses"] = new JArray(new JObject { ["userId"] = ReloaderDb.UserId, ["courseId"] = ReloaderDb.CourseId, ["courseName"] = "电工基础", ["specialtyId"] = ReloaderDb.SpecialtyId, ["specialtyName"] = "电气", ["speParentId"] = "p1", ["speParentName"] = "工科" },
                                         new JObject { ["userId"] = "other", ["courseId"] = "c9", ["courseName"] = "别人的课", ["specialtyId"] = "s9", ["specialtyName"] = "其它" }),
                ["documentConfig"] = new JObject { ["FiletypeLimit"] = "*.pdf,*.doc", ["ResourceTypeList"] = new JArray(new JObject { ["Id"] = "r1", ["Name"] = "教案" }), ["MaterialTypeList"] = new JArray(new JObject { ["Id"] = "m1", ["Name"] = "文本" }) },
                ["reloaderInByte"] = inByte
            };
            string dataFile = Path.Combine(folder, "platform.json");
            File.WriteAllText(dataFile, data.ToString());
            // Port 0 leaves the choice of port to the server, and BaseAddress then carries the
            // port it actually bound.
            Server = new PlatformServer.Server(0, dataFile).Start();
        }

        public PlatformServer.Server Server { get; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
