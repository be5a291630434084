/*
 * Reads and writes chat-group rows and group-member rows, opening a short-lived DbContext per call
 * and materialising each query before that context is disposed. Groups are soft-removed by setting
 * RemoveTag, which the parameterless readers filter out, while member rows are deleted outright.
 * Most writers replace rather than edit: they delete the rows matching a group name, or a Jid
 * within a group, then insert the given objects inside a transaction that is committed explicitly.
 * Bulk sync through UpdateGroups rebuilds both tables from incoming data and keeps vanished groups
 * as removed rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public static class GroupContext
    {
        public static IEnumerable<Group> GetGroups()
        {
            using (var context = new DbContext())
            {
                // ToList runs the query before its context is disposed. Groups flagged with
                // RemoveTag are left out.
                return context.Groups.Where(model => model.RemoveTag == false).ToList();
            }
        }

        public static IEnumerable<string> GetGroupIds()
        {
            using (var context = new DbContext())
            {
                // Also run at once. Yields only the names of groups that are not flagged as removed.
                return context.Groups.Where(model => model.RemoveTag == false).Select(model => model.GroupName).ToList();
            }
        }

        public static IEnumerable<Group> GetGroups(string type)
        {
            using (var context = new DbContext())
            {
                // Prefix match on GroupName with no RemoveTag filter, so removed groups whose
                // names start with type are returned too.
                return context.Groups.Where(model => model.GroupName.StartsWith(type)).ToList();
            }
        }

        public static IEnumerable<Member> GetGroupMembers()
        {
            using (var context = new DbContext())
            {
                // Returns every member row across all groups, unfiltered.
                return context.GroupMembers.ToList();
            }
        }

        public static IEnumerable<Member> GetGroupMembers(string groupName)
        {
            using (var context = new DbContext())
            {
                // Run at once like GetGroups, before the context is disposed.
                return context.GroupMembers.Where(member => member.GroupName == groupName).ToList();
            }
        }

        public static void RemoveGroupMemeber(string groupName, Member member)
        {
            using (var context = new DbContext())
            {
                // Matches on both group name and Jid, so the same Jid in other groups is kept; if
                // no row matches, nothing is deleted.
                context.GroupMembers.Where(m => m.GroupName == groupName && m.Jid == member.Jid).Delete();
            }
        }

        public static void UpdateSubject(string groupName, string subject)
        {
            using (var context = new DbContext())
            {
                // Set-based update run in the database: only Subject changes, and it applies
                // whether or not the group carries RemoveTag.
                context.Groups.Where(group => @group.GroupName == groupName).Set(group => @group.Subject, subject).Update();
            }
        }

        public static void RemoveGroup(string groupName)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // The group row stays but is flagged, so GetGroups and GetGroupIds stop
                    // returning it, while its member rows are deleted; both steps share one
                    // transaction.
                    context.Groups.Where(group => group.GroupName == groupName).Set(group => @group.RemoveTag, true).Update();
                    context.GroupMembers.Where(member => member.GroupName == groupName).Delete();

                    transaction.CommitTransaction();
                }
            }
        }

        public static void RemoveGroup(IEnumerable<string> groupNames)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // Contains on the name list lets the provider filter by the whole set in one
                    // statement per table rather than one per name.
                    context.Groups.Where(group => groupNames.Contains(group.GroupName)).Set(group => @group.RemoveTag, true).Update();
                    context.GroupMembers.Where(member => groupNames.Contains(member.GroupName)).Delete();

                    transaction.CommitTransaction();
                }
            }
        }

        public static void UpdateUserRole(IEnumerable<Member> members)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    foreach (var member in members)
                    {
                        // Delete then insert keeps at most one row per GroupName and Jid pair. If
                        // two input members share that pair, the second delete removes the first
                        // insert, so the last one wins.
                        context.GroupMembers.Where(mem => mem.GroupName == member.GroupName && mem.Jid == member.Jid).Delete();

                        context.Insert(member);
                    }

                    transaction.CommitTransaction();
                }
            }
        }

        public static void UpdateUserRole(Member member)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // Same replace step as the list overload, for a single member.
                    context.GroupMembers.Where(mem => mem.GroupName == member.GroupName && mem.Jid == member.Jid).Delete();

                    context.Insert(member);

                    transaction.CommitTransaction();
                }
            }
        }

        public static void InsertGroup(Group group)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // Delete-then-insert works as an upsert on GroupName: any earlier row, flagged
                    // as removed or not, is replaced by the given object, including its RemoveTag
                    // value.
                    context.Groups.Where(mem => mem.GroupName == group.GroupName).Delete();

                    context.Insert(group);

                    transaction.CommitTransaction();
                }
            }
        }

        public static void UpdateGroup(Group group, IEnumerable<Member> members)
        {
            try
            {
                using (var context = new DbContext())
                {
                    using (var transaction = context.BeginTransaction(true))
                    {
                        // Replaces the group row and that group's full member list in one
                        // transaction; only the members passed in remain, so an empty list leaves
                        // the group without members.
                        context.Groups.Where(mem => mem.GroupName == group.GroupName).Delete();

                        context.Insert(group);

                        context.GroupMembers.Where(member => member.GroupName == group.GroupName).Delete();

                        foreach (var mem in members)
                        {
                            context.Insert(mem);
                        }

                        transaction.CommitTransaction();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        public static void UpdateGroups(IEnumerable<JsonUserGroup> groups)
        {
            using (var context = new DbContext())
            {
                // Flatten every incoming group's lists into two collections, skipping null entries
                // and null lists.
                var allGroup = new List<Group>();
                var allMember = new List<Member>();
                foreach (var group in groups)
                {
                    if (group == null)
                    {
                        continue;
                    }

                    if (group.LstMember != null)
                    {
                        allMember.AddRange(group.LstMember);
                    }

                    if (group.LstGroup != null)
                    {
                        allGroup.AddRange(group.LstGroup);
                    }
                }

                using (var transaction = context.BeginTransaction(true))
                {
                    // The member table is cleared wholesale and refilled in its own transaction,
                    // which commits before the groups are touched.
                    context.GroupMembers.Delete();

                    foreach (var member in allMember)
                    {
                        context.Insert(member);
                    }
                    transaction.CommitTransaction();
                }

                // Snapshot of the current groups, taken before the delete so that names missing
                // from the incoming data can be restored afterwards.
                var existGroups = context.Groups.ToList();
                using (var transaction = context.BeginTransaction(true))
                {
                    context.Groups.Delete();

                    foreach (var group in allGroup)
                    {
                        // Strike each incoming name from the snapshot. Example: existing A and B,
                        // incoming A and C; A and C are inserted, and B is left over.
                        existGroups.RemoveAll(m => m.GroupName == group.GroupName);

                        context.Insert(group);
                    }

                    if (existGroups.Any())
                    {
                        foreach (var group in existGroups)
                        {
                            // Leftover groups such as B are reinserted with RemoveTag set, so they
                            // survive as removed rows rather than vanishing.
                            group.RemoveTag = true;
                            context.Insert(group);
                        }
                    }

                    transaction.CommitTransaction();
                }
            }
        }

        public static void UpdateGroups(IEnumerable<KeyValuePair<Group, IEnumerable<Member>>> groups)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    foreach (var group in groups)
                    {
                        var g = group.Key;
                        var members = group.Value;
                        // Each pair replaces its group row and that group's members, with all
                        // pairs inside one transaction; a name repeated in a later pair overrides
                        // the earlier one.
                        context.Groups.Where(mem => mem.GroupName == g.GroupName).Delete();
                        context.Insert(g);

                        context.GroupMembers.Where(member => member.GroupName == g.GroupName).Delete();

                        foreach (var mem in members)
                        {
                            context.Insert(mem);
                        }
                    }

                    transaction.CommitTransaction();
                }
            }
        }
    }
}
