// Stand-in for the platform's web API: the routes 021 WelriLix.Services calls after login or without a user (version/company code, login pictures, live meetings, school base data, project files, work plans); the login routes are in RoutesIdentification.
namespace PlatformServer
{
    using System;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    public class RoutesServices : IRouteModule
    {
        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            server.Map("third/version/getCurVersion.htm", Version);
            server.Map("third/pictureRotateAddress/findRotateByAddressNumber.htm", RotateImages);

            MapUser("third/live/getMettingRight.htm", GetMettingRight);
            MapUser("third/live/getMettingRight", GetMettingRight);
            MapUser("third/live/createMetting.htm", CreateMetting);
            MapUser("third/live/updateMetting.htm", UpdateMetting);
            MapUser("third/live/personInOrOutMetting.htm", PersonInOrOut);
            MapUser("third/live/updateMettingStatus.htm", UpdateMettingStatus);
            MapUser("third/live/getOneMetting.htm", GetOneMetting);
            MapUser("third/live/getALLMettingPage.htm", GetAllMettingPage);
            MapUser("third/live/updateMettingHost.htm", (r, u) => SetMettingFields(r, "presenter"));
            MapUser("third/live/updateMettingSpeaker.htm", (r, u) => SetMettingFields(r, "speaker", "nowStreamId"));
            MapUser("third/live/updateMettingSpkMode.htm", (r, u) => SetMettingFields(r, "spkMode"));
            MapUser("third/live/changeLiveStream.htm", (r, u) => SetMettingFields(r, "streamId"));

            MapUser("third/baseinterface/queryGradeInfo.htm", (r, u) => Reply(1, "", DataList("grades", g => true)));
            MapUser("third/baseinterface/queryOrgInfo.htm", (r, u) => Reply(1, "", DataList("organs", o => true)));
            MapUser("third/baseinterface/queryAdminClassInfo.htm", (r, u) => Reply(1, "", DataList("grades", g => Ids(r["gradeId"]).Contains((string)g["gradeId"] ?? (string)g["id"]))));
            MapUser("third/baseinterface/querySysStuByConditions.htm", QueryStudents);
            MapUser("third/msg/queryMessageMobileProjectFile", (r, u) => Reply(1, "", DataList("projectFiles", f => (string)f["projectId"] == r["projectId"])));

            MapUser("third/workLog/findWorkLogSet.htm", FindWorkLogSet);
            MapUser("third/workLog/checkUserIsReport.htm", (r, u) => Reply(1, "", (bool?)_server.Data.Find("accounts", "userName", u)?["isReport"] ?? false));
            MapUser("third/workLog/findListDateForPC.htm", FindListDate);
            MapUser("third/workLog/findJobRecordDetailByShowDate.htm", (r, u) => Reply(1, "", new JArray(WorkLogs(u, r["showDate"]).Select(w => w["detail"].DeepClone()))));
            MapUser("third/workLog/findTaskFromProject.htm", FindTaskFromProject);
            MapUser("third/workLog/addAndEditOnPlanByModel.htm", AddAndEditOnPlan);
            MapUser("third/workLog/createOrModifyPlan.htm", (r, u) => ReplacePlan(r, u, false));
            MapUser("third/workLog/commitSummery.htm", (r, u) => ReplacePlan(r, u, true));
            MapUser("third/workLog/deletePlanByInfo.htm", DeletePlan);
            MapUser("third/workLog/deleteDetailsById.htm", DeleteDetail);
        }

        /// <summary>A route for the logged-in user: a stale or unknown token gets 401 with the invalid-token status.</summary>
        private void MapUser(string path, Func<Request, string, Response> handler)
        {
            _server.Map(path, r =>
            {
                string user = _server.Data.UserOfToken(r.Token);
                return user == null
                    ? Response.Json(new JObject { ["status"] = 3001, ["message"] = "token已失效" }, 401)
                    : handler(r, user);
            });
        }

        private static Response Reply(int status, string message, JToken result = null)
        {
            return Response.Json(new JObject { ["status"] = status, ["message"] = message, ["result"] = result });
        }

        private Response Version(Request r)
        {
            JObject company = _server.Data.List("companyCodes").OfType<JObject>().FirstOrDefault();
            return company == null ? Reply(-1, "未配置单位") : Reply(0, "", company);
        }

        /// <summary>The pictures configured for a position number ("rotateImages" in the data file), at most total.</summary>
        private Response RotateImages(Request r)
        {
            int total = int.TryParse(r["total"], out int t) ? t : 1;
            lock (_server.Data.Data)
            {
                return Reply(0, "", new JArray(_server.Data.List("rotateImages").OfType<JObject>()
                    .Where(i => (string)i["number"] == r["number"]).Take(total).Select(i => i.DeepClone())));
            }
        }

        private Response GetMettingRight(Request r, string user)
        {
            JObject account = _server.Data.Find("accounts", "userName", user);
            bool allowed = account == null || (bool?)account["mettingRight"] != false;
            return Reply(0, "", allowed ? "1" : "0");
        }

        private JObject FindMetting(Request r)
        {
            string id = r["mettingId"];
            return id == null ? null : _server.Data.Find("meetings", "mettingId", id);
        }

        private static readonly string[] MettingFields = { "subject", "mettingStartTime", "mettingExpectedTime", "presenter", "creator", "groupId", "mettingStartTimeType", "groupType", "usersCount" };

        private Response CreateMetting(Request r, string user)
        {
            string id = r["mettingId"];
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(r["subject"]) || string.IsNullOrEmpty(r["groupId"]))
            {
                return Reply(1, "会议信息不完整");
            }
            if (FindMetting(r) != null)
            {
                return Reply(1, "会议已存在");
            }
            var metting = new JObject { ["mettingId"] = id, ["status"] = 2, ["memberList"] = new JArray() };
            foreach (string field in MettingFields)
            {
                metting[field] = r[field];
            }
            metting["creator"] = metting["creator"] ?? user;
            // The meeting's two RTMP streams (the presenter's and another speaker's), as the JSON text the client reads.
            metting["streams"] = new JArray(new[] { 1, 2 }.Select(n => new JObject
            {
                ["streamId"] = id + "_" + n,
                ["rtmpPushAddr"] = "rtmp://127.0.0.1/live/" + id + "_" + n,
                ["rtmpPullAddr"] = "rtmp://127.0.0.1/live/" + id + "_" + n
            })).ToString(Newtonsoft.Json.Formatting.None);
            _server.Data.Add("meetings", metting);
            return Reply(0, "", id);
        }

        private Response UpdateMetting(Request r, string user)
        {
            JObject metting = FindMetting(r);
            if (metting == null)
            {
                return Reply(1, "会议不存在");
            }
            lock (_server.Data.Data)
            {
                foreach (string field in MettingFields.Where(f => r[f] != null && f != "creator" && f != "groupId"))
                {
                    metting[field] = r[field];
                }
            }
            return Reply(0, "", true);
        }

        private Response PersonInOrOut(Request r, string user)
        {
            JObject metting = FindMetting(r);
            if (metting == null)
            {
                return Reply(1, "会议不存在");
            }
            string member = r["user"] ?? user;
            int client = int.TryParse(r["client"], out int c) ? c : 1;
            bool enter = r["status"] == "1";
            lock (_server.Data.Data)
            {
                var members = (JArray)metting["memberList"];
                JObject present = members.OfType<JObject>().FirstOrDefault(m => (string)m["id"] == member);
                if (!enter)
                {
                    present?.Remove();
                    return Reply(0, "", new JObject { ["isAllowEnter"] = true, ["client"] = client });
                }
                if (present != null && (int)present["client"] != client)
                {
                    return Reply(0, "您已在其他客户端参加会议", new JObject { ["isAllowEnter"] = false, ["client"] = present["client"] });
                }
                if (present == null)
                {
                    members.Add(new JObject { ["id"] = member, ["enterTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["client"] = client });
                }
                return Reply(0, "", new JObject { ["isAllowEnter"] = true, ["client"] = client });
            }
        }

        private Response UpdateMettingStatus(Request r, string user)
        {
            JObject metting = FindMetting(r);
            if (metting == null || !int.TryParse(r["status"], out int status) || status < 1 || status > 5)
            {
                return Reply(1, "会议不存在");
            }
            lock (_server.Data.Data)
            {
                // The update's codes (1 start, 2 end, 3 cancel, 4 pause, 5 continue) set the live's
                // meeting status (1 running, 3 cancelled, 4 ended); a paused live stays running.
                if (status <= 3)
                {
                    metting["status"] = new[] { 0, 1, 4, 3 }[status];
                }
                if (status == 1)
                {
                    metting["realStartTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                if (status == 2)
                {
                    metting["mettingEndTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return Reply(0, "", new JObject { ["content"] = metting.DeepClone() });
            }
        }

        private Response GetOneMetting(Request r, string user)
        {
            JObject metting = FindMetting(r);
            if (metting == null)
            {
                return Reply(1, "会议不存在");
            }
            lock (_server.Data.Data)
            {
                return Reply(0, "", new JObject { ["content"] = metting.DeepClone() });
            }
        }

        private Response GetAllMettingPage(Request r, string user)
        {
            var groups = (r["groups"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int status = int.TryParse(r["status"], out int s) ? s : 0;
            int pageNumber = int.TryParse(r["pageNumber"], out int n) ? n : 0;
            int pageSize = int.TryParse(r["pageSize"], out int z) && z > 0 ? z : 20;
            lock (_server.Data.Data)
            {
                var all = _server.Data.List("meetings").OfType<JObject>()
                    .Where(m => groups.Contains((string)m["groupId"]) && (status == 0 || (int)m["status"] == status))
                    .ToList();
                return Reply(0, "", new JObject
                {
                    ["totalPages"] = (all.Count + pageSize - 1) / pageSize,
                    ["totalElements"] = all.Count,
                    ["content"] = new JArray(all.Skip(pageNumber * pageSize).Take(pageSize).Select(m => m.DeepClone()))
                });
            }
        }

        /// <summary>Copies of the records of a data-file list that match.</summary>
        private JArray DataList(string name, Func<JObject, bool> match)
        {
            lock (_server.Data.Data)
            {
                return new JArray(_server.Data.List(name).OfType<JObject>().Where(match).Select(o => o.DeepClone()));
            }
        }

        /// <summary>Ids sent joined with "#$".</summary>
        private static string[] Ids(string joined)
        {
            return (joined ?? "").Split(new[] { "#$" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>A page of the students ("students" in the data file) of the grades and archive status asked for.</summary>
        private Response QueryStudents(Request r, string user)
        {
            string[] grades = Ids(r["gradeId"]);
            int pageNumber = int.TryParse(r["pageNumber"], out int n) ? n : 0;
            int pageSize = int.TryParse(r["pageSize"], out int z) && z > 0 ? z : 20;
            var all = DataList("students", st => grades.Contains((string)st["gradeId"]) && (r["archivesStatus"] == null || (string)st["archivesStatus"] == r["archivesStatus"]));
            int totalPages = (all.Count + pageSize - 1) / pageSize;
            return Reply(1, "", new JObject
            {
                ["totalPages"] = totalPages,
                ["totalElements"] = all.Count,
                ["lastPage"] = pageNumber >= totalPages - 1,
                ["content"] = new JArray(all.Skip(pageNumber * pageSize).Take(pageSize))
            });
        }

        private Response FindWorkLogSet(Request r, string user)
        {
            JToken rule = _server.Data.Data["workLogSet"];
            return rule == null ? Reply(0, "未设置工作日志规则") : Reply(1, "", rule);
        }

        /// <summary>The user's work-log records of one date (a record holds user, date, summary flag and the task detail).</summary>
        private System.Collections.Generic.List<JObject> WorkLogs(string user, string date)
        {
            lock (_server.Data.Data)
            {
                return _server.Data.List("workLogs").OfType<JObject>().Where(w => (string)w["user"] == user && (string)w["date"] == date).ToList();
            }
        }

        private int NextWorkLogId()
        {
            lock (_server.Data.Data)
            {
                return _server.Data.List("workLogs").OfType<JObject>().Select(w => (int)w["detail"]["Id"]).DefaultIfEmpty(0).Max() + 1;
            }
        }

        private Response FindListDate(Request r, string user)
        {
            var days = new JArray();
            for (int back = 6; back >= 0; back--)
            {
                DateTime day = DateTime.Today.AddDays(-back);
                string date = day.ToString("yyyy-MM-dd");
                var logs = WorkLogs(user, date);
                bool summarised = logs.Any(w => (bool)w["summary"]);
                days.Add(new JObject
                {
                    ["date"] = date,
                    ["alias"] = back == 0 ? "今天" : day.ToString("MM-dd"),
                    ["isToday"] = back == 0,
                    ["isPlan"] = logs.Count > 0,
                    ["isSummary"] = summarised,
                    ["summaryState"] = summarised ? 2 : logs.Count > 0 ? 1 : 0
                });
            }
            return Reply(1, "", days);
        }

        private Response FindTaskFromProject(Request r, string user)
        {
            lock (_server.Data.Data)
            {
                return Reply(1, "", new JArray(_server.Data.List("projectTasks").OfType<JObject>()
                    .Where(t => (string)t["user"] == user && (string)t["date"] == r["showDate"])
                    .Select(t => t["detail"].DeepClone())));
            }
        }

        private Response AddAndEditOnPlan(Request r, string user)
        {
            string date = r["showDate"];
            JObject detail = r["jsonStr"] == null ? null : JObject.Parse(r["jsonStr"]);
            if (string.IsNullOrEmpty(date) || detail == null)
            {
                return Reply(0, "参数错误");
            }
            int id = (int?)detail["Id"] ?? 0;
            JObject existing = id > 0 ? WorkLogs(user, date).FirstOrDefault(w => (int)w["detail"]["Id"] == id) : null;
            lock (_server.Data.Data)
            {
                if (existing != null)
                {
                    existing["detail"] = detail;
                    return Reply(1, "操作成功", id);
                }
                detail["Id"] = id = NextWorkLogId();
                _server.Data.Add("workLogs", new JObject { ["user"] = user, ["date"] = date, ["summary"] = false, ["detail"] = detail });
            }
            return Reply(1, "操作成功", id);
        }

        /// <summary>Replaces a date's records with the list sent: the plan, or (summary) the summarised tasks.</summary>
        private Response ReplacePlan(Request r, string user, bool summary)
        {
            string date = r["showDate"];
            JArray details = r["jsonStr"] == null ? null : JArray.Parse(r["jsonStr"]);
            if (string.IsNullOrEmpty(date) || details == null)
            {
                return Reply(0, "参数错误");
            }
            lock (_server.Data.Data)
            {
                WorkLogs(user, date).ForEach(w => w.Remove());
                foreach (JObject detail in details.OfType<JObject>().Where(d => (bool?)d["Del"] != true))
                {
                    if (((int?)detail["Id"] ?? 0) <= 0)
                    {
                        detail["Id"] = NextWorkLogId();
                    }
                    _server.Data.Add("workLogs", new JObject { ["user"] = user, ["date"] = date, ["summary"] = summary, ["summaryState"] = r["summaryState"], ["detail"] = detail });
                }
            }
            return Reply(1, "操作成功", true);
        }

        private Response DeletePlan(Request r, string user)
        {
            var logs = WorkLogs(user, r["showDate"]);
            lock (_server.Data.Data) { logs.ForEach(w => w.Remove()); }
            return logs.Count == 0 ? Reply(0, "计划不存在") : Reply(1, "操作成功", true);
        }

        private Response DeleteDetail(Request r, string user)
        {
            int id = int.TryParse(r["id"], out int i) ? i : 0;
            JObject log;
            lock (_server.Data.Data)
            {
                log = _server.Data.List("workLogs").OfType<JObject>().FirstOrDefault(w => (string)w["user"] == user && (int)w["detail"]["Id"] == id);
                log?.Remove();
            }
            return log == null ? Reply(0, "任务不存在") : Reply(1, "操作成功", true);
        }

        private Response SetMettingFields(Request r, params string[] fields)
        {
            JObject metting = FindMetting(r);
            if (metting == null)
            {
                return Reply(1, "会议不存在");
            }
            lock (_server.Data.Data)
            {
                foreach (string field in fields.Where(f => r[f] != null))
                {
                    metting[field] = r[field];
                }
            }
            return Reply(0, "", true);
        }
    }
}
