// Stand-in for the platform's web API: the routes of the question collection tool (course tree, question upload by the old and the new client, file upload).
namespace PlatformServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Data file: "questionTrees", per login name the specialty > course > chapter tree the user may collect for:
    /// {"u1":[{"specialtyId","specialtyName","courseInfo":[{"courseId","courseName","chapterInfo":[{"id","name","children":[...]}]}]}]}.
    /// Uploaded questions are kept in the list "questions" ({loginName, questionId, client, question}), files in the store.
    /// A question is refused when it has no title or its ItemTypeId is no course or chapter of the user's tree.
    /// </summary>
    public class RoutesExamQueCollect : IRouteModule
    {
        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            server.Map("third/ynst/getSTTreeByUser.htm", GetTree);
            server.Map("third/ynst/uploadQuestionByUser.htm", r => UploadQuestion(r, "ynst"));
            server.Map("third/renvarix/uploadQuestionByUser.htm", r => UploadQuestion(r, "renvarix"));
            server.Map("third/file/upload.htm", UploadFile);
        }

        private static Response Reply(int status, string message, JObject extra = null)
        {
            var reply = new JObject { ["status"] = status, ["message"] = message };
            if (extra != null)
            {
                reply.Merge(extra);
            }
            return Response.Json(reply);
        }

        private static Response InvalidToken()
        {
            return Response.Json(new JObject { ["status"] = 3001, ["message"] = "token已失效" }, 401);
        }

        private JArray TreeOf(string loginName)
        {
            lock (_server.Data.Data)
            {
                return _server.Data.Data["questionTrees"]?[loginName ?? ""]?.DeepClone() as JArray ?? new JArray();
            }
        }

        private Response GetTree(Request r)
        {
            if (_server.Data.UserOfToken(r.Token) == null)
            {
                return InvalidToken();
            }
            return Reply(1, "获取数据成功！", new JObject { ["result"] = TreeOf(r["loginName"]) });
        }

        private static IEnumerable<string> NodeIds(JArray tree)
        {
            foreach (JToken specialty in tree)
            {
                foreach (JToken course in specialty["courseInfo"] ?? new JArray())
                {
                    yield return (string)course["courseId"];
                    foreach (string id in ChapterIds(course["chapterInfo"]))
                    {
                        yield return id;
                    }
                }
            }
        }

        private static IEnumerable<string> ChapterIds(JToken chapters)
        {
            foreach (JToken chapter in chapters ?? new JArray())
            {
                yield return (string)chapter["id"];
                foreach (string id in ChapterIds(chapter["children"]))
                {
                    yield return id;
                }
            }
        }

        private Response UploadQuestion(Request r, string client)
        {
            if (_server.Data.UserOfToken(r.Token) == null)
            {
                return InvalidToken();
            }
            string loginName = r["loginName"];
            JObject question;
            try
            {
                question = JObject.Parse(r["questionJson"] ?? "");
            }
            catch (Exception)
            {
                return Reply(0, "试题格式错误");
            }
            if (string.IsNullOrEmpty((string)question["Title"]))
            {
                return Reply(0, "试题题干为空");
            }
            if (!NodeIds(TreeOf(loginName)).Contains((string)question["ItemTypeId"]))
            {
                return Reply(0, "试题所属的课程或章节不存在");
            }
            string questionId = Guid.NewGuid().ToString("N");
            _server.Data.Add("questions", new JObject
            {
                ["loginName"] = loginName,
                ["questionId"] = questionId,
                ["client"] = client,
                ["question"] = question
            });
            return Reply(1, "上传成功", new JObject { ["questionId"] = questionId });
        }

        private Response UploadFile(Request r)
        {
            if (_server.Data.UserOfToken(r.Token) == null)
            {
                return InvalidToken();
            }
            var file = r.Files.FirstOrDefault();
            if (file == null)
            {
                return Reply(0, "没有上传的文件");
            }
            string fileId = _server.Data.SaveFile(file.Item3);
            return Reply(1, "上传成功", new JObject
            {
                ["result"] = new JObject { ["fileName"] = file.Item2, ["size"] = file.Item3.Length, ["fileId"] = fileId }
            });
        }
    }
}
