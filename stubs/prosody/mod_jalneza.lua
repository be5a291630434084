-- Stand-in for the IM server's own IQs (com:jalneza:*), as a prosody module: groups (told to their members as room presences), organisation, user data, each user's presence to the others online, offline messages, chat history, receipts and revokes.
--
-- Users are prosody's own accounts on this host; their profiles, the organisation tree, the
-- initial data and the starting groups come from a JSON data file read at load time
-- (jalneza_data_file, default jalneza-data.json beside this file). Groups, profiles and files
-- change through the IQs; messages are kept in memory as they pass.
-- Every request is a <req/> child of an IQ sent to the service JID (e.g. admin@host); the reply
-- is a result IQ with the same id whose <req/> holds <code/> and <resp/> (JSON text).

local st = require "util.stanza";
local json = require "util.json";
local array = require "util.array";
local jid_split = require "util.jid".split;
local uuid = require "util.uuid".generate;
local time_now = require "util.time".now;
local usermanager = require "core.usermanager";

local host = module.host;
local bare_sessions = prosody.bare_sessions;
local service_user = module:get_option_string("jalneza_service_user", "admin");
local muc_host = module:get_option_string("jalneza_muc_host", "conference." .. host);
local broadcast_host = module:get_option_string("jalneza_broadcast_host", "ynbroadcast." .. host);
local data_file = module:get_option_string("jalneza_data_file", module:get_directory() .. "/jalneza-data.json");

local function list(v)
	if type(v) == "table" and v ~= json.null then return v; end
	return {};
end

local function str(v)
	if type(v) == "string" then return v; end
	if type(v) == "number" then return tostring(v); end
	return nil;
end

local function now_ms()
	return math.floor(time_now() * 1000);
end

local function stamp()
	return os.date("%Y-%m-%d %H:%M:%S");
end

-- The data file
local data = {};
do
	local f = io.open(data_file, "r");
	if f then
		local text = f:read("*a");
		f:close();
		local parsed, err = json.decode(text);
		if type(parsed) == "table" then
			data = parsed;
		else
			module:log("error", "Cannot read %s: %s", data_file, tostring(err));
		end
	else
		module:log("warn", "No data file at %s; starting without organisation data", data_file);
	end
end

local initial = list(data.initialData);
local orgs = list(data.orgList);
local rels = list(data.relList);
local profiles = {}; -- userNo -> profile fields (userName, signature, ...)
for _, p in ipairs(list(data.userList)) do
	if str(p.userNo) then profiles[p.userNo] = p; end
end
local groups = {}; -- groupName -> group, with members: userNo -> role (10 creator, 20 admin, 50 member)
for _, g in ipairs(list(data.roomList)) do
	if str(g.groupName) then
		g.groupType = tonumber(g.groupType) or 1;
		g.members = {};
		groups[g.groupName] = g;
	end
end
for _, m in ipairs(list(data.memberList)) do
	local g = groups[m.groupName];
	if g and str(m.userNo) then g.members[m.userNo] = tonumber(m.role) or 50; end
end
local files = list(data.fileList);
local history = {}; -- every kept message, oldest first
local offline = {}; -- userNo -> messages waiting for the offline-messages IQ
local last_group = 0;

local function is_user(user_no)
	return user_no and usermanager.user_exists(user_no, host);
end

local function user_json(user_no)
	local u = {};
	for k, v in pairs(profiles[user_no] or {}) do u[k] = v; end
	u.userNo = user_no;
	u.userName = str(u.userName) or user_no;
	u.loginName = str(u.loginName) or user_no;
	u.signature = str(u.signature) or "";
	u.userType = tonumber(u.userType) or 0;
	u.removeTag = tonumber(u.removeTag) or 0;
	u.createTime = tonumber(u.createTime) or 0;
	u.modifyTime = tonumber(u.modifyTime) or 0;
	u.password = nil;
	return u;
end

local function all_users()
	local users = array();
	for user_no in usermanager.users(host) do users:push(user_no); end
	users:sort();
	return users;
end

-- Sends a copy of stanza to every available session of user_no; false when none is online.
local function deliver(user_no, stanza)
	local user = bare_sessions[user_no .. "@" .. host];
	local sent = false;
	if user then
		for _, session in pairs(user.sessions) do
			if session.presence then
				local copy = st.clone(stanza);
				copy.attr.to = session.full_jid;
				session.send(copy);
				sent = true;
			end
		end
	end
	return sent;
end

local function keep_offline(user_no, record)
	offline[user_no] = offline[user_no] or {};
	table.insert(offline[user_no], record);
end

-- Pushes the orgUpdate notice to everyone online, after organisation or user data changed.
local function notice_org_update()
	for bare in pairs(bare_sessions) do
		local node, node_host = jid_split(bare);
		if node and node_host == host then
			deliver(node, st.iq({ type = "result", id = uuid(), from = host })
				:tag("notice", { xmlns = "com:jalneza:notice" }):text_tag("type", "orgUpdate"));
		end
	end
end

---------------------------------------------------------------------------------------------
-- Groups (com:jalneza:group), action numbers as the client sends them

local function group_json(list_of_groups)
	local rooms, members = array(), array();
	for _, g in ipairs(list_of_groups) do
		rooms:push({ groupName = g.groupName, naturalName = str(g.naturalName) or g.groupName,
			subject = str(g.subject) or "", desc = str(g.desc) or "", maxUsers = tonumber(g.maxUsers) or 0,
			createTime = str(g.createTime) or "" });
		local names = array();
		for user_no in pairs(g.members) do names:push(user_no); end
		for _, user_no in ipairs(names:sort()) do
			members:push({ groupName = g.groupName, jid = user_no .. "@" .. host, role = g.members[user_no] });
		end
	end
	return json.encode({ roomList = rooms, userList = members });
end

local function groups_of(user, group_type)
	local found = array();
	for _, g in pairs(groups) do
		if g.members[user] and g.groupType == group_type then found:push(g); end
	end
	table.sort(found, function (a, b) return a.groupName < b.groupName; end);
	return found;
end

local function new_group_name(group_type)
	local prefix = group_type == 2 and "dis_" or "group_";
	repeat
		last_group = last_group + 1;
	until not groups[prefix .. last_group];
	return prefix .. last_group;
end

-- Tells the members (or only those in `to`) of a member's change as the room's presence from
-- group@<muc host>/<memberNo>, which the client reads: role none removes the member (the group, for
-- the member itself), participant makes a plain member, moderator with owner an admin.
local function tell(g, member, role, affiliation, to)
	local presence = st.presence({ from = g.groupName .. "@" .. muc_host .. "/" .. member,
			type = role == "none" and "unavailable" or nil })
		:tag("x", { xmlns = "http://jabber.org/protocol/muc#user" })
			:tag("item", { jid = member .. "@" .. host, role = role, affiliation = affiliation or "none" }):up():up();
	for user_no in pairs(to or g.members) do deliver(user_no, presence); end
end

local group_actions = {};

group_actions["0"] = function (user) return 200, group_json(groups_of(user, 1)); end -- Get
group_actions["12"] = function (user) return 200, group_json(groups_of(user, 2)); end -- GetDiscuss
group_actions["14"] = function (user) return 200, group_json(groups_of(user, 3)); end -- project groups

group_actions["13"] = function (_, p) -- GetGroupDiscuss: one group with its members
	local g = groups[p.groupName];
	if not g then return 404; end
	return 200, group_json({ g });
end

group_actions["1"] = function (user, p) -- CreateGroup
	local group_type = tonumber(p.GroupType) or 1;
	local name = str(p.GroupName);
	if not name or name == "" then name = new_group_name(group_type); end
	if groups[name] then return 409; end
	local g = { groupName = name, naturalName = str(p.NaturalName) or name, subject = str(p.Subject) or "",
		desc = str(p.Desc) or "", groupType = group_type, createTime = stamp(), members = { [user] = 10 },
		maxUsers = tonumber(group_type == 2 and initial.DisgroupMaxUserCount or initial.GroupMaxUserCount) or 0 };
	for _, member in ipairs(list(p.MemberList)) do -- each told, as of an add: its program fetches the group
		if member ~= user then g.members[member] = 50; tell(g, member, "participant", "member", { [member] = true }); end
	end
	groups[name] = g;
	return 200, json.encode({ groupName = name });
end

group_actions["2"] = function (user, p) -- AddUser
	local g = groups[p.groupName];
	if not g then return 404; end
	if not g.members[user] then return 604; end
	for _, member in ipairs(list(p.memberList)) do
		if not g.members[member] then
			g.members[member] = 50;
			tell(g, member, "participant", "member");
		end
	end
	return 200, group_json({ g });
end

group_actions["3"] = function (user, p) -- DeleteUser (kick out)
	local g = groups[p.groupName];
	if not g then return 404; end
	if (g.members[user] or 50) > 20 then return 604; end
	for _, member in ipairs(list(p.memberList)) do
		if g.members[member] and g.members[member] ~= 10 then
			tell(g, member, "none");
			g.members[member] = nil;
		end
	end
	return 200, json.encode({ groupName = g.groupName });
end

group_actions["4"] = function (user, p) -- Exit
	local g = groups[p.groupName];
	if not g or not g.members[user] then return 404; end
	tell(g, user, "none");
	g.members[user] = nil;
	if next(g.members) == nil then groups[g.groupName] = nil; end
	return 200, json.encode({ groupName = g.groupName });
end

group_actions["5"] = function (user, p) -- Dismiss
	local g = groups[p.groupName];
	if not g then return 404; end
	if g.members[user] ~= 10 then return 604; end
	groups[g.groupName] = nil;
	for member in pairs(g.members) do tell(g, member, "none", nil, { [member] = true }); end
	for i = #files, 1, -1 do
		if files[i].GroupNo == g.groupName then table.remove(files, i); end
	end
	return 200, json.encode({ groupName = g.groupName });
end

group_actions["6"] = function (user, p) -- Update (subject): the client shows it as the name too
	local g = groups[p.groupName];
	if not g then return 404; end
	if not g.members[user] then return 604; end
	g.subject = str(p.subject) or g.subject;
	g.naturalName = g.subject;
	local subject = st.message({ type = "groupchat", id = uuid(), from = g.groupName .. "@" .. muc_host .. "/" .. user })
		:text_tag("subject", g.subject);
	for member in pairs(g.members) do deliver(member, subject); end
	return 200, json.encode({ groupName = g.groupName, subject = g.subject });
end

group_actions["7"] = function (user, p) -- SetAdmin: IsAdmin "1" sets, "0" takes back
	local g = groups[p.GroupName];
	if not g then return 404; end
	if g.members[user] ~= 10 then return 604; end
	if not g.members[p.UserNo] or g.members[p.UserNo] == 10 then return 404; end
	g.members[p.UserNo] = p.IsAdmin == "1" and 20 or 50;
	if p.IsAdmin == "1" then tell(g, p.UserNo, "moderator", "owner"); else tell(g, p.UserNo, "participant", "member"); end
	return 200, json.encode({ groupName = g.groupName });
end

-- OverAdmin and OverCreater: UserNo hands its role to OverUserNo and becomes a member.
local function hand_over(role)
	return function (user, p)
		local g = groups[p.GroupName];
		if not g then return 404; end
		if user ~= p.UserNo or g.members[user] ~= role or not g.members[p.OverUserNo] then return 604; end
		g.members[p.OverUserNo] = role;
		g.members[user] = 50;
		tell(g, p.OverUserNo, "moderator", "owner");
		tell(g, user, "participant", "member");
		return 200, json.encode({ groupName = g.groupName });
	end
end
group_actions["8"] = hand_over(20);
group_actions["9"] = hand_over(10);

group_actions["10"] = function (_, p) -- GetGroupFileList
	local found = array();
	for _, f in ipairs(files) do
		if f.GroupNo == p.groupName then found:push(f); end
	end
	return 200, json.encode({ LstFile = found });
end

group_actions["11"] = function (_, p) -- DeleteGroupFile
	for i, f in ipairs(files) do
		if f.Id == p.fileId or f.FileId == p.fileId then
			table.remove(files, i);
			return 200, "{}";
		end
	end
	return 404;
end

group_actions["15"] = function (user, p) -- AddGroupFile
	local g = groups[p.GroupNo];
	if not g then return 404; end
	if not g.members[user] then return 604; end
	local f = {};
	for k, v in pairs(p) do f[k] = v; end
	if not str(f.Id) or f.Id == "" then f.Id = uuid(); end
	if not str(f.UserNo) or f.UserNo == "" then f.UserNo = user; end
	if (tonumber(f.UploadTime) or 0) == 0 then f.UploadTime = now_ms(); end
	table.insert(files, f);
	return 200, json.encode(f);
end

---------------------------------------------------------------------------------------------
-- Organisation, users, initial data

local function org_json(p)
	local since = tonumber(p.servertime) or 0;
	local org_list, user_list, rel_list = array(), array(), array();
	for _, o in ipairs(orgs) do
		if (tonumber(o.ModifyTime) or 0) > since or since == 0 then org_list:push(o); end
	end
	for _, user_no in ipairs(all_users()) do
		local u = user_json(user_no);
		if u.modifyTime > since or since == 0 then user_list:push(u); end
	end
	for _, r in ipairs(rels) do
		if (tonumber(r.modifyTime) or 0) > since or since == 0 then rel_list:push(r); end
	end
	return json.encode({ orgList = org_list, userList = user_list, relList = rel_list, servertime = tostring(now_ms()) });
end

local function org_name(org_no)
	for _, o in ipairs(orgs) do
		if o.OrgNo == org_no then return o.OrgName; end
	end
end

-- The users a request names: userNoList (by account, or by loginName when isUserNo is false).
local function named_users(p)
	local names = list(p.userNoList);
	if #names == 0 then return all_users(); end
	local found = array();
	for _, name in ipairs(names) do
		if is_user(name) then
			found:push(name);
		elseif p.isUserNo == false then
			for user_no, profile in pairs(profiles) do
				if profile.loginName == name and is_user(user_no) then found:push(user_no); end
			end
		end
	end
	return found;
end

local show_state = { chat = 0, away = 1, xa = 1, dnd = 2 }; -- UserState: Online, Leaveing, Busy

local function status_json(p)
	local statuses = array();
	for _, user_no in ipairs(named_users(p)) do
		local resources = array();
		local user = bare_sessions[user_no .. "@" .. host];
		for _, session in pairs(user and user.sessions or {}) do
			if session.presence then
				resources:push({ Resource = session.resource,
					UserState = show_state[session.presence:get_child_text("show") or "chat"] or 0,
					UserStatus = session.presence:get_child_text("status") });
			end
		end
		statuses:push({ UserNo = user_no, LstResources = resources });
	end
	return json.encode({ LstStatus = statuses });
end

local function relation_json(p)
	local wanted = {};
	for _, user_no in ipairs(named_users(p)) do wanted[user_no] = true; end
	local found = array();
	for _, r in ipairs(rels) do
		if wanted[r.userNo] then
			local copy = {};
			for k, v in pairs(r) do copy[k] = v; end
			copy.orgName = org_name(r.orgNo);
			found:push(copy);
		end
	end
	return json.encode(found);
end

local function update_userinfo(user, p, _, origin)
	if str(p.password) then
		-- prosody closes the user's other sessions on a password change, not the asking one
		local ok, err = usermanager.set_password(user, p.password, host, origin.resource);
		if not ok then
			module:log("warn", "Password of %s not changed: %s", user, tostring(err));
			return 500;
		end
	end
	if str(p.signature) then
		profiles[user] = profiles[user] or { userNo = user };
		profiles[user].signature = p.signature;
		profiles[user].modifyTime = now_ms();
		notice_org_update();
	end
	return 200;
end

---------------------------------------------------------------------------------------------
-- Messages: receipts, history, offline store, group and broadcast delivery, revoke

local function history_json(m)
	return { msgId = m.msgId, from = m.from, to = m.to, chatType = m.chatType, type = m.type,
		body = m.body, subject = m.subject, sendTime = m.sendTime, isRevoke = m.revoked or false };
end

local function offline_json(m, recipient)
	return { sendTime = m.sendTime, type = m.type, from = m.from, body = m.body, subject = m.subject,
		recipient = recipient };
end

local function can_see(user, m)
	if m.chatType == 1 then return m.from == user or m.to == user; end
	if m.chatType == 2 then return groups[m.to] and groups[m.to].members[user] ~= nil; end
	return m.from == user or (m.recipients and m.recipients[user]);
end

-- {chatType, chatId, msgCount, sendTime}: msgCount > 0 reads back from sendTime (or the newest),
-- msgCount < 0 reads forward from it; oldest first either way.
local function chat_history(user, p)
	local chat_type, chat_id = tonumber(p.chatType), str(p.chatId);
	local count, from_time = tonumber(p.msgCount) or 20, str(p.sendTime) or "";
	local match = array();
	for _, m in ipairs(history) do
		if m.chatType == chat_type and can_see(user, m)
			and (chat_type == 3 or m.to == chat_id or (chat_type == 1 and m.from == chat_id and m.to == user))
			and (from_time == "" or (count > 0 and m.sendTime < from_time) or (count < 0 and m.sendTime > from_time)) then
			match:push(m);
		end
	end
	local first, last = 1, #match;
	if count > 0 then first = math.max(1, #match - count + 1); else last = math.min(#match, -count); end
	local found = array();
	for i = first, last do found:push(history_json(match[i])); end
	return json.encode(found);
end

-- The user's conversations, each with its newest message.
local function chat_list(user)
	local newest, order = {}, array();
	for _, m in ipairs(history) do
		if can_see(user, m) then
			local chat_id = m.chatType == 1 and (m.from == user and m.to or m.from) or m.chatType == 2 and m.to or "headline";
			local key = m.chatType .. ":" .. chat_id;
			if not newest[key] then order:push(key); end
			newest[key] = { chatId = chat_id, chatType = m.chatType, msgId = m.msgId, from = m.from,
				body = m.body, sendTime = m.sendTime };
		end
	end
	local found = array();
	for _, key in ipairs(order) do found:push(newest[key]); end
	return json.encode(found);
end

local function messages_by_id(user, p)
	local wanted = {};
	for id in (str(p.unreadMsgIds) or ""):gmatch("[^,%s]+") do wanted[id] = true; end
	local found = array();
	for _, m in ipairs(history) do
		if wanted[m.msgId] and can_see(user, m) then found:push(history_json(m)); end
	end
	return json.encode(found);
end

-- {chatId, msgId, chatType (the message type's number), sendTime}: marks the sender's message
-- revoked and passes an unmark on to the other side (to every member of a group, the sender too).
local function revoke(user, p, origin)
	local kept;
	for _, m in ipairs(history) do
		if m.msgId == p.msgId then kept = m; end
	end
	if not kept then return 404; end
	if kept.from ~= user then return 604; end
	kept.revoked = true;
	local group = kept.chatType == 2;
	local unmark = st.message({ type = group and "groupchat" or "chat", id = uuid(),
			from = group and (kept.to .. "@" .. muc_host .. "/" .. user) or origin.full_jid })
		:tag("unmark", { xmlns = "com:jalneza:chathistory" })
			:text_tag("chatId", group and kept.to or user)
			:text_tag("msgId", kept.msgId)
			:text_tag("chatType", str(p.chatType) or (group and "2" or "1"))
			:text_tag("sendTime", kept.sendTime):up();
	if group then
		for member in pairs(groups[kept.to] and groups[kept.to].members or {}) do
			deliver(member, unmark);
		end
	else
		unmark.attr.to = kept.to .. "@" .. host;
		module:send(unmark);
	end
	return 200, "{}";
end

local history_actions = {
	["1"] = function (user) return 200, chat_list(user); end,
	["2"] = function (user, p) return 200, chat_history(user, p); end,
	["3"] = function (user, p) return 200, messages_by_id(user, p); end,
	["5"] = revoke,
};

-- The users a broadcast names: userList and the users related to each org in orgList.
local function broadcast_recipients(recipient)
	local targets = {};
	local lists = type(recipient) == "table" and recipient or {};
	for _, user_no in ipairs(list(lists.userList)) do targets[user_no] = true; end
	for _, org_no in ipairs(list(lists.orgList)) do
		for _, r in ipairs(rels) do
			if r.orgNo == org_no then targets[r.userNo] = true; end
		end
	end
	return targets;
end

local function on_message(event)
	local origin, stanza = event.origin, event.stanza;
	if origin.type ~= "c2s" then return; end
	local node, to_host = jid_split(stanza.attr.to);
	local user = origin.username;

	if node == service_user and to_host == host then
		-- A read receipt: the message leaves the offline store and the user's other resources hear of it.
		local received = stanza:get_child("received", "urn:xmpp:receipts");
		if received then
			local queue = offline[user] or {};
			for i = #queue, 1, -1 do
				if queue[i].msgId == received.attr.id then table.remove(queue, i); end
			end
			for _, session in pairs(bare_sessions[user .. "@" .. host] and bare_sessions[user .. "@" .. host].sessions or {}) do
				if session ~= origin and session.presence then
					session.send(st.message({ type = stanza.attr.type, to = session.full_jid, from = origin.full_jid, id = stanza.attr.id })
						:add_child(st.clone(received)));
				end
			end
		end
		return true;
	end

	local body = stanza:get_child_text("body");
	if not body or stanza.attr.type == "error" then return; end
	local send_time = stamp();
	stanza:remove_children("sendTime");
	stanza:text_tag("sendTime", send_time);
	origin.send(st.iq({ type = "result", id = uuid(), to = origin.full_jid, from = host })
		:tag("req", { xmlns = "com:jalneza:receipt" })
			:text_tag("id", stanza.attr.id or "")
			:text_tag("sendTime", send_time));

	local m = { msgId = stanza.attr.id, from = user, to = node, type = stanza.attr.type or "normal", body = body,
		subject = stanza:get_child_text("subject"), sendTime = send_time };
	local save_way = stanza:get_child_text("msgSaveWay", "com:jalneza:msgSaveWay");

	if to_host == broadcast_host then
		local recipient = stanza:get_child_text("recipient", "com:jalneza:broadcast");
		m.chatType, m.recipients = 3, broadcast_recipients(recipient and json.decode(recipient));
		table.insert(history, m);
		for target in pairs(m.recipients) do
			if target ~= user and not deliver(target, stanza) then
				keep_offline(target, { msgId = m.msgId, json = offline_json(m, target) });
			end
		end
		return true;
	elseif to_host == muc_host and groups[node] then
		m.chatType = 2;
		table.insert(history, m);
		local from_room = st.clone(stanza);
		from_room.attr.from = node .. "@" .. muc_host .. "/" .. user;
		for member in pairs(groups[node].members) do
			if not deliver(member, from_room) and member ~= user then
				keep_offline(member, { msgId = m.msgId, json = offline_json(m, node) });
			end
		end
		return true;
	elseif to_host == host and node and save_way ~= "0" then
		m.chatType = 1;
		table.insert(history, m);
	end
end
module:hook("pre-message/bare", on_message, 10);
module:hook("pre-message/full", on_message, 10);

-- A chat message for a user with no resource online waits for the offline-messages IQ.
module:hook("message/offline/handle", function (event)
	local stanza = event.stanza;
	local body = stanza:get_child_text("body");
	if not body then return; end
	local from = jid_split(stanza.attr.from);
	keep_offline(event.username, { msgId = stanza.attr.id, json = offline_json({
		sendTime = stanza:get_child_text("sendTime") or stamp(), type = stanza.attr.type or "normal", from = from,
		body = body, subject = stanza:get_child_text("subject") }, event.username) });
	return true;
end, 10);

local function offline_messages(user, p)
	local queue = offline[user] or {};
	local total = #queue;
	local taken = array();
	for _ = 1, math.min(total, tonumber(p.messageNum) or total) do
		taken:push(table.remove(queue, 1).json);
	end
	return 200, json.encode({ messageList = taken, total = tostring(total) });
end

-- A user's own available or unavailable presence (sent with no `to`; prosody makes one when a
-- connection closes) goes, from the user's full JID, to the other users online on the host, as the
-- IM server shows each user's presence to the others in the organisation.
module:hook("pre-presence/bare", function (event)
	local origin, stanza = event.origin, event.stanza;
	if origin.type ~= "c2s" or not event.to_self or (stanza.attr.type and stanza.attr.type ~= "unavailable") then return; end
	local copy = st.clone(stanza);
	copy.attr.from = origin.full_jid;
	for bare in pairs(bare_sessions) do
		local node, node_host = jid_split(bare);
		if node and node_host == host and node ~= origin.username then deliver(node, copy); end
	end
end, 10);

---------------------------------------------------------------------------------------------
-- IQ dispatch

local handlers = {
	["com:jalneza:group"] = function (user, p, action) local f = group_actions[action]; if f then return f(user, p); end return 400; end,
	["com:jalneza:organization"] = function (_, p) return 200, org_json(p); end,
	["com:jalneza:userinitialdata"] = function () return 200, json.encode(initial); end,
	["com:jalneza:offlinemessage"] = offline_messages,
	["com:jalneza:userinfo"] = function (_, p)
		local found = array();
		for _, user_no in ipairs(named_users(p)) do found:push(user_json(user_no)); end
		return 200, json.encode(found);
	end,
	["com:jalneza:updateuserinfo"] = update_userinfo,
	["com:jalneza:userstatus"] = function (_, p) return 200, status_json(p); end,
	["com:jalneza:getrel"] = function (_, p) return 200, relation_json(p); end,
	["com:jalneza:chathistory"] = function (user, p, action, origin)
		local f = history_actions[action]; if f then return f(user, p, origin); end return 400;
	end,
};

for xmlns, handler in pairs(handlers) do
	local function on_iq(event)
		local origin, stanza = event.origin, event.stanza;
		local req = stanza.tags[1];
		local params = req:get_child_text("params");
		local p = params and params:match("%S") and json.decode(params);
		local ok, code, resp = pcall(handler, origin.username, type(p) == "table" and p or {}, req:get_child_text("action"), origin);
		if not ok then
			module:log("error", "%s: %s", xmlns, tostring(code));
			code, resp = 500, nil;
		end
		origin.send(st.reply(stanza):tag("req", { xmlns = xmlns })
			:text_tag("code", tostring(code)):text_tag("resp", resp or "{}"));
		return true;
	end
	for _, kind in ipairs({ "bare", "host" }) do
		module:hook("iq-get/" .. kind .. "/" .. xmlns .. ":req", on_iq);
		module:hook("iq-set/" .. kind .. "/" .. xmlns .. ":req", on_iq);
	end
end
