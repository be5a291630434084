/*
 * Reads and writes rows of the LMS_SCORM_KNOWLEAGE table through AccessDBUtil, building SQL text
 * with OleDb parameters that are filled by position, not by name. Add and Update copy about fifty
 * model fields into a parameter array whose order must match the column list, while the smaller
 * updates and deletes change one or a few columns keyed by the numeric ID or by LOCAL_SCORM_ID.
 * The read methods return the first table of the query result, or null when the result holds no
 * table. The path lookup, both course lookups and the counts only see rows whose LOCAL_SCORM_ID is
 * 0 for one LOCAL_USER_ID. Their isShowUn switch narrows this to rows whose LOCAL_UPLOAD_STATE is
 * still 0, the value UpdateStatusById replaces with 1.
 */
using System.Data;
using System.Text;
using System.Data.OleDb;
using Reloader.Model;
using Reloader.Common;

namespace Reloader.DAL
{
    /// <summary>
    /// Holds no fields, so an instance carries no state between calls; each method builds its own
    /// SQL and parameter array and hands both to AccessDBUtil.
    /// </summary>
    public class dLMS_SCORM_KNOWLEAGE : ISelectById
    {
        #region IBaseCommand 成员

        /// <summary>
        /// Inserts one row built from the model and returns whatever AccessDBUtil.ExecuteInsert
        /// reports for it. The column list names fifty columns and leaves out ID, so that column
        /// gets no value from this method.
        /// </summary>
        public int Add(Model.LMS_SCORM_KNOWLEAGE model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into LMS_SCORM_KNOWLEAGE(");
            // This column list and the values list below must name the same fifty entries in the
            // same order, or values land in the wrong columns.
            strSql.Append("LOCAL_ID,LOCAL_UPLOAD_STATE,LOCAL_SCO_PATH,LOCAL_THUMB_PICTURE_PATH,LMS_ID,LMS_SPECIALTY_COURSE_ID,LANGUAGE_TYPE,TITLE,DESCRIPTION,KEYWORD,CONTRIBUTOR,CONTRIBUTOR_UNIT,SUITABLER,CREATOR_PLATFORM_SYS_USER_ID,UPLOAD_TIME,ASSEMBLE_TYPE,OTHER_REQUIRED,TEACH_REQUIRED,VERSION_LIMIT,SOURCE_TYPE,DOWNLOAD_NUMBER,BROWSE_NUMBER,FILE_SIZE,SUITABLE_AREA,SUITABLE_DEGREE,SUITABLE_SCHOOL_TYPE,CAN_VISIT,CAN_DOWNLOAD,FS_THUMB_ID,IS_ESSENCE,INTERACTIVE_TYPE,INTERACTIVE_DEGREE,ITEM_REF,INDEX_URL,DIFFICULTY,IS_DEL,USER_TYPE,COVERAGE,SUITABLE_COURSE,DURATION_LEARNING_TIME,TYPICAL_LEARNING_TIME,LMS_RESOURCE_TYPE_ID,COLLECTION_NUMBER,TEACHER_CAN_DOWNLOAD,STU_CAN_DOWNLOAD,KNOWLEAGE_TYPE,LMS_SPECIALTY,LMS_SPECIALTY_TYPE,LOCAL_SCORM_ID,LOCAL_USER_ID)");
            strSql.Append(" values (");
            strSql.Append("@LOCAL_ID,@LOCAL_UPLOAD_STATE,@LOCAL_SCO_PATH,@LOCAL_THUMB_PICTURE_PATH,@LMS_ID,@LMS_SPECIALTY_COURSE_ID,@LANGUAGE_TYPE,@TITLE,@DESCRIPTION,@KEYWORD,@CONTRIBUTOR,@CONTRIBUTOR_UNIT,@SUITABLER,@CREATOR_PLATFORM_SYS_USER_ID,@UPLOAD_TIME,@ASSEMBLE_TYPE,@OTHER_REQUIRED,@TEACH_REQUIRED,@VERSION_LIMIT,@SOURCE_TYPE,@DOWNLOAD_NUMBER,@BROWSE_NUMBER,@FILE_SIZE,@SUITABLE_AREA,@SUITABLE_DEGREE,@SUITABLE_SCHOOL_TYPE,@CAN_VISIT,@CAN_DOWNLOAD,@FS_THUMB_ID,@IS_ESSENCE,@INTERACTIVE_TYPE,@INTERACTIVE_DEGREE,@ITEM_REF,@INDEX_URL,@DIFFICULTY,@IS_DEL,@USER_TYPE,@COVERAGE,@SUITABLE_COURSE,@DURATION_LEARNING_TIME,@TYPICAL_LEARNING_TIME,@LMS_RESOURCE_TYPE_ID,@COLLECTION_NUMBER,@TEACHER_CAN_DOWNLOAD,@STU_CAN_DOWNLOAD,@KNOWLEAGE_TYPE,@LMS_SPECIALTY,@LMS_SPECIALTY_TYPE,@LOCAL_SCORM_ID,@LOCAL_USER_ID)");
            // These parameters are bound by position, so entry n fills the nth placeholder in the
            // values list and the names only document the match. Inserting a column anywhere means
            // inserting its parameter and its value assignment at the same index in both places.
            OleDbParameter[] parameters ={
					new OleDbParameter("@LOCAL_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_UPLOAD_STATE",OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_SCO_PATH",OleDbType.VarChar),
					new OleDbParameter("@LOCAL_THUMB_PICTURE_PATH",OleDbType.VarChar),
					new OleDbParameter("@LMS_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_COURSE_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LANGUAGE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@TITLE",OleDbType.VarChar,255),
					new OleDbParameter("@DESCRIPTION",OleDbType.VarChar),
					new OleDbParameter("@KEYWORD",OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR",OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR_UNIT",OleDbType.VarChar),
					new OleDbParameter("@SUITABLER",OleDbType.Integer,4),
					new OleDbParameter("@CREATOR_PLATFORM_SYS_USER_ID",OleDbType.VarChar),
					new OleDbParameter("@UPLOAD_TIME",OleDbType.Date),
					new OleDbParameter("@ASSEMBLE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@OTHER_REQUIRED",OleDbType.VarChar),
					new OleDbParameter("@TEACH_REQUIRED",OleDbType.VarChar),
					new OleDbParameter("@VERSION_LIMIT",OleDbType.VarChar),
					new OleDbParameter("@SOURCE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@DOWNLOAD_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@BROWSE_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@FILE_SIZE",OleDbType.VarChar,255),
					new OleDbParameter("@SUITABLE_AREA",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_DEGREE",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_SCHOOL_TYPE",OleDbType.VarChar),
					new OleDbParameter("@CAN_VISIT",OleDbType.Integer,4),
					new OleDbParameter("@CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@FS_THUMB_ID",OleDbType.VarChar),
					new OleDbParameter("@IS_ESSENCE",OleDbType.Integer,4),
					new OleDbParameter("@INTERACTIVE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@INTERACTIVE_DEGREE",OleDbType.Integer,4),
					new OleDbParameter("@ITEM_REF",OleDbType.VarChar),
					new OleDbParameter("@INDEX_URL",OleDbType.VarChar,255),
					new OleDbParameter("@DIFFICULTY",OleDbType.Integer,4),
					new OleDbParameter("@IS_DEL",OleDbType.Integer,4),
					new OleDbParameter("@USER_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@COVERAGE",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_COURSE",OleDbType.VarChar),
					new OleDbParameter("@DURATION_LEARNING_TIME",OleDbType.Integer,4),
					new OleDbParameter("@TYPICAL_LEARNING_TIME",OleDbType.Integer,4),
					new OleDbParameter("@LMS_RESOURCE_TYPE_ID",OleDbType.VarChar,255),
					new OleDbParameter("@COLLECTION_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@TEACHER_CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@STU_CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@KNOWLEAGE_TYPE",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_TYPE",OleDbType.VarChar,255),
                    new OleDbParameter("@LOCAL_SCORM_ID",OleDbType.BigInt),
                    new OleDbParameter("@LOCAL_USER_ID",OleDbType.VarChar)
                                        };
            // Indices 0 to 49 mirror the parameter array one for one; an assignment shifted by one
            // index would push each later field into its neighbour's column, or fail where the
            // types clash.
            parameters[0].Value = model.LOCAL_ID;
            parameters[1].Value = model.LOCAL_UPLOAD_STATE;
            parameters[2].Value = model.LOCAL_SCO_PATH;
            parameters[3].Value = model.LOCAL_THUMB_PICTURE_PATH;
            parameters[4].Value = model.LMS_ID;
            parameters[5].Value = model.LMS_SPECIALTY_COURSE_ID;
            parameters[6].Value = model.LANGUAGE_TYPE;
            parameters[7].Value = model.TITLE;
            parameters[8].Value = model.DESCRIPTION;
            parameters[9].Value = model.KEYWORD;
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
            parameters[22].Value = model.FILE_SIZE;
            parameters[23].Value = model.SUITABLE_AREA;
            parameters[24].Value = model.SUITABLE_DEGREE;
            parameters[25].Value = model.SUITABLE_SCHOOL_TYPE;
            parameters[26].Value = model.CAN_VISIT;
            parameters[27].Value = model.CAN_DOWNLOAD;
            parameters[28].Value = model.FS_THUMB_ID;
            parameters[29].Value = model.IS_ESSENCE;
            parameters[30].Value = model.INTERACTIVE_TYPE;
            parameters[31].Value = model.INTERACTIVE_DEGREE;
            parameters[32].Value = model.ITEM_REF;
            parameters[33].Value = model.INDEX_URL;
            parameters[34].Value = model.DIFFICULTY;
            parameters[35].Value = model.IS_DEL;
            parameters[36].Value = model.USER_TYPE;
            parameters[37].Value = model.COVERAGE;
            parameters[38].Value = model.SUITABLE_COURSE;
            parameters[39].Value = model.DURATION_LEARNING_TIME;
            parameters[40].Value = model.TYPICAL_LEARNING_TIME;
            parameters[41].Value = model.LMS_RESOURCE_TYPE_ID;
            parameters[42].Value = model.COLLECTION_NUMBER;
            parameters[43].Value = model.TEACHER_CAN_DOWNLOAD;
            parameters[44].Value = model.STU_CAN_DOWNLOAD;
            parameters[45].Value = model.KNOWLEAGE_TYPE;
            parameters[46].Value = model.LMS_SPECIALTY;
            parameters[47].Value = model.LMS_SPECIALTY_TYPE;
            // Rows stored with LOCAL_SCORM_ID 0 are the ones that SelectByPathAndCourseId, both
            // SelectByCourseId overloads and the counts can return.
            parameters[48].Value = model.LOCAL_SCORM_ID;
            // LOCAL_USER_ID is what the per-user lookups filter on, and Update leaves it out of
            // its set list, so the owner written here stays with the row.
            parameters[49].Value = model.LOCAL_USER_ID;
            return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);
        }

        /// <summary>
        /// Returns every row attached to one package number. The result is null only when the
        /// returned DataSet holds no table, so callers must test for null as well as for zero rows.
        /// </summary>
        public DataTable SelectByScormId(int scormId)
        {
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_KNOWLEAGE where LOCAL_SCORM_ID=?";
            OleDbParameter[] parameters = { new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer) };
            parameters[0].Value = scormId;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            // Checks for a table before indexing, because Tables[0] on an empty collection would
            // throw.
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        #region ISelect 成员

        /// <summary>
        /// Despite the name, this filters on the numeric ID column rather than LOCAL_ID; that is
        /// the same key that Delete, UpdateStatusById, UpdateDataById and UpdateLmsReturnId use.
        /// </summary>
        public DataTable SelectByLocalId(int id)
        {
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_KNOWLEAGE where ID=?";
            OleDbParameter[] parameters = { new OleDbParameter("@ID", OleDbType.BigInt) };
            parameters[0].Value = id;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Requires both the string LOCAL_ID and the package number to match, so the same LOCAL_ID
        /// stored under two packages yields separate rows. The placeholders are filled in order,
        /// LOCAL_ID first and package number second.
        /// </summary>
        public DataTable SelectByLocalIdAndScormId(string localid, int scormid)
        {
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_KNOWLEAGE where LOCAL_ID=? and LOCAL_SCORM_ID=?";
            OleDbParameter[] parameters = { new OleDbParameter("@LOCAL_ID", OleDbType.VarChar),
                                          new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.BigInt)};
            parameters[0].Value = localid;
            parameters[1].Value = scormid;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Finds the given user's rows for one SCO path and one course whose LOCAL_SCORM_ID is 0.
        /// It returns null only when the query result holds no table.
        /// </summary>
        public DataTable SelectByPathAndCourseId(string path, string courseid, string userID)
        {
            DataTable dt = null;
            string sql = "select * from LMS_SCORM_KNOWLEAGE where LOCAL_SCO_PATH=? and LMS_SPECIALTY_COURSE_ID=? and LOCAL_SCORM_ID=0 and LOCAL_USER_ID=?";   
            // The literal 0 in the SQL takes no placeholder, so only three parameters follow, in
            // the order path, course and user.
            OleDbParameter[] parameters = { new OleDbParameter("@LOCAL_SCO_PATH", OleDbType.VarChar),
                                          new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar),
                                          new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar)};
            parameters[0].Value = path;
            parameters[1].Value = courseid;
            parameters[2].Value = userID;
            DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Counts a user's rows with LOCAL_SCORM_ID 0, grouped by LMS_SPECIALTY_COURSE_ID when
        /// lmsIdType is "1", or by LMS_SPECIALTY otherwise. Both branches alias the key as ID and
        /// the count as Count1, so callers read the same column names either way. Example: if user
        /// U has rows for courses C1, C1 and C2, the result is (C1, 2) and (C2, 1); with isShowUn
        /// set and one C1 row already at state 1, C1 drops to 1.
        /// </summary>
        public DataTable SelectByCourseId(string lmsIdType, bool isShowUn, string userID)
        {
            string sql;
            DataTable dt = null;
            // This is a plain string comparison, so "01", " 1" or null all take the LMS_SPECIALTY
            // branch below.
            if (lmsIdType == "1")
            {
                // isShowUn adds LOCAL_UPLOAD_STATE=0, keeping only rows still at state 0; a row
                // that UpdateStatusById has set to 1 drops out of the count.
                if (isShowUn)
                {
                    // count over the grouping column skips nulls, so a group whose key is null
                    // reports Count1 as 0 rather than its number of rows.
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_SCORM_KNOWLEAGE where LOCAL_SCORM_ID=0 and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                else
                {
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_SCORM_KNOWLEAGE where LOCAL_SCORM_ID=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY_COURSE_ID";
                }
                // Both SQL variants contain only the user placeholder, so one parameter serves
                // either of them.
                OleDbParameter[] parameters ={new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar) };
                parameters[0].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                // Same pattern keyed by LMS_SPECIALTY; the two fixed conditions appear in a
                // different order than in the branch above, which does not change which rows
                // match.
                if (isShowUn)
                {
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_SCORM_KNOWLEAGE where LOCAL_UPLOAD_STATE=0 and LOCAL_SCORM_ID=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                else
                {
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_SCORM_KNOWLEAGE where LOCAL_SCORM_ID=0 and LOCAL_USER_ID=? group by LMS_SPECIALTY";
                }
                OleDbParameter[] parameters ={new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar)};
                    parameters[0].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns full rows for one key value, using the same two switches as the counting
        /// overload: with lmsIdType "1", lmsCourseId is matched against LMS_SPECIALTY_COURSE_ID,
        /// and with anything else against LMS_SPECIALTY. A group from the counts can be opened row
        /// by row by passing its ID here with the same lmsIdType, isShowUn and userID, except a
        /// null key, which an equality test never matches.
        /// </summary>
        public DataTable SelectByCourseId(string lmsCourseId, string lmsIdType, bool isShowUn, string userID)
        {
            string sql;
            DataTable dt = null;
            if (lmsIdType == "1")
            {
                if (isShowUn)
                {
                    sql = "select * from LMS_SCORM_KNOWLEAGE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_SCORM_ID=0 and LOCAL_UPLOAD_STATE=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_SCORM_KNOWLEAGE where LMS_SPECIALTY_COURSE_ID=? and LOCAL_SCORM_ID=0 and LOCAL_USER_ID=?";
                }
                // The key comes first and the user second, matching the placeholder order in both
                // SQL variants of this branch.
                OleDbParameter[] parameters ={new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar),
                                             new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar)};
                parameters[0].Value = lmsCourseId;
                parameters[1].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                if (isShowUn)
                {
                    sql = "select * from LMS_SCORM_KNOWLEAGE where LMS_SPECIALTY=? and LOCAL_UPLOAD_STATE=0 and LOCAL_SCORM_ID=0 and LOCAL_USER_ID=?";
                }
                else
                {
                    sql = "select * from LMS_SCORM_KNOWLEAGE where LMS_SPECIALTY=? and LOCAL_SCORM_ID=0 and LOCAL_USER_ID=?";
                }

                // In this branch lmsCourseId is bound against LMS_SPECIALTY; only the parameter
                // name follows the column, and the value passed is the same.
                OleDbParameter[] parameters ={new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar),
                                              new OleDbParameter("@LOCAL_USER_ID", OleDbType.VarChar)};
                    parameters[0].Value = lmsCourseId;
                    parameters[1].Value = userID;
                DataSet ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }
        #endregion

        #endregion
        #region IBaseActionCommand 成员

        /// <summary>
        /// Rewrites forty-eight columns of every row that matches the model's LOCAL_ID, course ID
        /// and LOCAL_SCORM_ID. LOCAL_SCORM_ID and LOCAL_USER_ID are not in the set list, so this
        /// method never moves a row to another package or user. LOCAL_ID and the course ID are set
        /// to the same model values the where clause searches for, so those two columns end up
        /// unchanged.
        /// </summary>
        public bool Update(Model.LMS_SCORM_KNOWLEAGE model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_KNOWLEAGE set ");
            strSql.Append("LOCAL_ID=@LOCAL_ID,");
            strSql.Append("LOCAL_UPLOAD_STATE=@LOCAL_UPLOAD_STATE,");
            strSql.Append("LOCAL_SCO_PATH=@LOCAL_SCO_PATH,");
            strSql.Append("LOCAL_THUMB_PICTURE_PATH=@LOCAL_THUMB_PICTURE_PATH,");
            strSql.Append("LMS_ID=@LMS_ID,");
            strSql.Append("LMS_SPECIALTY_COURSE_ID=@LMS_SPECIALTY_COURSE_ID,");
            strSql.Append("LANGUAGE_TYPE=@LANGUAGE_TYPE,");
            strSql.Append("TITLE=@TITLE,");
            strSql.Append("DESCRIPTION=@DESCRIPTION,");
            strSql.Append("KEYWORD=@KEYWORD,");
            strSql.Append("CONTRIBUTOR=@CONTRIBUTOR,");
            strSql.Append("CONTRIBUTOR_UNIT=@CONTRIBUTOR_UNIT,");
            strSql.Append("SUITABLER=@SUITABLER,");
            strSql.Append("CREATOR_PLATFORM_SYS_USER_ID=@CREATOR_PLATFORM_SYS_USER_ID,");
            strSql.Append("UPLOAD_TIME=@UPLOAD_TIME,");
            strSql.Append("ASSEMBLE_TYPE=@ASSEMBLE_TYPE,");
            strSql.Append("OTHER_REQUIRED=@OTHER_REQUIRED,");
            strSql.Append("TEACH_REQUIRED=@TEACH_REQUIRED,");
            strSql.Append("VERSION_LIMIT=@VERSION_LIMIT,");
            strSql.Append("SOURCE_TYPE=@SOURCE_TYPE,");
            strSql.Append("DOWNLOAD_NUMBER=@DOWNLOAD_NUMBER,");
            strSql.Append("BROWSE_NUMBER=@BROWSE_NUMBER,");
            strSql.Append("FILE_SIZE=@FILE_SIZE,");
            strSql.Append("SUITABLE_AREA=@SUITABLE_AREA,");
            strSql.Append("SUITABLE_DEGREE=@SUITABLE_DEGREE,");
            strSql.Append("SUITABLE_SCHOOL_TYPE=@SUITABLE_SCHOOL_TYPE,");
            strSql.Append("CAN_VISIT=@CAN_VISIT,");
            strSql.Append("CAN_DOWNLOAD=@CAN_DOWNLOAD,");
            strSql.Append("FS_THUMB_ID=@FS_THUMB_ID,");
            strSql.Append("IS_ESSENCE=@IS_ESSENCE,");
            strSql.Append("INTERACTIVE_TYPE=@INTERACTIVE_TYPE,");
            strSql.Append("INTERACTIVE_DEGREE=@INTERACTIVE_DEGREE,");
            strSql.Append("ITEM_REF=@ITEM_REF,");
            strSql.Append("INDEX_URL=@INDEX_URL,");
            strSql.Append("DIFFICULTY=@DIFFICULTY,");
            strSql.Append("IS_DEL=@IS_DEL,");
            strSql.Append("USER_TYPE=@USER_TYPE,");
            strSql.Append("COVERAGE=@COVERAGE,");
            strSql.Append("SUITABLE_COURSE=@SUITABLE_COURSE,");
            strSql.Append("DURATION_LEARNING_TIME=@DURATION_LEARNING_TIME,");
            strSql.Append("TYPICAL_LEARNING_TIME=@TYPICAL_LEARNING_TIME,");
            strSql.Append("LMS_RESOURCE_TYPE_ID=@LMS_RESOURCE_TYPE_ID,");
            strSql.Append("COLLECTION_NUMBER=@COLLECTION_NUMBER,");
            strSql.Append("TEACHER_CAN_DOWNLOAD=@TEACHER_CAN_DOWNLOAD,");
            strSql.Append("STU_CAN_DOWNLOAD=@STU_CAN_DOWNLOAD,");
            strSql.Append("KNOWLEAGE_TYPE=@KNOWLEAGE_TYPE,");
            strSql.Append("LMS_SPECIALTY=@LMS_SPECIALTY,");
            strSql.Append("LMS_SPECIALTY_TYPE=@LMS_SPECIALTY_TYPE");
            // Rows are keyed here by local ID plus course ID and package ID, not by the numeric ID
            // column the other update and delete methods use. Every row sharing all three values is
            // rewritten.
            strSql.Append(" where LOCAL_ID=@LOCAL_ID and LMS_SPECIALTY_COURSE_ID=@LMS_SPECIALTY_COURSE_ID and LOCAL_SCORM_ID=@LOCAL_SCORM_ID");
            // Parameters are bound in order, so entries 48 to 50 fill the three placeholders in the
            // where clause, even though their names differ from the placeholders there. Adding or
            // removing a set column means shifting these three to stay last.
            OleDbParameter[] parameters ={
					new OleDbParameter("@LOCAL_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_UPLOAD_STATE",OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_SCO_PATH",OleDbType.VarChar),
					new OleDbParameter("@LOCAL_THUMB_PICTURE_PATH",OleDbType.VarChar),
					new OleDbParameter("@LMS_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_COURSE_ID",OleDbType.VarChar,255),
					new OleDbParameter("@LANGUAGE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@TITLE",OleDbType.VarChar,255),
					new OleDbParameter("@DESCRIPTION",OleDbType.VarChar),
					new OleDbParameter("@KEYWORD",OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR",OleDbType.VarChar),
					new OleDbParameter("@CONTRIBUTOR_UNIT",OleDbType.VarChar),
					new OleDbParameter("@SUITABLER",OleDbType.Integer,4),
					new OleDbParameter("@CREATOR_PLATFORM_SYS_USER_ID",OleDbType.VarChar),
					new OleDbParameter("@UPLOAD_TIME",OleDbType.Date),
					new OleDbParameter("@ASSEMBLE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@OTHER_REQUIRED",OleDbType.VarChar),
					new OleDbParameter("@TEACH_REQUIRED",OleDbType.VarChar),
					new OleDbParameter("@VERSION_LIMIT",OleDbType.VarChar),
					new OleDbParameter("@SOURCE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@DOWNLOAD_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@BROWSE_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@FILE_SIZE",OleDbType.VarChar,255),
					new OleDbParameter("@SUITABLE_AREA",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_DEGREE",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_SCHOOL_TYPE",OleDbType.VarChar),
					new OleDbParameter("@CAN_VISIT",OleDbType.Integer,4),
					new OleDbParameter("@CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@FS_THUMB_ID",OleDbType.VarChar),
					new OleDbParameter("@IS_ESSENCE",OleDbType.Integer,4),
					new OleDbParameter("@INTERACTIVE_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@INTERACTIVE_DEGREE",OleDbType.Integer,4),
					new OleDbParameter("@ITEM_REF",OleDbType.VarChar),
					new OleDbParameter("@INDEX_URL",OleDbType.VarChar,255),
					new OleDbParameter("@DIFFICULTY",OleDbType.Integer,4),
					new OleDbParameter("@IS_DEL",OleDbType.Integer,4),
					new OleDbParameter("@USER_TYPE",OleDbType.Integer,4),
					new OleDbParameter("@COVERAGE",OleDbType.VarChar),
					new OleDbParameter("@SUITABLE_COURSE",OleDbType.VarChar),
					new OleDbParameter("@DURATION_LEARNING_TIME",OleDbType.Integer,4),
					new OleDbParameter("@TYPICAL_LEARNING_TIME",OleDbType.Integer,4),
					new OleDbParameter("@LMS_RESOURCE_TYPE_ID",OleDbType.VarChar,255),
					new OleDbParameter("@COLLECTION_NUMBER",OleDbType.Integer,4),
					new OleDbParameter("@TEACHER_CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@STU_CAN_DOWNLOAD",OleDbType.Integer,4),
					new OleDbParameter("@KNOWLEAGE_TYPE",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY",OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_TYPE",OleDbType.VarChar,255),
					new OleDbParameter("@WHERE_LOCAL_ID",OleDbType.VarChar,255),
					new OleDbParameter("@WHERE_LMS_SPECIALTY_COURSE_ID",OleDbType.VarChar,255),
					new OleDbParameter("@WHERE_LOCAL_SCORM_ID",OleDbType.BigInt)
                                        };
            // Indices 0 to 47 follow the set list one for one.
            parameters[0].Value = model.LOCAL_ID;
            parameters[1].Value = model.LOCAL_UPLOAD_STATE;
            parameters[2].Value = model.LOCAL_SCO_PATH;
            parameters[3].Value = model.LOCAL_THUMB_PICTURE_PATH;
            parameters[4].Value = model.LMS_ID;
            parameters[5].Value = model.LMS_SPECIALTY_COURSE_ID;
            parameters[6].Value = model.LANGUAGE_TYPE;
            parameters[7].Value = model.TITLE;
            parameters[8].Value = model.DESCRIPTION;
            parameters[9].Value = model.KEYWORD;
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
            parameters[22].Value = model.FILE_SIZE;
            parameters[23].Value = model.SUITABLE_AREA;
            parameters[24].Value = model.SUITABLE_DEGREE;
            parameters[25].Value = model.SUITABLE_SCHOOL_TYPE;
            parameters[26].Value = model.CAN_VISIT;
            parameters[27].Value = model.CAN_DOWNLOAD;
            parameters[28].Value = model.FS_THUMB_ID;
            parameters[29].Value = model.IS_ESSENCE;
            parameters[30].Value = model.INTERACTIVE_TYPE;
            parameters[31].Value = model.INTERACTIVE_DEGREE;
            parameters[32].Value = model.ITEM_REF;
            parameters[33].Value = model.INDEX_URL;
            parameters[34].Value = model.DIFFICULTY;
            parameters[35].Value = model.IS_DEL;
            parameters[36].Value = model.USER_TYPE;
            parameters[37].Value = model.COVERAGE;
            parameters[38].Value = model.SUITABLE_COURSE;
            parameters[39].Value = model.DURATION_LEARNING_TIME;
            parameters[40].Value = model.TYPICAL_LEARNING_TIME;
            parameters[41].Value = model.LMS_RESOURCE_TYPE_ID;
            parameters[42].Value = model.COLLECTION_NUMBER;
            parameters[43].Value = model.TEACHER_CAN_DOWNLOAD;
            parameters[44].Value = model.STU_CAN_DOWNLOAD;
            parameters[45].Value = model.KNOWLEAGE_TYPE;
            parameters[46].Value = model.LMS_SPECIALTY;
            parameters[47].Value = model.LMS_SPECIALTY_TYPE;
            // These repeat the values already bound at indices 0 and 5, plus the package number,
            // to fill the where clause. A model whose key fields were changed after it was read
            // matches rows by the new values, and the method returns false if no such row exists.
            parameters[48].Value = model.LOCAL_ID;
            parameters[49].Value = model.LMS_SPECIALTY_COURSE_ID;
            parameters[50].Value = model.LOCAL_SCORM_ID;
            int rows = AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters);
            // Any positive count gives true, so an update that touches two rows sharing the same
            // key triple also reports success.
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
        /// Stores LmsId in the LMS_ID column of the row whose numeric ID is id and leaves all other
        /// columns alone. It returns false when no row has that ID, and its two parameters are
        /// bound in order, LMS_ID first.
        /// </summary>
        public bool UpdateLmsReturnId(string LmsId, int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_KNOWLEAGE set ");
            strSql.Append("LMS_ID=@LMS_ID ");
            strSql.Append(" where ID=@ID");
            OleDbParameter[] parameters ={                                        
					new OleDbParameter("@LMS_ID",OleDbType.VarChar,255),
					new OleDbParameter("@ID",OleDbType.BigInt)
                                        };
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
        /// Sets LOCAL_UPLOAD_STATE to 1 on the row with numeric ID id, which takes that row out of
        /// the isShowUn lookups and counts that keep only state 0. The 1 is literal SQL, so the ID
        /// is the only parameter.
        /// </summary>
        public bool UpdateStatusById(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_KNOWLEAGE set ");
            strSql.Append("LOCAL_UPLOAD_STATE=1 ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters ={
					new OleDbParameter("@ID",OleDbType.BigInt)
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
        /// Overwrites four text columns of the row with numeric ID id; indexfile is stored in
        /// INDEX_URL. The five placeholders are filled in the order title, keyword, contributor,
        /// index file and id. Example: UpdateDataById(7, "T", "k", "c", "index.html") sets TITLE to
        /// "T" and INDEX_URL to "index.html" on row 7, and returns true if row 7 exists.
        /// </summary>
        public bool UpdateDataById(int id, string title, string keyword, string contributor, string indexfile)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_SCORM_KNOWLEAGE set ");
            strSql.Append("TITLE=?,");
            strSql.Append("KEYWORD=?,");
            strSql.Append("CONTRIBUTOR=?,");
            strSql.Append("INDEX_URL=? ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters ={
                                        new OleDbParameter("@TITLE",OleDbType.VarChar),	
                                        new OleDbParameter("@KEYWORD",OleDbType.VarChar),
                                        new OleDbParameter("@CONTRIBUTOR",OleDbType.VarChar),
                                        new OleDbParameter("@INDEX_URL",OleDbType.VarChar),                                     
					new OleDbParameter("@ID",OleDbType.BigInt)
                                        };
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

        /// <summary>
        /// Removes the rows whose numeric ID equals id and returns false when nothing matched, for
        /// example for an ID that was already deleted.
        /// </summary>
        public bool Delete(int id)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from LMS_SCORM_KNOWLEAGE ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters ={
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
        /// Removes every row whose LOCAL_SCORM_ID equals scormId in one statement and returns true
        /// if at least one row was removed. Passing 0 would also remove every row the path and
        /// course lookups work with, because those lookups all require LOCAL_SCORM_ID to be 0.
        /// </summary>
        public bool DeleteByScormId(int scormId)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from LMS_SCORM_KNOWLEAGE ");
            strSql.Append(" where LOCAL_SCORM_ID=?");
            OleDbParameter[] parameters ={
					new OleDbParameter("@LOCAL_SCORM_ID", OleDbType.Integer)
                                        };
            parameters[0].Value = scormId;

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
