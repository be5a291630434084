/*
 * Checks the upload queue through a subclass whose started items stay running until the test
 * finishes them by hand. Add passes an item to StartUploadData. The UploadData override records it
 * in Running and Started. Finish removes it and reports UploadSuccess, after which the tests
 * expect a waiting item to start. CheckDataCanUpload refuses an item whose key, the text before
 * the first '/', matches any item in datas.
 */
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Common.Upload;
using Xunit;

namespace ExamQueCollect.Common.Tests
{
    public class UploadListTests
    {
        /// <summary>
        /// Holds every started item until the test finishes it, and refuses an item whose key is
        /// already running, the way the upload proxies keep one question's files apart.
        /// </summary>
        private class HeldUploads : UploadList<string>
        {
            public readonly List<string> Running = new List<string>();
            public readonly List<string> Started = new List<string>();
            /// <summary>
            /// Highest Running.Count seen, raised on every start.
            /// </summary>
            public int MaxRunning;

            public void Add(string item)
            {
                StartUploadData(item);
            }

            public void Finish(string item)
            {
                // The item leaves Running before UploadSuccess, so the item is already gone if
                // that call starts a waiting one straight away.
                Running.Remove(item);
                UploadSuccess(item);
            }

            protected override bool CheckDataCanUpload(IEnumerable<string> datas, string t)
            {
                // "q1/a" and "q1/b" both give the key "q1", so the second is refused while the
                // first is among datas.
                return !datas.Any(d => d.Split('/')[0] == t.Split('/')[0]);
            }

            protected override void UploadData(string t)
            {
                Running.Add(t);
                Started.Add(t);
                MaxRunning = System.Math.Max(MaxRunning, Running.Count);
            }
        }

        [Fact]
        public void RunsAtMostTenAtOnceAndStartsTheRestAsSlotsFree()
        {
            var list = new HeldUploads();
            // Keys q0 to q24 are all different, so only the limit of ten holds items back: 10 run
            // and 15 wait.
            var items = Enumerable.Range(0, 25).Select(i => "q" + i + "/file").ToList();
            items.ForEach(list.Add);

            Assert.Equal(10, list.Running.Count);

            while (list.Running.Any())
            {
                // Finishing the oldest each time; the loop ends once no waiting item is left to
                // refill a slot.
                list.Finish(list.Running[0]);
                Assert.True(list.Running.Count <= 10);
            }

            Assert.Equal(10, list.MaxRunning);
            // Sorted on both sides because start order isn't checked; equal sequences mean each
            // item started exactly once.
            Assert.Equal(items.OrderBy(i => i), list.Started.OrderBy(i => i));
        }

        [Fact]
        public void RefusedItemWaitsUntilTheBlockingOneFinishes()
        {
            var list = new HeldUploads();
            list.Add("q1/a");
            list.Add("q1/b");
            list.Add("q2/a");

            // q1/b is held back by the running q1/a, while q2/a goes past it.
            Assert.Equal(new[] { "q1/a", "q2/a" }, list.Running);

            list.Finish("q1/a");

            // q1/b starts only once q1/a finishes, and is appended after q2/a.
            Assert.Equal(new[] { "q2/a", "q1/b" }, list.Running);
        }
    }
}
