/*
 * Reads and writes group rows and group-member rows, opening a fresh DbContext in each method and
 * disposing it before returning. Groups are soft-removed by setting RemoveTag, while member rows
 * are physically deleted. Multi-step writes run inside one transaction, and replacements are done
 * as delete-then-insert keyed on GroupName, or on GroupName plus Jid for members, rather than as
 * in-place updates.
 */
using LinqToDB;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public static class GroupContext
    {
        /// <summary>
        /// Leaves out groups whose RemoveTag is set, such as those flagged by RemoveGroup.
        /// </summary>
        public static IEnumerable<Group> GetGroups()
        {
            using (var context = new DbContext())
            {
                // ToList runs the query while the connection is open, so the returned list stays
                // usable after the context is disposed.
                return (from model in context.Groups
                       where model.RemoveTag == false
                       select model).ToList();
            }
        }

        /// <summary>
        /// Matches on a GroupName prefix and, unlike the parameterless overload, applies no
        /// RemoveTag filter.
        /// </summary>
        public static IEnumerable<Group> GetGroups(string type)
        {
            using (var context = new DbContext())
            {
                return (from model in context.Groups
                       where model.GroupName.StartsWith(type)
                    select model).ToList();
            }
        }

        public static IEnumerable<Member> GetGroupMembers()
        {
            using (var context = new DbContext())
            {
                return context.GroupMembers.ToList();
            }
        }

        public static IEnumerable<Member> GetGroupMembers(string groupName)
        {
            using (var context = new DbContext())
            {
                return (from member in context.GroupMembers
                    where member.GroupName == groupName
                    select member).ToList();
            }
        }

        /// <summary>
        /// Only member.Jid is read; the group comes from the groupName argument. Delete sends one
        /// DELETE statement, and nothing happens when no row matches.
        /// </summary>
        public static void RemoveGroupMemeber(string groupName, Member member)
        {
            using (var context = new DbContext())
            {
                (from m in context.GroupMembers
                    where m.GroupName == groupName && m.Jid == member.Jid select m).Delete();
            }
        }

        /// <summary>
        /// A single UPDATE on matching rows; no row is created for an unknown group.
        /// </summary>
        public static void UpdateSubject(string groupName, string subject)
        {
            using (var context = new DbContext())
            {
                (from @group in context.Groups where @group.GroupName == groupName select @group).Set(group => group.Subject, subject).Update();
            }
        }

        public static void RemoveGroup(string groupName)
        {
            using (var context = new DbContext())
            {
                // Both statements share this transaction, so an exception before the commit leaves
                // the flag and the member rows unchanged together.
                using (var tran = context.BeginTransaction())
                {
                    (from @group in context.Groups where @group.GroupName == groupName select @group).Set(
                        group => group.RemoveTag, true).Update();
                    (from member in context.GroupMembers where member.GroupName == groupName select member).Delete();
                    tran.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Delete-then-insert works as an upsert on GroupName plus Jid: for a member in group g
        /// with Jid a, any row for (g, a) is removed and the passed row inserted, or simply
        /// inserted if none existed.
        /// </summary>
        public static void UpdateUserRole(IEnumerable<Member> members)
        {
            using (var context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    foreach (var member in members)
                    {
                        (from mem in context.GroupMembers
                         where mem.GroupName == member.GroupName && mem.Jid == member.Jid
                         select mem).Delete();
                        context.Insert(member);
                    }
                    tran.CommitTransaction();
                }
            }
        }

        public static void UpdateUserRole(Member member)
        {
            using (var context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    (from mem in context.GroupMembers
                     where mem.GroupName == member.GroupName && mem.Jid == member.Jid
                     select mem).Delete();
                        context.Insert(member);
                    tran.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Deleting first replaces any row with the same GroupName, so a group flagged by
        /// RemoveGroup gets the new row's RemoveTag.
        /// </summary>
        public static void InsertGroup(Group group)
        {
            using (var context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    (from mem in context.Groups
                     where mem.GroupName == @group.GroupName
                     select mem).Delete();
                    context.Insert(group);
                    tran.CommitTransaction();
                }
            }
        }

        /// <summary>
        /// Rewrites the group row and its whole member list in one transaction: every existing
        /// member of group.GroupName is deleted and each passed member inserted as given, so anyone
        /// absent from members is dropped.
        /// </summary>
        public static void UpdateGroup(Group group, IEnumerable<Member> members)
        {
            try
            {
                using (var context = new DbContext())
                {
                    using (var tran = context.BeginTransaction())
                    {
                        (from mem in context.Groups
                         where mem.GroupName == @group.GroupName
                         select mem).Delete();
                        context.Insert(group);
                        (from member in context.GroupMembers where member.GroupName == @group.GroupName select member)
                            .Delete();
                        foreach (var member in members)
                        {
                            context.Insert(member);
                        }
                        tran.CommitTransaction();
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
