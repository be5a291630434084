/*
 * Stores and reads each user's courses in the MyCourse table. Each row carries the course, its
 * specialty, its parent specialty, an isLocalCreate flag and the owning UserID. Every select,
 * update and delete filters on a user id, so the rows of different users share one table without
 * mixing. Bulk insertion builds one positional OleDb insert per course lazily and hands the
 * sequence to AccessDBUtil.ExecuteTrans. Single updates, selects and deletes call AccessDBUtil
 * directly, and the selects return the first result table, or null when the DataSet holds none.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Reloader.Common;
using Reloader.Model;

namespace Reloader.DAL
{
    /// <summary>
    /// 专业课程数据访问类
    /// </summary>
    public class dLMS_SPECIALTY_COURSE
    {
        #region 我的专业数据库

        /// <summary>
        /// 插入我的专业记录
        /// </summary>
        /// <param name="myCourse"></param>
        private KeyValuePair<string, OleDbParameter[]> MyCourse_Insert(LMS_SPECIALTY_COURSE myCourse)
        {
            // The eight ? placeholders are bound by position. If the parameter array below and the
            // column list fall out of order, values are written into the wrong columns.
            var sql = "insert into MyCourse(courseId,courseName,specialtyId,specialtyName,speParentId,speParentName,isLocalCreate ,UserID)" +
                      "values(?,?,?,?,?,?,?,?);";
            // isLocalCreate is the only value bound as Integer; all the others go in as VarChar.
            var parameters = new[]
                {
                    new OleDbParameter("@courseId",OleDbType.VarChar){Value = myCourse.courseId},
                    new OleDbParameter("@courseName",OleDbType.VarChar){Value = myCourse.courseName},
                    new OleDbParameter("@specialtyId",OleDbType.VarChar){Value = myCourse.specialtyId},
                    new OleDbParameter("@specialtyName",OleDbType.VarChar){Value = myCourse.specialtyName},
                    new OleDbParameter("@speParentId",OleDbType.VarChar){Value = myCourse.speParentId},
                    new OleDbParameter("@speParentName",OleDbType.VarChar){Value = myCourse.speParentName},
                    new OleDbParameter("@isLocalCreate",OleDbType.Integer){Value = myCourse.isLocalCreate},
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = myCourse.UserID}
                };
            // Returns the SQL and its parameters as a pair so that the bulk path can collect many
            // of them before anything runs.
            return new KeyValuePair<string, OleDbParameter[]>(sql, parameters);
        }

        /// <summary>
        /// 从服务端同步后插入我的专业记录到数据库中
        /// </summary>
        /// <param name="myCourses"></param>
        public void MyCourse_Insert(IEnumerable<LMS_SPECIALTY_COURSE> myCourses)
        {
            // GetMyCourse_Insert is lazy, so myCourses is only walked when ExecuteTrans enumerates
            // it, and a null list or null item throws there.
            AccessDBUtil.ExecuteTrans(GetMyCourse_Insert(myCourses));
        }

        /// <summary>
        /// 插入我的专业记录列表
        /// </summary>
        /// <param name="myCourses"></param>
        private IEnumerable<KeyValuePair<string, OleDbParameter[]>> GetMyCourse_Insert(IEnumerable<LMS_SPECIALTY_COURSE> myCourses)
        {
            // An empty list yields no pairs; each course yields exactly one insert pair, in input
            // order.
            foreach (LMS_SPECIALTY_COURSE myCourse in myCourses)
            {
                yield return MyCourse_Insert(myCourse);
            }
        }

        public int MyCourse_UpadateByCourseID(LMS_SPECIALTY_COURSE myCourse, string userId)
        {
            // The placeholders cover the six set columns first and then courseId and UserID in the
            // where clause, so the array lists those two key values last; if no row matches both,
            // no row changes.
            var sql = "update MyCourse set courseName=?,specialtyId=?,specialtyName=?,speParentId=?,speParentName=?,isLocalCreate=? where courseId=? and UserID=?";
            var parameters = new[]
                {
                    new OleDbParameter("@courseName",OleDbType.VarChar){Value = myCourse.courseName},
                    new OleDbParameter("@specialtyId",OleDbType.VarChar){Value = myCourse.specialtyId},
                    new OleDbParameter("@specialtyName",OleDbType.VarChar){Value = myCourse.specialtyName},
                    new OleDbParameter("@speParentId",OleDbType.VarChar){Value = myCourse.speParentId},
                    new OleDbParameter("@speParentName",OleDbType.VarChar){Value = myCourse.speParentName},
                    new OleDbParameter("@isLocalCreate",OleDbType.Integer){Value = myCourse.isLocalCreate},
                    new OleDbParameter("@courseId",OleDbType.VarChar){Value = myCourse.courseId},
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = myCourse.UserID}
                };
            return AccessDBUtil.ExecuteInsert(sql, parameters);
        }

        /// <summary>
        /// Returns every column of every course that belongs to the given user.
        /// </summary>
        public DataTable MyCourse_SelectAll(string userId)
        {
            const string sql = "select * from MyCourse where UserID =?";
            var parameters = new[]
                {
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = userId}
                };
            DataSet myds = AccessDBUtil.ExecuteQuery(sql, parameters);
            DataTable dt = null;
            // dt stays null when the DataSet has no table, and callers must tell that apart from a
            // table with no rows.
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }

            return dt;
        }
        //选择所有我的专业
        public DataTable MyCourse_SelectSpecialty(string userId)
        {
            // distinct collapses courses that share a specialty: three courses under one
            // specialtyId and name give one row, while one id stored under two different names
            // gives two rows.
            const string sql = "select distinct specialtyId,specialtyName from MyCourse where UserID=?";
            var parameters = new[]
                {
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = userId}
                };
            DataSet myds = AccessDBUtil.ExecuteQuery(sql, parameters);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }

            return dt;
        }

        public DataTable MyCourse_SelectByCourseID(string CourseId, string userID)
        {
            // Filtering on both keys returns only this user's copy of the course, even when other
            // users hold the same courseId.
            const string sql = "select * from MyCourse where courseId=? and UserID=?";
            var parameters = new[]
                {
                    new OleDbParameter("@courseId",OleDbType.VarChar){Value = CourseId},
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = userID}
                };
            DataSet myds = AccessDBUtil.ExecuteQuery(sql, parameters);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }

            return dt;
        }

        public DataTable MyCourse_SelectBySpecialtyId(string SpecialtyId, string UserId)
        {
            // Each specialtyId from MyCourse_SelectSpecialty selects its courses here, still
            // limited to the same user.
            const string sql = "select * from MyCourse where specialtyId=? and UserID =?";
            var parameters = new[]
                {
                    new OleDbParameter("@specialtyId",OleDbType.VarChar){Value = SpecialtyId},
                    new OleDbParameter("@UserID",OleDbType.VarChar){Value = UserId}
                };
            DataSet myds = AccessDBUtil.ExecuteQuery(sql, parameters);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }

            return dt;
        }

        public int MyCourser_deleteALL(string userID)
        {
            // Removes only this user's rows; the courses of other users stay in the table.
            const string sql = "delete from MyCourse where UserID =?";
            var parameters = new[]
                {
                 new OleDbParameter("@UserID",OleDbType.VarChar){Value = userID}
                };
            return AccessDBUtil.ExecuteNonQuery(sql, parameters);
        }

        public int MyCourser_UpdateByUserId(string userID)
        {
            // Sets isLocalCreate to 1 on every course of the user, whatever its current value, and
            // changes no other column.
            const string sql = "update MyCourse set isLocalCreate=1 where UserID =?";
            var parameters = new[]
                {
                 new OleDbParameter("@UserID",OleDbType.VarChar){Value = userID}
                };
            return AccessDBUtil.ExecuteNonQuery(sql, parameters);
        }
        #endregion
    }
}
