/*
 * Reads and writes rows of the LMS_SCORM_COURSE table through AccessDBUtil, passing every value as
 * an OleDbParameter instead of building it into the SQL text. Add inserts a full course row. Later
 * calls find rows by the ID column, by the four-value match in CourseInfo_ExistByScormPath, or by
 * course or specialty key for one LOCAL_USER_ID. LOCAL_UPLOAD_STATE links the methods: queries
 * called with isShowUn true keep only rows where it is 0, and CourseInfo_UpdateStatusById sets it
 * to 1, so a row marked that way drops out of those filtered lists. OleDb binds parameters by
 * position, so each array must follow the placeholder order in its SQL.
 */
using System.Data;
using System.Text;
using System.Data.OleDb;
using Reloader.Common;
using Reloader.Model;
namespace Reloader.DAL
{
	/// <summary>
	/// 数据访问类:dLMS_SCORM_COURSE
	/// </summary>
	public class dLMS_SCORM_COURSE : ISelectById
	{
		/// <summary>
		/// Inserts one row built from the mapped properties of model. The ID column is not in the
		/// column list, so no ID value is supplied here. Returns the int from
		/// AccessDBUtil.ExecuteInsert unchanged.
		/// </summary>
		public int Add(LMS_SCORM_COURSE model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into LMS_SCORM_COURSE(");
			strSql.Append("LOCAL_ID,LOCAL_UPLOAD_STATE,LOCAL_SCORM_PATH,LOCAL_THUMB_PICTURE_PATH, LMS_ID,LMS_SPECIALTY_COURSE_ID,LANGUAGE_TYPE,TITLE,KEYWORD,DESCRIPTION,CONTRIBUTOR,CONTRIBUTOR_UNIT,SUITABLER,CREATOR_PLATFORM_SYS_USER_ID,UPLOAD_TIME,ASSEMBLE_TYPE,OTHER_REQUIRED,TEACH_REQUIRED,VERSION_LIMIT,SOURCE_TYPE,DOWNLOAD_NUMBER,BROWSE_NUMBER,COLLECTION_NUMBER,FILE_SIZE,SUITABLE_AREA,SUITABLE_DEGREE,SUITABLE_SCHOOL_TYPE,CAN_VISIT,CAN_DOWNLOAD,FS_THUMB_ID,IS_ESSENCE,USER_TYPE,SUITABLE_COURSE,TEACHER_CAN_DOWNLOAD,STU_CAN_DOWNLOAD,LMS_SPECIALTY,LMS_SPECIALTY_TYPE,LOCAL_USER_ID)");
			strSql.Append(" values (");
			strSql.Append("@LOCAL_ID,@LOCAL_UPLOAD_STATE,@LOCAL_SCORM_PATH,@LOCAL_THUMB_PICTURE_PATH, @LMS_ID,@LMS_SPECIALTY_COURSE_ID,@LANGUAGE_TYPE,@TITLE,@KEYWORD,@DESCRIPTION,@CONTRIBUTOR,@CONTRIBUTOR_UNIT,@SUITABLER,@CREATOR_PLATFORM_SYS_USER_ID,@UPLOAD_TIME,@ASSEMBLE_TYPE,@OTHER_REQUIRED,@TEACH_REQUIRED,@VERSION_LIMIT,@SOURCE_TYPE,@DOWNLOAD_NUMBER,@BROWSE_NUMBER,@COLLECTION_NUMBER,@FILE_SIZE,@SUITABLE_AREA,@SUITABLE_DEGREE,@SUITABLE_SCHOOL_TYPE,@CAN_VISIT,@CAN_DOWNLOAD,@FS_THUMB_ID,@IS_ESSENCE,@USER_TYPE,@SUITABLE_COURSE,@TEACHER_CAN_DOWNLOAD,@STU_CAN_DOWNLOAD,@LMS_SPECIALTY,@LMS_SPECIALTY_TYPE,@LOCAL_USER_ID)");
			// These 38 parameters must stay in the same order as the 38 placeholders above,
			// because OleDb matches them by position. To add a column, insert it at the same index
			// in the column list, the values list, this array and the assignments below.
			OleDbParameter[] parameters = {
					new OleDbParameter("@LOCAL_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_UPLOAD_STATE", OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_SCORM_PATH", OleDbType.VarChar),
					new OleDbParameter("@LOCAL_THUMB_PICTURE_PATH",OleDbType.VarChar),
					new OleDbParameter("@LMS_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LANGUAGE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@TITLE", OleDbType.VarChar),
					new OleDbParameter("@KEYWORD", OleDbType.VarChar),
					new OleDbParameter("@DESCRIPTION",OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR", OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR_UNIT", OleDbType.VarChar),
					new OleDbParameter("@SUITABLER", OleDbType.Integer,4),
					new OleDbParameter("@CREATOR_PLATFORM_SYS_USER_ID", OleDbType.VarChar),
					new OleDbParameter("@UPLOAD_TIME",OleDbType.Date),
					new OleDbParameter("@ASSEMBLE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@OTHER_REQUIRED", OleDbType.VarChar),
					new OleDbParameter("@TEACH_REQUIRED", OleDbType.VarChar),
					new OleDbParameter("@VERSION_LIMIT",OleDbType.VarChar),
					new OleDbParameter("@SOURCE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@DOWNLOAD_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@BROWSE_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@COLLECTION_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@FILE_SIZE", OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_AREA", OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_DEGREE", OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_SCHOOL_TYPE", OleDbType.VarChar),
					new OleDbParameter("@CAN_VISIT", OleDbType.Integer,4),
					new OleDbParameter("@CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@FS_THUMB_ID", OleDbType.VarChar),
					new OleDbParameter("@IS_ESSENCE", OleDbType.Integer,4),
					new OleDbParameter("@USER_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@SUITABLE_COURSE", OleDbType.VarChar),
					new OleDbParameter("@TEACHER_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@STU_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_TYPE", OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar,255)};
			// Index n here is the n-th column of the insert list. For example, index 14 is
			// UPLOAD_TIME, which is bound as OleDbType.Date.
			parameters[0].Value = model.LOCAL_ID;
			parameters[1].Value = model.LOCAL_UPLOAD_STATE;
			parameters[2].Value = model.LOCAL_SCORM_PATH;
			parameters[3].Value =model.LOCAL_THUMB_PICTURE_PATH;
			parameters[4].Value = model.LMS_ID;
			parameters[5].Value = model.LMS_SPECIALTY_COURSE_ID;
			parameters[6].Value = model.LANGUAGE_TYPE;
			parameters[7].Value = model.TITLE;
			parameters[8].Value = model.KEYWORD;
			parameters[9].Value = model.DESCRIPTION;
			parameters[10].Value = model.CONTRIBUTOR;
			parameters[11].Value = model.CONTRIBUTOR_UNIT;
			parameters[12].Value = model.SUITABLER;
			parameters[13].Value = model.CREATOR_PLATFORM_SYS_USER_ID;
			parameters[14].Value = model.UPLOAD_TIME;
			parameters[15].Value = model.ASSEMBLE_TYPE;
			parameters[16].Value = model.OTHER_REQUIRED;
			parameters[17].Value = model.TEACH_REQUIRED;
			parameters[18].Value = model.VERSION_LIMIT;
			parameters[19].Value = model.SOURCE_TYPE;
			parameters[20].Value = model.DOWNLOAD_NUMBER;
			parameters[21].Value = model.BROWSE_NUMBER;
			parameters[22].Value = model.COLLECTION_NUMBER;
			parameters[23].Value = model.FILE_SIZE;
			parameters[24].Value = model.SUITABLE_AREA;
			parameters[25].Value = model.SUITABLE_DEGREE;
			parameters[26].Value = model.SUITABLE_SCHOOL_TYPE;
			parameters[27].Value = model.CAN_VISIT;
			parameters[28].Value = model.CAN_DOWNLOAD;
			parameters[29].Value = model.FS_THUMB_ID;
			parameters[30].Value = model.IS_ESSENCE;
			parameters[31].Value = model.USER_TYPE;
			parameters[32].Value = model.SUITABLE_COURSE;
			parameters[33].Value = model.TEACHER_CAN_DOWNLOAD;
			parameters[34].Value = model.STU_CAN_DOWNLOAD;
			parameters[35].Value = model.LMS_SPECIALTY;
			parameters[36].Value = model.LMS_SPECIALTY_TYPE;
			parameters[37].Value = model.LOCAL_USER_ID;
			return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);

		}
     
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int id)
		{
			
			// Removes the row whose ID equals id. Returns true when at least one row was affected,
			// so an id with no matching row yields false.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from LMS_SCORM_COURSE ");
			strSql.Append(" where ID=@ID");
			OleDbParameter[] parameters = {
					new OleDbParameter("@ID", OleDbType.BigInt)			};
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
        /// Counts this user's rows per course or per specialty. lmsIdType "1" groups by
        /// LMS_SPECIALTY_COURSE_ID, and any other value, including null, groups by LMS_SPECIALTY.
        /// Each result row holds the key as ID and its row count as Count1. With isShowUn true,
        /// only rows whose LOCAL_UPLOAD_STATE is 0 are counted. Example: one user has two rows with
        /// course "A" and one with "B", which gives (A, 2) and (B, 1).
        /// </summary>
        public DataTable CourseInfo_SelectByLmsCourseID(string lmsIdType, bool isShowUn, string userID)
        {
            string sql = "";
            DataTable dt = null;
            if (lmsIdType == "1")
            {
                if (isShowUn == true)
                {
                    // COUNT on the grouped column skips nulls, so rows that have no course ID form
                    // one group whose Count1 is 0.
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_SCORM_COURSE where LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                else
                {
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_SCORM_COURSE where LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                // The single ? is bound to userID by position; the parameter name plays no part in
                // the match.
                OleDbParameter[] param = new OleDbParameter[1];
                param[0] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                param[0].Value = userID;
                DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
                // dt stays null if the data set holds no table, so callers must check for null as
                // well as for zero rows.
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                }
            }
            else
            {
                if (isShowUn == true)
                {
                    // Same filter as the course branch, but grouped on LMS_SPECIALTY, so the ID
                    // column here holds specialty values rather than course IDs.
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_SCORM_COURSE where    LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                else
                {
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_SCORM_COURSE where  LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                OleDbParameter[] param = new OleDbParameter[1];
                param[0] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                param[0].Value = userID;
                DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns full rows for one key within one user's rows, using the same lmsIdType and
        /// isShowUn rules as the grouping overload above. Because of this, an ID value from that
        /// overload's result can be passed back here as lmsCourseId. lmsCourseId is compared with
        /// LMS_SPECIALTY_COURSE_ID when lmsIdType is "1" and with LMS_SPECIALTY otherwise.
        /// </summary>
        public DataTable CourseInfo_SelectByLmsCourseID(string lmsCourseId,string lmsIdType,bool isShowUn, string userID)
        {
            string sql = "";
            DataTable dt = null;
            if (lmsIdType == "1")
            {
                if (isShowUn == true)
                {
                    sql = "select * from LMS_SCORM_COURSE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_SCORM_COURSE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_USER_ID=?";
                }
                // The key is bound first and userID second, matching the order of the two ?
                // placeholders in either query text.
                OleDbParameter[] param = new OleDbParameter[2];
                param[0] = new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar);
                param[0].Value = lmsCourseId;
                param[1] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                param[1].Value = userID;
                DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                }
            }
            else
            {
                if (isShowUn == true)
                {
                    sql = "select * from LMS_SCORM_COURSE where LMS_SPECIALTY=? and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_SCORM_COURSE where LMS_SPECIALTY=? and LOCAL_USER_ID=?";
                }
                // lmsCourseId fills the LMS_SPECIALTY placeholder in this branch, even though its
                // name refers to a course.
                OleDbParameter[] param = new OleDbParameter[2];
                param[0] = new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar);
                param[0].Value = lmsCourseId;
                param[1] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
                param[1].Value = userID;
                DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                }
            }
            return dt;
        }

        /// <summary>
        /// Fetches the row with the given ID column value. The result is null when no table comes
        /// back and an empty table when no row matches.
        /// </summary>
        public DataTable SelectByLocalId(int id){
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_COURSE where ID=?";
            OleDbParameter[] param = new OleDbParameter[1];
                param[0] = new OleDbParameter("@ID", OleDbType.BigInt);
                param[0].Value = id;
                DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
                if (set.Tables.Count > 0)
                {
                    dt = set.Tables[0];
                }
            return dt;
        }

        /// <summary>
        /// Looks for a row matching all four values and returns its ID as a string, or an empty
        /// string when none matches. If several rows match, only the first returned row's ID is
        /// used. The course match is on LMS_SPECIALTY_COURSE_ID only, never on LMS_SPECIALTY.
        /// </summary>
        public string CourseInfo_ExistByScormPath(string localId, string scormPath, string courseID, string userID)
        {
            string id = "";
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_COURSE where LOCAL_ID=? and  LOCAL_SCORM_PATH=? and LMS_SPECIALTY_COURSE_ID=? and LOCAL_USER_ID=?";
            OleDbParameter[] param = new OleDbParameter[4];
            param[0] = new OleDbParameter("@LOCAL_ID", OleDbType.VarChar);
            param[0].Value = localId;
            param[1] = new OleDbParameter("@LOCAL_SCORM_PATH", OleDbType.VarChar);
            param[1].Value = scormPath;
            param[2] = new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar);
            param[2].Value = courseID;
            param[3] = new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar);
            param[3].Value = userID;
            DataSet set = AccessDBUtil.ExecuteQuery(sql, param);
            if (set.Tables.Count > 0)
            {
                dt = set.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // ToString turns an ID such as 42 into "42". The update and delete methods
                    // here take an int, so this value must be parsed before it is passed to them.
                    id = dt.Rows[0]["ID"].ToString();
                }
            }
            return id;
        }


        /// <summary>
        /// Stores LmsId in LMS_ID for one row and returns true if a row was affected. Parameters
        /// follow the SQL order: LMS_ID first, then ID.
        /// </summary>
        public bool CourseInfo_UpdateLmsReturnId(int id,string LmsId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_COURSE set ");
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
        /// Sets LOCAL_UPLOAD_STATE to 1 for one row. After this the row no longer appears in the
        /// isShowUn queries above, which keep only state 0. Returns false when no row has that ID.
        /// </summary>
        public bool CourseInfo_UpdateStatusById(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_COURSE set ");
            strSql.Append("LOCAL_UPLOAD_STATE=1 ");
            strSql.Append(" where ID=@ID");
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
        /// Overwrites only TITLE, KEYWORD and CONTRIBUTOR; other columns, including
        /// LOCAL_UPLOAD_STATE and LMS_ID, keep their values. The SQL uses ? placeholders, so the
        /// four parameters must stay in the order title, keyword, contributor, id.
        /// </summary>
        public bool CourseInfo_UpdateDataById(int id, string title,string keyword,string contributor)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_COURSE set ");
            strSql.Append("TITLE=?,");
            strSql.Append("KEYWORD=?,");
            strSql.Append("CONTRIBUTOR=? ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {
					new OleDbParameter("@TITLE", OleDbType.VarChar),
					new OleDbParameter("@KEYWORD", OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR", OleDbType.VarChar),
					new OleDbParameter("@ID", OleDbType.BigInt)
					};
            parameters[0].Value = title;
            parameters[1].Value = keyword;
            parameters[2].Value = contributor;
            parameters[3].Value = id;
            // Returns true when at least one row had this ID, and false otherwise.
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
	}
}
