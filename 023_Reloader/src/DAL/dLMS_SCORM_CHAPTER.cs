/*
 * Stores and reads a course's chapter tree in the LMS_SCORM_CHAPTER table through AccessDBUtil,
 * one row per node. Each row points to its parent through CHAPTER_PAREN_ID and to its package
 * through LOCAL_SCORM_ID. A tree is therefore read one parent's children at a time within one
 * package. Every query returns the first table of the returned DataSet, or null when the DataSet
 * holds none.
 */
using System.Linq;
using Reloader.Model;
using System.Data;
using System.Data.OleDb;
using Reloader.Common;

namespace Reloader.DAL
{
    public class dLMS_SCORM_CHAPTER
    {
        #region  添加组织结构
        public int CourseOrgnize_InsertNode(LMS_SCORM_CHAPTER mCourseOrgnize)
        {
            // The ? placeholders are bound by position, so the pms array below must list values in
            // the same order as the column list.
            string strSql = @"insert into LMS_SCORM_CHAPTER(CHAPTER_ID,CHAPTER_NAME,CHAPTER_PAREN_ID,LOCAL_SCO_ID,SEQUENCE,LOCAL_SCORM_ID)"
                + @"values(?,?,?,?,?,?);";

            OleDbParameter[] pms ={
                                      new OleDbParameter("@CHAPTER_ID", OleDbType.VarChar),
                                      new OleDbParameter("@CHAPTER_NAME", OleDbType.VarChar),  
                                      new OleDbParameter("@CHAPTER_PAREN_ID", OleDbType.VarChar),                              
                                      new OleDbParameter("@LOCAL_SCO_ID", OleDbType.VarChar),
                                      new OleDbParameter("@SEQUENCE", OleDbType.Integer),
                                      new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer)
                                  };
            pms[0].Value = mCourseOrgnize.CHAPTER_ID;
            pms[1].Value = mCourseOrgnize.CHAPTER_NAME;
            pms[2].Value = mCourseOrgnize.CHAPTER_PAREN_ID;
            pms[3].Value = mCourseOrgnize.LOCAL_SCO_ID;
            pms[4].Value = mCourseOrgnize.SEQUENCE;
            pms[5].Value = mCourseOrgnize.LOCAL_SCORM_ID;

            return AccessDBUtil.ExecuteInsert(strSql, pms);
        }
        #endregion
        #region 得到课程目录根据课程ID
        /// <summary>
        /// Returns every chapter of one package in no set order, since the query has no ORDER BY;
        /// callers needing SEQUENCE order must sort. An empty table means the package has no
        /// chapters, while null means the DataSet held no table.
        /// </summary>
        public DataTable CourseOrgnize_SelectByCourseID(int scormId)
        {
            string strSql = "select * from LMS_SCORM_CHAPTER where LOCAL_SCORM_ID=?";
            OleDbParameter[] pms ={
                    new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer)
                };
            pms[0].Value = scormId;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);

            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;

        }

        #endregion
        #region 删除目录结构根据ID
        /// <summary>
        /// Removes every chapter row of the package in one statement, so the whole tree goes at
        /// once rather than one node.
        /// </summary>
        public DataTable CourseOrgnize_deleteByCourseID(int scormId)
        {
            string strSql = "delete from LMS_SCORM_CHAPTER where LOCAL_SCORM_ID=?";
            OleDbParameter[] pms ={
                    new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer)
                };
            pms[0].Value = scormId;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);

            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;

        }

        #endregion
        #region 得到目录信息根据父亲节点
        /// <summary>
        /// Only CHAPTER_PAREN_ID and LOCAL_SCORM_ID of the model are read. Passing a node's
        /// CHAPTER_ID as the parent ID returns its direct children. Matching on the package as well
        /// keeps out nodes in other packages that share that parent ID.
        /// </summary>
        public DataTable CourseOrgnize_SelectByFatherID(LMS_SCORM_CHAPTER mCourseOrgnize)
        {
            string strSql = "select * from LMS_SCORM_CHAPTER where CHAPTER_PAREN_ID=? and LOCAL_SCORM_ID=?";
            OleDbParameter[] pms ={
                    new OleDbParameter("@CHAPTER_PAREN_ID", OleDbType.VarChar),
                    new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer)
                };
            pms[0].Value = mCourseOrgnize.CHAPTER_PAREN_ID;
            pms[1].Value = mCourseOrgnize.LOCAL_SCORM_ID;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);
            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion
    }
}
