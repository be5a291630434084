/*
 * Reads and writes rows of the Access LMS_RESOURCE_DOC table through the AccessDBUtil helper,
 * using OleDb commands whose placeholders are bound by position. So each parameter array must
 * follow the order of the placeholders in its SQL. Queries return either raw DataTables or,
 * through ConvertDocs, LMS_RESOURCE_DOC models built lazily with lenient per-column conversion.
 * Update methods track a row's progress: UpdateLmsReturnId stores the LMS_ID, UpdateStatusById
 * marks the row uploaded, and UpdateDataById writes to the LMS_RESOURCE_WEBSITE table instead.
 * Batch update and delete take string IDs, keep only those that parse as integers, and write them
 * directly into an IN list. The class holds no state, so its methods can be called in any order.
 */
using Reloader.Common;
using Reloader.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;

namespace Reloader.DAL
{
    /// <summary>
    /// Stateless data-access class; each call builds its own SQL and parameter array and hands both
    /// to AccessDBUtil.
    /// </summary>
    public class dLMS_RESOURCE_DOC
    {
        /// <summary>
        /// Inserts one row with 33 columns taken from the model; ID is not listed, so the database
        /// supplies it. The int result is passed through unchanged from AccessDBUtil.ExecuteInsert.
        /// </summary>
        public int Add(LMS_RESOURCE_DOC model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into LMS_RESOURCE_DOC(");
            strSql.Append("LOCAL_ID,LOCAL_SOURCE_TYPE,LOCAL_UPLOAD_STATE,LOCAL_RESOURCE_PATH,LOCAL_THUMB_PICTURE_PATH,LMS_ID,LMS_SPECIALTY_COURSE_ID,LMS_RESOURCE_TYPE_ID,LMS_RESOURCE_MATERIAL_TYPE_ID,TITLE,DESCRIPTION,KEYWORD,CONTRIBUTOR,CONTRIBUTOR_UNIT,PLATFORM_SYS_USER_ID,UPLOAD_TIME,IS_DEL,SUITABLE_SCHOOL,SUITABLE_EDUCATION,SUITABLE_COURSE,SUITABLE_AREA,FILE_SIZE,DOWNLOAD_NUMBER,VIEW_NUMBER,COLLECTION_NUMBER,PERMISSION_STATUS,IS_BOUTIQUE,FS_THUMB_ID,SOURCE_TYPE,TEACHER_CAN_DOWNLOAD,STU_CAN_DOWNLOAD,LMS_SPECIALTY,LMS_SPECIALTY_TYPE)");
            strSql.Append(" values (");
            strSql.Append("@LOCAL_ID,@LOCAL_SOURCE_TYPE,@LOCAL_UPLOAD_STATE,@LOCAL_RESOURCE_PATH,@LOCAL_THUMB_PICTURE_PATH,@LMS_ID,@LMS_SPECIALTY_COURSE_ID,@LMS_RESOURCE_TYPE_ID,@LMS_RESOURCE_MATERIAL_TYPE_ID,@TITLE,@DESCRIPTION,@KEYWORD,@CONTRIBUTOR,@CONTRIBUTOR_UNIT,@PLATFORM_SYS_USER_ID,@UPLOAD_TIME,@IS_DEL,@SUITABLE_SCHOOL,@SUITABLE_EDUCATION,@SUITABLE_COURSE,@SUITABLE_AREA,@FILE_SIZE,@DOWNLOAD_NUMBER,@VIEW_NUMBER,@COLLECTION_NUMBER,@PERMISSION_STATUS,@IS_BOUTIQUE,@FS_THUMB_ID,@SOURCE_TYPE,@TEACHER_CAN_DOWNLOAD,@STU_CAN_DOWNLOAD,@LMS_SPECIALTY,@LMS_SPECIALTY_TYPE)");
            // OleDb matches these parameters to the placeholders by their place in the array, not
            // by their names. A column added to the INSERT must be added at the same position here
            // and in the value assignments below.
            OleDbParameter[] parameters = {
					new OleDbParameter("@LOCAL_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LOCAL_SOURCE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_UPLOAD_STATE", OleDbType.Integer,4),
					new OleDbParameter("@LOCAL_RESOURCE_PATH", OleDbType.VarChar,0),
					new OleDbParameter("@LOCAL_THUMB_PICTURE_PATH", OleDbType.VarChar,0),
					new OleDbParameter("@LMS_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_RESOURCE_TYPE_ID", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_RESOURCE_MATERIAL_TYPE_ID", OleDbType.VarChar,255),
					new OleDbParameter("@TITLE", OleDbType.VarChar,0),
					new OleDbParameter("@DESCRIPTION", OleDbType.VarChar,255),
					new OleDbParameter("@KEYWORD", OleDbType.VarChar,255),
					new OleDbParameter("@CONTRIBUTOR", OleDbType.VarChar,0),
					new OleDbParameter("@CONTRIBUTOR_UNIT", OleDbType.VarChar,0),
					new OleDbParameter("@PLATFORM_SYS_USER_ID", OleDbType.VarChar,255),
					new OleDbParameter("@UPLOAD_TIME", OleDbType.Date),
					new OleDbParameter("@IS_DEL", OleDbType.Integer,4),
					new OleDbParameter("@SUITABLE_SCHOOL", OleDbType.VarChar,0),
					new OleDbParameter("@SUITABLE_EDUCATION", OleDbType.VarChar,0),
					new OleDbParameter("@SUITABLE_COURSE", OleDbType.VarChar,0),
					new OleDbParameter("@SUITABLE_AREA", OleDbType.VarChar,255),
					new OleDbParameter("@FILE_SIZE", OleDbType.VarChar,255),
					new OleDbParameter("@DOWNLOAD_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@VIEW_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@COLLECTION_NUMBER", OleDbType.Integer,4),
					new OleDbParameter("@PERMISSION_STATUS", OleDbType.Integer,4),
					new OleDbParameter("@IS_BOUTIQUE", OleDbType.Integer,4),
					new OleDbParameter("@FS_THUMB_ID", OleDbType.VarChar,0),
					new OleDbParameter("@SOURCE_TYPE", OleDbType.Integer,4),
					new OleDbParameter("@TEACHER_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@STU_CAN_DOWNLOAD", OleDbType.Integer,4),
					new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar,255),
					new OleDbParameter("@LMS_SPECIALTY_TYPE", OleDbType.VarChar,255)};
            // Each index must match the parameter created at that position above; an index that is
            // off by one silently writes a value into the wrong column.
            parameters[0].Value = model.LOCAL_ID;
            parameters[1].Value = model.LOCAL_SOURCE_TYPE;
            parameters[2].Value = model.LOCAL_UPLOAD_STATE;
            parameters[3].Value = model.LOCAL_RESOURCE_PATH;
            parameters[4].Value = model.LOCAL_THUMB_PICTURE_PATH;
            parameters[5].Value = model.LMS_ID;
            parameters[6].Value = model.LMS_SPECIALTY_COURSE_ID;
            parameters[7].Value = model.LMS_RESOURCE_TYPE_ID;
            parameters[8].Value = model.LMS_RESOURCE_MATERIAL_TYPE_ID;
            parameters[9].Value = model.TITLE;
            parameters[10].Value = model.DESCRIPTION;
            parameters[11].Value = model.KEYWORD;
            parameters[12].Value = model.CONTRIBUTOR;
            parameters[13].Value = model.CONTRIBUTOR_UNIT;
            parameters[14].Value = model.PLATFORM_SYS_USER_ID;
            parameters[15].Value = model.UPLOAD_TIME;
            parameters[16].Value = model.IS_DEL;
            parameters[17].Value = model.SUITABLE_SCHOOL;
            parameters[18].Value = model.SUITABLE_EDUCATION;
            parameters[19].Value = model.SUITABLE_COURSE;
            parameters[20].Value = model.SUITABLE_AREA;
            parameters[21].Value = model.FILE_SIZE;
            parameters[22].Value = model.DOWNLOAD_NUMBER;
            parameters[23].Value = model.VIEW_NUMBER;
            parameters[24].Value = model.COLLECTION_NUMBER;
            parameters[25].Value = model.PERMISSION_STATUS;
            parameters[26].Value = model.IS_BOUTIQUE;
            parameters[27].Value = model.FS_THUMB_ID;
            parameters[28].Value = model.SOURCE_TYPE;
            parameters[29].Value = model.TEACHER_CAN_DOWNLOAD;
            parameters[30].Value = model.STU_CAN_DOWNLOAD;
            parameters[31].Value = model.LMS_SPECIALTY;
            parameters[32].Value = model.LMS_SPECIALTY_TYPE;

            return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);
        }

        /// <summary>
        /// Looks up by the table's ID column and returns the first mapped model, or null when no
        /// row or no table comes back.
        /// </summary>
        public LMS_RESOURCE_DOC SelectByLocalId(int id)
        {
            DataTable dt = null;
            string sql = "select * from LMS_RESOURCE_DOC where ID=?";
            OleDbParameter[] parameters = {
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = id;
            // The query result is a DataSet; a missing table leaves dt null, and ConvertDocs then
            // yields nothing.
            var ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            // ConvertDocs is lazy, so FirstOrDefault converts only the first row and stops.
            return ConvertDocs(dt).FirstOrDefault();
        }

        /// <summary>
        /// Returns the raw rows whose local path and course ID both equal the given strings, or
        /// null if the query produced no table. Both comparisons are exact equality.
        /// </summary>
        public DataTable SelectByPathAndCourseId(string path, string courseid)
        {
            DataTable dt = null;
            string sql = "select * from LMS_RESOURCE_DOC where LOCAL_RESOURCE_PATH=? and LMS_SPECIALTY_COURSE_ID=?";
            OleDbParameter[] parameters = {
                    new OleDbParameter("@LOCAL_RESOURCE_PATH", OleDbType.VarChar),
                    new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar)};
            parameters[0].Value = path;
            parameters[1].Value = courseid;
            var ds = AccessDBUtil.ExecuteQuery(sql, parameters);
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Returns one row per group: the group key is aliased ID and the row count is aliased
        /// Count1.
        /// </summary>
        public DataTable SelectByCourseId(string lmsIdType,bool isShowUn)
        {
            string sql = "";
            DataTable dt = null;

            // Only the exact string "1" groups by LMS_SPECIALTY_COURSE_ID. Any other value,
            // including null, groups by LMS_SPECIALTY.
            if (lmsIdType == "1")
            {
                // When isShowUn is true, only rows with LOCAL_UPLOAD_STATE=0 are counted.
                // UpdateStatusById moves a row out of that state by setting it to 1.
                if(isShowUn)
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_RESOURCE_DOC where LOCAL_UPLOAD_STATE=0 group by LMS_SPECIALTY_COURSE_ID";
                else
                    sql = "select LMS_SPECIALTY_COURSE_ID as ID,count(LMS_SPECIALTY_COURSE_ID) as Count1 from LMS_RESOURCE_DOC  group by LMS_SPECIALTY_COURSE_ID";
                var ds = AccessDBUtil.ExecuteQuery(sql);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                if (isShowUn)
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_RESOURCE_DOC where  LOCAL_UPLOAD_STATE=0 group by LMS_SPECIALTY";
                else
                    sql = "select LMS_SPECIALTY as ID,count(LMS_SPECIALTY) as Count1 from LMS_RESOURCE_DOC  group by LMS_SPECIALTY";
                var ds = AccessDBUtil.ExecuteQuery(sql);

                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            return dt;
        }

        /// <summary>
        /// Overload that lists the full rows of one group. lmsCourseId is compared with
        /// LMS_SPECIALTY_COURSE_ID when lmsIdType is "1" and with LMS_SPECIALTY otherwise. With
        /// isShowUn set, the rows are limited to LOCAL_UPLOAD_STATE=0.
        /// </summary>
        public DataTable SelectByCourseId(string lmsCourseId,string lmsIdType, bool isShowUn)
        {
            string sql = "";
            DataTable dt = null;

            if (lmsIdType == "1")
            {
                if(isShowUn)
                    sql = "select * from LMS_RESOURCE_DOC where LMS_SPECIALTY_COURSE_ID=? and LOCAL_UPLOAD_STATE=0";
                else
                    sql = "select * from LMS_RESOURCE_DOC where LMS_SPECIALTY_COURSE_ID=?";
                OleDbParameter[] parameters = {
                    new OleDbParameter("@LMS_SPECIALTY_COURSE_ID", OleDbType.VarChar)};
                parameters[0].Value = lmsCourseId;
                var ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
            else
            {
                if (isShowUn)
                    sql = "select * from LMS_RESOURCE_DOC where LMS_SPECIALTY=? and LOCAL_UPLOAD_STATE=0";
                else
                    sql = "select * from LMS_RESOURCE_DOC where LMS_SPECIALTY=?";
                OleDbParameter[] parameters = {
                    new OleDbParameter("@LMS_SPECIALTY", OleDbType.VarChar)};
                parameters[0].Value = lmsCourseId;
                var ds = AccessDBUtil.ExecuteQuery(sql, parameters);
                if (ds.Tables.Count > 0)
                {
                    dt = ds.Tables[0];
                }
            }
           
            return dt;
        }

        /// <summary>
        /// Writes the LMS_ID for the row with the given ID. Returns true only if at least one row
        /// was affected, so an unknown ID gives false.
        /// </summary>
        public bool UpdateLmsReturnId(string LmsId, int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_DOC set ");
            strSql.Append("LMS_ID=@LMS_ID ");
            strSql.Append(" where ID=@ID");

            OleDbParameter[] parameters = {
					new OleDbParameter("@LMS_ID", OleDbType.VarChar,255),
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = LmsId;
            parameters[1].Value = id;

            // The @-named placeholders are still bound in array order: LMS_ID first, then ID.
            if (AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Marks a row as uploaded by setting LOCAL_UPLOAD_STATE to 1 and stamping UPLOAD_TIME.
        /// After this the row drops out of the isShowUn queries.
        /// </summary>
        public bool UpdateStatusById(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_DOC set ");
            strSql.Append("LOCAL_UPLOAD_STATE=1,UPLOAD_TIME=?");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@UPLOAD_TIME", OleDbType.Date),
					new OleDbParameter("@ID", OleDbType.BigInt)};
            // DateTime.Now is the local clock time. The array order (time, then ID) matches the
            // two ? placeholders.
            parameters[0].Value = DateTime.Now;
            parameters[1].Value = id;

            if (AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Updates TITLE, KEYWORD, CONTRIBUTOR and ENTRY_PATH (set from indexfile) in
        /// LMS_RESOURCE_WEBSITE for the given ID. Returns true if any row changed.
        /// </summary>
        public bool UpdateDataById(int id,string title,string keyword,string contributor,string indexfile)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update LMS_RESOURCE_WEBSITE set ");
            strSql.Append("TITLE=?,");
            strSql.Append("KEYWORD=?,");
            strSql.Append("CONTRIBUTOR=?,");
            strSql.Append("ENTRY_PATH=? ");
            strSql.Append(" where ID=?");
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

            if (AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the same set of column values to many rows at once. Each dictionary key is a
        /// column name and each value is written as text.
        /// </summary>
        public void UpdateDocument(IEnumerable<string> ids, Dictionary<string, string> dictUpdateValue)
        {
            // An empty dictionary returns before ids is enumerated, so no SQL runs.
            if (!dictUpdateValue.Any())
            {
                return;
            }

            // The keys are put into the SQL text as column names, so they must be real column
            // names. For example, {TITLE:"a", KEYWORD:null} gives "TITLE=?,KEYWORD=?".
            string updateCondition = string.Join(",", dictUpdateValue.Select(keyPair => $"{keyPair.Key}=?"));
            // This enumerates the dictionary in the same order as the SET clause above, which
            // keeps each value aligned with its ?. A null value is stored as an empty string, so
            // the example above binds "a" and "".
            OleDbParameter[] parameters = dictUpdateValue
                .Select(keyPair => new OleDbParameter("@" + keyPair.Key, OleDbType.VarChar) { Value = keyPair.Value ?? string.Empty })
                .ToArray();
            // Only IDs that parse as long are kept. For example, ["3","x","7"] becomes "3,7" and
            // the WHERE clause reads ID in (3,7). If none are valid, the method returns without
            // touching the database.
            string idList = string.Join(",", ids.Where(IsNumericId));
            if (idList.Length == 0)
            {
                return;
            }

            // The final statement has one ? per dictionary entry and no placeholder for the IDs,
            // which are written into the text.
            string sql = $@"
update LMS_RESOURCE_DOC
set {updateCondition} 
where ID in ({idList})
";
            AccessDBUtil.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Deletes a single row by ID. Returns true when at least one row was removed and false
        /// when no row matched.
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from LMS_RESOURCE_DOC ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {
					new OleDbParameter("@ID", OleDbType.BigInt)};
            parameters[0].Value = id;

            if (AccessDBUtil.ExecuteNonQuery(strSql.ToString(), parameters) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes every row whose ID is in the list. Entries that are not numeric are ignored
        /// rather than rejected.
        /// </summary>
        public void Delete(IEnumerable<string> ids)
        {
            // The empty check enumerates ids once, and the filter below enumerates it again. A
            // sequence that can be enumerated only once would therefore reach the filter already
            // used.
            if (!ids.Any())
                return;
            // For example, ["4","abc","9"] gives "4,9". Because IsNumericId has filtered the list,
            // only integer text reaches the SQL.
            string idList = string.Join(",", ids.Where(IsNumericId));
            if (idList.Length == 0)
                return;
            string sql = $@"
delete from LMS_RESOURCE_DOC
where ID in ({idList})
";
            AccessDBUtil.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Maps each DataTable row to a model through a yield iterator. Conversion happens only
        /// when the caller enumerates the result, and a null table yields an empty sequence.
        /// </summary>
        public IEnumerable<LMS_RESOURCE_DOC> ConvertDocs(DataTable dt)
        {
            if (dt != null)
            {
                foreach (var row in dt.AsEnumerable())
                {
                    // ID is parsed strictly with int.Parse, so a row whose ID is empty or not an
                    // int throws FormatException or OverflowException. Every other column goes
                    // through GetValue, which falls back to a default instead.
                    LMS_RESOURCE_DOC model = new LMS_RESOURCE_DOC
                    {
                        ID = int.Parse(row["ID"].ToString()),
                        LOCAL_ID = GetValue<string>(row["LOCAL_ID"]),
                        LOCAL_SOURCE_TYPE = GetValue<int>(row["LOCAL_SOURCE_TYPE"]),
                        LOCAL_UPLOAD_STATE = GetValue<int>(row["LOCAL_UPLOAD_STATE"]),
                        LOCAL_RESOURCE_PATH = GetStringValue(row["LOCAL_RESOURCE_PATH"]),
                        LOCAL_THUMB_PICTURE_PATH = GetStringValue(row["LOCAL_THUMB_PICTURE_PATH"]),
                        LMS_ID = GetStringValue(row["LMS_ID"]),
                        LMS_SPECIALTY_COURSE_ID = GetStringValue(row["LMS_SPECIALTY_COURSE_ID"]),
                        LMS_RESOURCE_TYPE_ID = GetStringValue(row["LMS_RESOURCE_TYPE_ID"]),
                        LMS_RESOURCE_MATERIAL_TYPE_ID = GetStringValue(row["LMS_RESOURCE_MATERIAL_TYPE_ID"]),
                        TITLE = GetStringValue(row["TITLE"]),
                        DESCRIPTION = GetStringValue(row["DESCRIPTION"]),
                        KEYWORD = GetStringValue(row["KEYWORD"]),
                        CONTRIBUTOR = GetStringValue(row["CONTRIBUTOR"]),
                        CONTRIBUTOR_UNIT = GetStringValue(row["CONTRIBUTOR_UNIT"]),
                        PLATFORM_SYS_USER_ID = GetStringValue(row["PLATFORM_SYS_USER_ID"]),
                        UPLOAD_TIME = GetValue(row["UPLOAD_TIME"], default(DateTime)),
                        IS_DEL = GetValue<int>(row["IS_DEL"]),
                        SUITABLE_SCHOOL = GetStringValue(row["SUITABLE_SCHOOL"]),
                        SUITABLE_EDUCATION = GetStringValue(row["SUITABLE_EDUCATION"]),
                        SUITABLE_COURSE = GetStringValue(row["SUITABLE_COURSE"]),
                        SUITABLE_AREA = GetStringValue(row["SUITABLE_AREA"]),
                        FILE_SIZE = GetStringValue(row["FILE_SIZE"],"0"),
                        DOWNLOAD_NUMBER = GetValue<int>(row["DOWNLOAD_NUMBER"]),
                        VIEW_NUMBER = GetValue<int>(row["VIEW_NUMBER"]),
                        COLLECTION_NUMBER = GetValue<int>(row["COLLECTION_NUMBER"]),
                        PERMISSION_STATUS = GetValue<int>(row["PERMISSION_STATUS"]),
                        IS_BOUTIQUE = GetValue<int>(row["IS_BOUTIQUE"]),
                        FS_THUMB_ID = GetStringValue(row["FS_THUMB_ID"]),
                        SOURCE_TYPE = GetValue<int>(row["SOURCE_TYPE"]),
                        TEACHER_CAN_DOWNLOAD = GetValue<int>(row["TEACHER_CAN_DOWNLOAD"]),
                        STU_CAN_DOWNLOAD = GetValue<int>(row["STU_CAN_DOWNLOAD"]),
                        LMS_SPECIALTY = GetStringValue(row["LMS_SPECIALTY"]),
                        LMS_SPECIALTY_TYPE = GetStringValue(row["LMS_SPECIALTY_TYPE"]),
                    };

                    // Each model is handed out as soon as it is built, so a caller that stops
                    // early never converts the remaining rows.
                    yield return model;
                }
            }
        }
        /// <summary>
        /// String helper over GetValue. The default comes back when the value is null or cannot be
        /// converted; FILE_SIZE passes "0" as its default.
        /// </summary>
        private string GetStringValue(object obj,string defaultValue=null)
        {
            return GetValue(obj, defaultValue);
        }

        /// <summary>
        /// Converts a column value with Convert.ChangeType. Any exception is swallowed and the
        /// default returned instead: for example, DBNull or "abc" in an int column becomes 0, and a
        /// DBNull UPLOAD_TIME becomes default(DateTime).
        /// </summary>
        private T GetValue<T>(object obj, T defauleValue = default(T))
        {
            // A null reference is handled before conversion. This check does not cover DBNull,
            // which is a real object; DBNull is handled by the catch below when its conversion
            // fails.
            if (obj == null)
            {
                return defauleValue;
            }

            // The catch covers all exception types, so a bad value in one column never stops the
            // row from being built.
            try
            {
                return (T)Convert.ChangeType(obj, typeof(T));
            }
            catch (Exception)
            {
                return defauleValue;
            }
            
        }

        /// <summary>
        /// Accepts any text that long.TryParse accepts, such as "42" or "-7". It rejects null, ""
        /// and "1.5", which keeps the IN lists built from it free of anything but integers.
        /// </summary>
        private static bool IsNumericId(string id)
        {
            long value;
            return long.TryParse(id, out value);
        }
    }
}
