/*
 * Reads and writes the LMS_RESOURCE_WEBSITE table through OleDb, handing each SQL string and its
 * parameter array to the static AccessDBUtil helpers. Rows are inserted from a model, listed per
 * user either as per-course or per-specialty counts or as full rows, and updated or deleted by
 * their ID. The LOCAL_UPLOAD_STATE column links the methods: the select methods can keep only rows
 * where it is 0, and UpdateStatusById sets it to 1, so a marked row drops out of those filtered
 * results.
 */
using System.Data;
using System.Text;
using System.Data.OleDb;
using Reloader.Common;
namespace Reloader.DAL
{
    /// <summary>
    /// Holds no state of its own, so every method builds its SQL and parameters from scratch on
    /// each call.
    /// </summary>
    public class dLMS_RESOURCE_WEBSITE : ISelectById
    {
        public dLMS_RESOURCE_WEBSITE()
        { }
        #region ISelect
        /// <summary>
        /// Inserts one row with 32 columns taken from the model and returns the integer that
        /// AccessDBUtil.ExecuteInsert reports for it. The ID column is not in the list, so its
        /// value is left to the database.
        /// </summary>
        public int Add(Reloader.Model.LMS_RESOURCE_WEBSITE model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into LMS_RESOURCE_WEBSITE(");
            strSql.Append("LOCAL_ID,LOCAL_UPLOAD_STATE,LOCAL_WEBSITE_PATH,LOCAL_THUMB_PICTURE_PATH,LMS_ID,LMS_SPECIALTY_COURSE_ID,TITLE,LANGUAGE_TYPE,DESCRIPTION,KEYWORD,CONTRIBUTOR,CONTRIBUTOR_UNIT,PLATFORM_SYS_USER_ID,UPLOAD_TIME,IS_DEL,SUITABLE_SCHOOL,SUITABLE_COURSE,FILE_SIZE,DOWNLOAD_NUMBER,VIEW_NUMBER,COLLECTION_NUMBER,PERMISSION_STATUS,IS_BOUTIQUE,FS_THUMB_ID,ITEM_REF,ENTRY_PATH,SOURCE_TYPE,TEACHER_CAN_DOWNLOAD,STU_CAN_DOWNLOAD,LMS_SPECIALTY,LMS_SPECIALTY_TYPE,LOCAL_USER_ID)");
            strSql.Append(" values (");
            strSql.Append("@LOCAL_ID,@LOCAL_UPLOAD_STATE,@LOCAL_WEBSITE_PATH,@LOCAL_THUMB_PICTURE_PATH,@LMS_ID,@LMS_SPECIALTY_COURSE_ID,@TITLE,@LANGUAGE_TYPE,@DESCRIPTION,@KEYWORD,@CONTRIBUTOR,@CONTRIBUTOR_UNIT,@PLATFORM_SYS_USER_ID,@UPLOAD_TIME,@IS_DEL,@SUITABLE_SCHOOL,@SUITABLE_COURSE,@FILE_SIZE,@DOWNLOAD_NUMBER,@VIEW_NUMBER,@COLLECTION_NUMBER,@PERMISSION_STATUS,@IS_BOUTIQUE,@FS_THUMB_ID,@ITEM_REF,@ENTRY_PATH,@SOURCE_TYPE,@TEACHER_CAN_DOWNLOAD,@STU_CAN_DOWNLOAD,@LMS_SPECIALTY,@LMS_SPECIALTY_TYPE,@LOCAL_USER_ID)");
            // OleDb binds parameters by position, not by name, so this array must list the
            // parameters in the same order as the column list above. Adding or moving a column
            // means changing the column list, this array and the value assignments below together.
            OleDbParameter[] parameters = {
					new OleDbParameter("@LOCAL_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_UPLOAD_STATE", OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_WEBSITE_PATH", OleDbType.VarChar),
					new OleDbParameter("@LOCAL_THUMB_PICTURE_PATH", OleDbType.VarChar),
					new OleDbParameter("@LMS_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar,255),
					new OleDbParameter("@TITLE", OleDbType.VarChar),
					new OleDbParameter("@LANGUAGE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@DESCRIPTION", OleDbType.VarChar),
					new OleDbParameter("@KEYWORD", OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR", OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR_UNIT", OleDbType.VarChar),
					new OleDbParameter("@PLATFORM_SYS_USER_ID", OleDbType.VarChar,255),
					new OleDbParameter("@UPLOAD_TIME", OleDbType.Date),
					new OleDbParameter("@IS_DEL", OleDbType.Integer,4),
					new OleDbParameter("@SUITABLE_SCHOOL", OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_COURSE", OleDbType.VarChar),
					new OleDbParameter("@FILE_SIZE", OleDbType.VarChar,255),
					new OleDbParameter("@DOWNLOAD_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@VIEW_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@COLLECTION_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@PERMISSION_STATUS", OleDbType.Integer,4),
					new OleDbParameter("@IS_BOUTIQUE", OleDbType.Integer,4),
					new OleDbParameter("@FS_THUMB_ID", OleDbType.VarChar),
					new OleDbParameter("@ITEM_REF", OleDbType.VarChar),
					new OleDbParameter("@ENTRY_PATH", OleDbType.VarChar,255),
					new OleDbParameter("@SOURCE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@TEACHER_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@STU_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_TYPE", OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar,255)};
            // Each index here must match the array above: index 0 is LOCAL_ID and index 31 is
            // LOCAL_USER_ID. A value put at the wrong index lands in the wrong column, or fails if
            // the types do not fit.
            parameters[0].Value = model.LOCAL_ID;
            parameters[1].Value = model.LOCAL_UPLOAD_STATE;
            parameters[2].Value = model.LOCAL_WEBSITE_PATH;
            parameters[3].Value = model.LOCAL_THUMB_PICTURE_PATH;
            parameters[4].Value = model.LMS_ID;
            parameters[5].Value = model.LMS_SPECIALTY_COURSE_ID;
            parameters[6].Value = model.TITLE;
            parameters[7].Value = model.LANGUAGE_TYPE;
            parameters[8].Value = model.DESCRIPTION;
            parameters[9].Value = model.KEYWORD;
            parameters[10].Value = model.CONTRIBUTOR;
            parameters[11].Value = model.CONTRIBUTOR_UNIT;
            parameters[12].Value = model.PLATFORM_SYS_USER_ID;
            parameters[13].Value = model.UPLOAD_TIME;
            parameters[14].Value = model.IS_DEL;
            parameters[15].Value = model.SUITABLE_SCHOOL;
            parameters[16].Value = model.SUITABLE_COURSE;
            parameters[17].Value = model.FILE_SIZE;
            parameters[18].Value = model.DOWNLOAD_NUMBER;
            parameters[19].Value = model.VIEW_NUMBER;
            parameters[20].Value = model.COLLECTION_NUMBER;
            parameters[21].Value = model.PERMISSION_STATUS;
            parameters[22].Value = model.IS_BOUTIQUE;
            parameters[23].Value = model.FS_THUMB_ID;
            parameters[24].Value = model.ITEM_REF;
            parameters[25].Value = model.ENTRY_PATH;
            parameters[26].Value = model.SOURCE_TYPE;
            parameters[27].Value = model.TEACHER_CAN_DOWNLOAD;
            parameters[28].Value = model.STU_CAN_DOWNLOAD;
            parameters[29].Value = model.LMS_SPECIALTY;
            parameters[30].Value = model.LMS_SPECIALTY_TYPE;
            parameters[31].Value = model.LOCAL_USER_ID;

            // The StringBuilder is turned into a string only here, once all of the SQL has been
            // appended.
            return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);
        }
        #endregion
        #region SELECTS
        /// <summary>
        /// Matches on the ID column, not LOCAL_ID, despite the method name. The int argument is
        /// sent as a BigInt parameter.
        /// </summary>
        public DataTable SelectByLocalId(int id)
        {
            DataTable dt = null;
            string sql = "select * from LMS_RESOURCE_WEBSITE where ID=?";
            OleDbParameter[] paras = new OleDbParameter[1];
            paras[0] = new OleDbParameter("@ID", OleDbType.BigInt);
            paras[0].Value = id;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);
            // dt stays null when the returned DataSet holds no table, so callers must check for
            // null as well as for an empty table.
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        /// <summary>
        /// Finds a user's rows with a given local website path and course id. All three values must
        /// match exactly, so a null or differently written path finds nothing.
        /// </summary>
        public DataTable SelectByPathAndCourseId(string path, string courseid, string userID)
        {
            DataTable dt = null;
            string sql = "select * from LMS_RESOURCE_WEBSITE where LOCAL_WEBSITE_PATH=? and LMS_SPECIALTY_COURSE_ID=? and LOCAL_USER_ID=?";
            OleDbParameter[] paras = new OleDbParameter[3];
            // The parameter name does not match the column, but binding is by position, so this
            // value still fills the first placeholder, LOCAL_WEBSITE_PATH.
            paras[0] = new OleDbParameter("@LOCAL_SCO_PATH", OleDbType.VarChar);
            paras[0].Value = path;
            paras[1] = new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar);
            paras[1].Value = courseid;
            paras[2] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
            paras[2].Value = userID;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Returns one row per group with the columns ID and Count1, for the given user only.
        /// Example with lmsIdType "1": a user's rows with course ids A, A and B give (A, 2) and (B,
        /// 1).
        /// </summary>
        public DataTable SelectByCourseId(string lmsIdType, bool isShowUn, string userID)
        {
            string sql;
            DataTable dt = null;
            // Only the exact string "1" groups by LMS_SPECIALTY_COURSE_ID; any other value, null
            // included, groups by LMS_SPECIALTY.
            if (lmsIdType == "1")
            {
                // With isShowUn set, only rows whose LOCAL_UPLOAD_STATE is 0 are counted, so rows
                // marked by UpdateStatusById are left out.
                if (isShowUn)
                {
                    // count() on the grouped column skips NULLs, so a group whose key is NULL
                    // appears with a Count1 of 0.
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_RESOURCE_WEBSITE where LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                else
                {
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_RESOURCE_WEBSITE where LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                OleDbParameter[] paras = new OleDbParameter[1];
                paras[0] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                paras[0].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                // Same four-way choice as the branch above, but grouped and counted by
                // LMS_SPECIALTY, which is still returned under the alias ID.
                if (isShowUn)
                {
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_RESOURCE_WEBSITE where  LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                else
                {
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_RESOURCE_WEBSITE where  LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                OleDbParameter[] paras = new OleDbParameter[1];
                paras[0] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                paras[0].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns the full rows for one group from the counting overload above: lmsCourseId is
        /// compared with LMS_SPECIALTY_COURSE_ID when lmsIdType is "1" and with LMS_SPECIALTY
        /// otherwise, and the match is always limited to userID.
        /// </summary>
        public DataTable SelectByCourseId(string lmsCourseId, string lmsIdType, bool isShowUn, string userID)
        {
            string sql;
            DataTable dt = null;
            // The test is an exact string comparison, so "1" with extra spaces falls into the
            // LMS_SPECIALTY branch.
            if (lmsIdType == "1")
            {
                if (isShowUn)
                {
                    sql = "select * from LMS_RESOURCE_WEBSITE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_RESOURCE_WEBSITE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_USER_ID=?";
                }
                OleDbParameter[] paras = new OleDbParameter[2];
                paras[0] = new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar);
                paras[0].Value = lmsCourseId;
                paras[1] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                paras[1].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                // isShowUn again keeps only rows whose LOCAL_UPLOAD_STATE is 0.
                if (isShowUn)
                {
                    sql = "select * from LMS_RESOURCE_WEBSITE where LMS_SPECIALTY=? and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_RESOURCE_WEBSITE where LMS_SPECIALTY=? and LOCAL_USER_ID=?";
                }
                OleDbParameter[] paras = new OleDbParameter[2];
                paras[0] = new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar);
                paras[0].Value = lmsCourseId;
                paras[1] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                paras[1].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, paras);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }
        #endregion

        #region Update

        /// <summary>
        /// Stores an LMS id on the row with the given ID. Returns true when at least one row
        /// changed and false when no row has that ID.
        /// </summary>
        public bool UpdateLmsReturnId(string LmsId, int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_WEBSITE set ");
            // The named @LMS_ID and @ID markers are filled by position from the array below, so
            // LMS_ID must stay first and ID second.
            strSql.Append("LMS_ID=@LMS_ID ");
            strSql.Append(" where ID=@ID");
            OleDbParameter[] parameters = {
					new OleDbParameter("@LMS_ID", OleDbType.VarChar,255),
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = LmsId;
            parameters[1].Value = id;

            int rows = AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sets LOCAL_UPLOAD_STATE to 1 for one row, which removes it from the isShowUn results of
        /// both SelectByCourseId overloads. Calling it again on the same row still returns true,
        /// because the row matches even when its state is already 1.
        /// </summary>
        public bool UpdateStatusById(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_WEBSITE set ");
            strSql.Append("LOCAL_UPLOAD_STATE=1 ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = { 
					new OleDbParameter("@ID", OleDbType.BigInt)
			};
            parameters[0].Value = id;

            int rows = AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Overwrites four editable fields of one row. Each argument is written as given, so
        /// passing null for one of them overwrites that column as well.
        /// </summary>
        public bool UpdateDataById(int id, string title, string keyword, string contributor,string indexfile)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_WEBSITE set ");
            strSql.Append("TITLE=?,");
            strSql.Append("KEYWORD=?,");
            strSql.Append("CONTRIBUTOR=?,");
            // The indexfile argument is stored in ENTRY_PATH.
            strSql.Append("ENTRY_PATH=? ");
            strSql.Append(" where ID=?");
            // The order must follow the placeholders in the SQL: four SET values first, then the
            // ID for the WHERE clause.
            OleDbParameter[] parameters = { 
					new OleDbParameter("@TITLE", OleDbType.VarChar),
					new OleDbParameter("@KEYWORD", OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR", OleDbType.VarChar),
					new OleDbParameter("@ENTRY_PATH", OleDbType.VarChar),
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = title;
            parameters[1].Value = keyword;
            parameters[2].Value = contributor;
            parameters[3].Value = indexfile;
            parameters[4].Value = id;

            int rows = AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Removes the row with the given ID. Returns false when no row matched, so deleting the
        /// same ID twice returns true and then false.
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from LMS_RESOURCE_WEBSITE ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = id;

            // The row count from ExecuteNonQuery is the only success signal; a positive count
            // becomes true.
            int rows = AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters);
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
