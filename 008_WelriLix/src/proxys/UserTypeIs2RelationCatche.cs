/*
 * Caches relation records that the server returns for a set of user numbers, and answers lookups
 * by user, or by user and relation type, from that cache.
 */
using System.Collections.Generic;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Enum;

namespace WelriLix.proxys
{
    public class UserTypeIs2RelationCatche
    {

        private static UserTypeIs2RelationCatche Thisobj = new UserTypeIs2RelationCatche();
        public UserTypeIs2RelationCatche()
        {

        }
        public static UserTypeIs2RelationCatche Instance
        {
            get
            {

                return Thisobj;
            }
        }

        /// <summary>
        /// Sends an asynchronous request and returns at once; on success the returned list replaces
        /// the whole cache rather than extending it, and on failure the cache is kept and the
        /// failure is logged.
        /// </summary>
        public void Add(string[] usernos)
        {
            if (usernos == null || usernos.Length == 0) return;
            XMPPServerProxy.Instance.GetUserRelation(
                usernos,
                arg =>
                {
                    if (arg.Status == IqReceiveStatus.Success)
                    {
                        List<Rel2> rels = arg.UserState as List<Rel2>;
                        if (rels != null)
                            listUserRel = rels;
                    }
                    else
                    {
                        Common.LogHelper.SaveLogInfo(GetType(), "GetUserRelation获取数据失败或者超时...status->" + arg.Status.ToString() + ", sendValue->" + arg.UserState);
                    }
                }
                );
        }

        List<string> listOrgs = new List<string>();
        List<Rel2> listUserRel = new List<Rel2>();

        public List<Rel2> GetUserRel(string usno)
        {
            // Returns an empty list, not null, when the user has no cached records.
            List<Rel2> rs = listUserRel.FindAll(c => c.UserNo == usno);
            return rs;


        }

        public Rel2 GetRel(string usno, UserTypeEnum ustype, OrganizationTypeEnum orgtype)
        {
            // The relation type is the two enum integer values written one after the other, e.g. 2
            // and 1 give "21"; the result is null when no record matches.
            string reltype = ((int)ustype).ToString() + ((int)orgtype).ToString();
            Rel2 r = listUserRel.Find(c => c.RelationType == reltype && c.UserNo == usno);
            return r;
        }




        private void GetUserRelation()
        {
        }
    }
}
