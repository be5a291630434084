// Stand-in for the platform's web API: the scheduled-meeting routes 008's MeetingService calls (schedule, list, details, members, sign-in, conflicts, rooms, start, end).
namespace PlatformServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    public class RoutesMeeting : IRouteModule
    {
        private const string Meetings = "scheduledMeetings";
        private Server _server;

        public void Register(Server server)
        {
            _server = server;
            MapUser("third/meeting/scheduleMeeting.htm", Schedule);
            MapUser("third/meeting/getAllMeetingPage.htm", (r, u) => Reply(0, "", Page(MeetingsOf(u).Select(Details), r)));
            MapUser("third/meeting/getMeetingInfo.htm", (r, u) => WithMeeting(r, m => Reply(0, "", Details(m))));
            MapUser("third/meeting/getMeetingMembers.htm", (r, u) => WithMeeting(r, m => Reply(0, "", Page(Members(m), r))));
            MapUser("third/meeting/getSignUsers.htm", (r, u) => WithMeeting(r, m => Reply(0, "", Page(((JArray)m["signUsers"]).Select(s => s.DeepClone()), r))));
            MapUser("third/meeting/getConflictInfo.htm", Conflicts);
            MapUser("third/meeting/getMeetingRooms.htm", Rooms);
            MapUser("third/meeting/updateMeetingUsers.htm", (r, u) => WithMeeting(r, m =>
            {
                m["members"] = new JArray(Ids(r["userIds"]));
                return Reply(0, "");
            }));
            MapUser("third/meeting/startMeeting.htm", (r, u) => WithMeeting(r, m =>
            {
                m["status"] = 1;
                m["realStartTime"] = Now();
                return Reply(0, "");
            }));
            MapUser("third/meeting/endMeeting.htm", (r, u) => WithMeeting(r, m =>
            {
                m["status"] = 4;
                m["realEndTime"] = Now();
                return Reply(0, "");
            }));
            MapUser("third/meeting/enterMeeting.htm", (r, u) => WithMeeting(r, m =>
            {
                var signUsers = (JArray)m["signUsers"];
                if (!signUsers.Any(s => (string)s["userId"] == u))
                {
                    signUsers.Add(new JObject { ["userId"] = u, ["userName"] = NameOf(u), ["signTime"] = Now() });
                }
                return Reply(0, "");
            }));
        }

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

        private Response Schedule(Request r, string user)
        {
            JObject info;
            try
            {
                info = JObject.Parse(r["meetingInfo"] ?? "");
            }
            catch (Exception)
            {
                return Reply(1, "会议信息不完整");
            }
            if (string.IsNullOrEmpty((string)info["subject"]) || string.IsNullOrEmpty((string)info["meetingStartTime"]))
            {
                return Reply(1, "会议信息不完整");
            }
            string id = (string)info["meetingId"];
            JObject meeting = string.IsNullOrEmpty(id) ? null : _server.Data.Find(Meetings, "meetingId", id);
            if (meeting == null)
            {
                id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
                meeting = _server.Data.Add(Meetings, new JObject { ["meetingId"] = id, ["status"] = 2, ["signUsers"] = new JArray() });
            }
            foreach (var field in info.Properties().Where(p => p.Name != "meetingId" && p.Name != "status"))
            {
                meeting[field.Name] = field.Value.DeepClone();
            }
            meeting["members"] = meeting["members"] as JArray ?? new JArray();
            if (string.IsNullOrEmpty((string)meeting["creator"]))
            {
                meeting["creator"] = user;
            }
            if (string.IsNullOrEmpty((string)meeting["roomNo"]))
            {
                meeting["roomNo"] = (100000 + _server.Data.List(Meetings).Count).ToString(CultureInfo.InvariantCulture);
            }
            return Reply(0, "", id);
        }

        private IEnumerable<JObject> MeetingsOf(string user)
        {
            return _server.Data.List(Meetings).OfType<JObject>().Where(m =>
                (string)m["creator"] == user || (string)m["presenter"] == user
                || ((JArray)m["members"]).Any(id => (string)id == user));
        }

        private Response WithMeeting(Request r, Func<JObject, Response> handler)
        {
            JObject meeting = _server.Data.Find(Meetings, "meetingId", r["meetingId"]);
            return meeting == null ? Reply(1, "会议不存在") : handler(meeting);
        }

        private JObject Details(JObject meeting)
        {
            var details = (JObject)meeting.DeepClone();
            details.Remove("signUsers");
            details["members"] = new JArray(Members(meeting));
            details["memberCount"] = ((JArray)meeting["members"]).Count;
            details["presenterName"] = NameOf((string)meeting["presenter"]);
            details["creatorName"] = NameOf((string)meeting["creator"]);
            var leaders = meeting["signInLeader"] as JArray;
            details["signInLeader"] = new JArray((leaders ?? new JArray()).Select(id => Member((string)id)));
            return details;
        }

        private IEnumerable<JToken> Members(JObject meeting)
        {
            return ((JArray)meeting["members"]).Select(id => Member((string)id));
        }

        private JObject Member(string userId)
        {
            JObject account = _server.Data.Find("accounts", "userId", userId);
            return new JObject
            {
                ["userId"] = userId,
                ["userName"] = NameOf(userId),
                ["gender"] = account?["gender"],
                ["headUrl"] = account?["headUrl"]
            };
        }

        private string NameOf(string userId)
        {
            if (userId == null)
            {
                return null;
            }
            JObject account = _server.Data.Find("accounts", "userId", userId);
            return (string)account?["name"] ?? (string)account?["userName"] ?? userId;
        }

        private Response Conflicts(Request r, string user)
        {
            if (!DateTime.TryParse(r["startTime"], out DateTime start) || !DateTime.TryParse(r["endTime"], out DateTime end))
            {
                return Reply(1, "时间不正确");
            }
            var users = Ids(r["userIds"]);
            var rooms = Ids(r["roomIds"]);
            var result = new JArray();
            foreach (JObject m in _server.Data.List(Meetings).OfType<JObject>())
            {
                int status = (int?)m["status"] ?? 2;
                if ((string)m["meetingId"] == r["ignoreMeetingId"] || status == 3 || status == 4
                    || !DateTime.TryParse((string)m["meetingStartTime"], out DateTime mStart)
                    || !DateTime.TryParse((string)m["meetingEndTime"], out DateTime mEnd)
                    || mStart >= end || mEnd <= start)
                {
                    continue;
                }
                var placeIds = ((m["placeList"] as JArray) ?? new JArray()).Select(p => (string)p["roomId"]);
                foreach (string room in rooms.Intersect(placeIds))
                {
                    result.Add(Conflict(1, room, m));
                }
                var people = ((JArray)m["members"]).Select(id => (string)id).Concat(new[] { (string)m["presenter"] });
                foreach (string id in users.Intersect(people))
                {
                    result.Add(Conflict(2, id, m));
                }
            }
            return Reply(0, "", result);
        }

        private Response Rooms(Request r, string user)
        {
            if (!DateTime.TryParse(r["startTime"], out DateTime start) || !DateTime.TryParse(r["endTime"], out DateTime end))
            {
                return Reply(1, "时间不正确");
            }
            var rooms = new Dictionary<string, JObject>();
            foreach (JObject m in _server.Data.List(Meetings).OfType<JObject>())
            {
                int status = (int?)m["status"] ?? 2;
                bool busy = status != 3 && status != 4
                    && DateTime.TryParse((string)m["meetingStartTime"], out DateTime mStart)
                    && DateTime.TryParse((string)m["meetingEndTime"], out DateTime mEnd)
                    && mStart < end && mEnd > start;
                foreach (JObject place in ((m["placeList"] as JArray) ?? new JArray()).OfType<JObject>())
                {
                    string id = (string)place["roomId"];
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }
                    if (!rooms.TryGetValue(id, out JObject room))
                    {
                        room = (JObject)place.DeepClone();
                        room["hasConflict"] = 0;
                        rooms[id] = room;
                    }
                    if (busy)
                    {
                        room["hasConflict"] = 1;
                    }
                }
            }
            return Reply(0, "", new JArray(rooms.Values));
        }

        private static JObject Conflict(int type, string id, JObject meeting)
        {
            return new JObject
            {
                ["conflictType"] = type,
                ["conflictId"] = id,
                ["meetingId"] = meeting["meetingId"],
                ["subject"] = meeting["subject"],
                ["meetingStartTime"] = meeting["meetingStartTime"],
                ["meetingEndTime"] = meeting["meetingEndTime"]
            };
        }

        private static JObject Page(IEnumerable<JToken> items, Request r)
        {
            var all = items.ToList();
            int pageNumber = int.TryParse(r["pageNumber"], out int n) && n > 0 ? n : 0;
            int pageSize = int.TryParse(r["pageSize"], out int z) && z > 0 ? z : 20;
            return new JObject
            {
                ["content"] = new JArray(all.Skip(pageNumber * pageSize).Take(pageSize)),
                ["totalElements"] = all.Count,
                ["totalPages"] = (all.Count + pageSize - 1) / pageSize
            };
        }

        private static List<string> Ids(string text)
        {
            return (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
