/*
 * Keeps discussion groups in an in-memory list only; Init loads nothing, so groups exist just for
 * this instance's lifetime. HasSameMember returns the id of the first group whose member set
 * matches a given list, or null when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriLix.proxys
{
    public class DiscussUserProxy: ProxyBase
    {
        List<DiscussUserVo> _discussVo = new List<DiscussUserVo>();
        public DiscussUserProxy(string json):base(json)
        {
            _data = null;
        }

        public bool AddDiscussGroup(string group, List<string> users, string des)
        {
            DiscussUserVo vo = new DiscussUserVo { groupId = group, member = users, description = des };
            // No check for an existing groupId, so duplicates are kept and lookups return the
            // first one added.
            _discussVo.Add(vo);
            return true;
        }

        public DiscussUserVo GetDiscussGroup(string group)
        {
            return _discussVo.Find(c => c.groupId == group);
        }

        public bool RemoveDiscussGroup(string group)
        {
            DiscussUserVo vo = GetDiscussGroup(group);
           // When no group matches, the lookup yields null and Remove returns false.
           return _discussVo.Remove(vo);
        }

        public string HasSameMember(List<string> users)
        {
            foreach (var item in _discussVo)
            {
                if (item.IsHasSameMember(users))
                {
                    return item.groupId;
                }
            }
            return null;
        }

        protected override void Init()
        {
        }
    }

    public class DiscussUserVo
    {
        public string groupId;
        public List<string> member;
        public string description;

        public bool IsHasSameMember(List<string> users)
        {
            // Order is ignored, and Except compares distinct values, so after the equal-count
            // check [a,a,b] and [a,b,b] still count as the same members.
            if (member.Count != users.Count)
            {
                return false;
            }
            List<string> rightA = member.Except(users).ToList();
            List<string> rightB = users.Except(member).ToList();
            return (rightA.Count + rightB.Count) == 0;
        }
    }
}
