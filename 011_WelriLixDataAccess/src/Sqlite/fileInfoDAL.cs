/*
 * Reads and writes rows of the SQLite fileInfo table as fileInfoModel objects by building SQL text
 * and passing it to SQLiteHelper. Text values are placed inside single quotes after Escape doubles
 * any quote in them, and no parameters are used. Inserts go through GetInsertStr, which builds
 * REPLACE statements. Reads go through DataSetToList, which turns each DataTable row into a model.
 * Once CreateFileIdUniqueIndex has made fileId unique, inserting a row whose fileId already exists
 * replaces that row instead of adding a second one.
 */
using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class fileInfoDAL
    {
        /// <summary>
        /// Queries that spell the table as fileinfo reach the same table, since SQLite table names
        /// ignore case.
        /// </summary>
        private string TABLENAME = "fileInfo";
        public Int32 GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", TABLENAME);
        }
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from ").Append(TABLENAME);
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 数据库升级
        /// </summary>
        public void CreateFileIdUniqueIndex()
        {
            // Keeps only the highest rowid for each fileid, so rows 3, 7 and 9 sharing one fileid
            // leave just row 9. This must run before the index is built, because a unique index
            // cannot be created while duplicate values remain.
            SQLiteHelper.ExecuteNonQuery("delete from fileinfo where rowid not in (select max(rowid) from fileinfo group by fileid)");
            SQLiteHelper.ExecuteNonQuery("DROP INDEX IF EXISTS idx_fileInfo_fileId");
            SQLiteHelper.ExecuteNonQuery("CREATE UNIQUE INDEX idx_fileInfo_fileId ON fileInfo(fileId ASC )");
        }

        public bool Insert(List<fileInfoModel> modelList)
        {
            // An empty or null list counts as success without touching the database.
            if (modelList == null || modelList.Count == 0)
            {
                return true;
            }
            bool _Result = false;
            ArrayList strSqlList = new ArrayList();
            foreach (var item in modelList)
            {
                strSqlList.Add(GetInsertStr(item));
            }
            try
            {
                // All statements run in one transaction, and any exception from it is swallowed
                // and reported as false.
                SQLiteHelper.ExecuteSqlTran(strSqlList);
                _Result = true;
            }
            catch
            {
                _Result = false;
            }
            return _Result;
        }

        private static string Escape(string value)
        {
            // Doubling quotes lets a value sit inside a quoted SQL literal, so O'Brien becomes
            // O''Brien. A null value passes through and is later formatted as an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        private string GetInsertStr(fileInfoModel fileInfoData)
        {
            // REPLACE inserts the row, or, when it clashes with a unique constraint such as the
            // fileId index, deletes the clashing row and inserts this one. Null fields become ''
            // because string.Format writes null as empty text. The name field, however, goes
            // through a direct Replace call, so it must not be null.
            return string.Format(@"
replace into fileinfo
(
fileId,
fileType,
key,
name,
size,
thumbUrl,
sourceUrl,
width,
height,
status,
mtime
)
values
(
'{0}',
'{1}',
'{2}',
'{3}',
'{4}',
'{5}',
'{6}',
'{7}',
'{8}',
'{9}',
'{10}'
)
", Escape(fileInfoData.fileId), Escape(fileInfoData.fileType), Escape(fileInfoData.key), fileInfoData.name.Replace("'", "''"), Escape(fileInfoData.size), Escape(fileInfoData.thumbUrl), fileInfoData.sourceUrl == null ? string.Empty : fileInfoData.sourceUrl.Replace("'", "''"),
                      Escape(fileInfoData.width), Escape(Convert.ToString(fileInfoData.height)), Escape(fileInfoData.status), Escape(fileInfoData.mtime));
        }

        public int Insert(fileInfoModel fileInfoData)
        {
            // Returns the value ExecuteNonQuery reports, converted to int, or 0 when that value is
            // null.
            object value = SQLiteHelper.ExecuteNonQuery(GetInsertStr(fileInfoData).ToString());
            if (value == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// 修改一列数据
        /// </summary>
        public bool Update(fileInfoModel fileInfoData)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ").Append(TABLENAME);
            // Every column except mtime is overwritten. fileId is set to the same value it is
            // matched on, so the key does not change.
            strSql.Append(" set fileId='" + Escape(fileInfoData.fileId) + "',");
            strSql.Append("fileType='" + Escape(fileInfoData.fileType) + "',");
            strSql.Append("key='" + Escape(fileInfoData.key) + "',");
            strSql.Append("name='" + Escape(fileInfoData.name) + "',");
            strSql.Append("size='" + Escape(fileInfoData.size) + "',");
            strSql.Append("thumbUrl='" + Escape(fileInfoData.thumbUrl) + "',");
            strSql.Append("sourceUrl='" + Escape(fileInfoData.sourceUrl) + "',");
            strSql.Append("width='" + Escape(fileInfoData.width) + "',");
            strSql.Append("height='" + Escape(Convert.ToString(fileInfoData.height)) + "',");
            strSql.Append("status='" + Escape(fileInfoData.status) + "'");
            strSql.Append(" where fileId='" + Escape(fileInfoData.fileId) + "'");
            int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // True when at least one row matched the fileId.
            return rows > 0 ? true : false;
        }
        public bool UpdateStatus(string fid, string status, string name, string savedir)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ").Append(TABLENAME);
            // A null status or name is written as an empty string, since concatenating null adds
            // nothing.
            strSql.Append(" set status='" + Escape(status) + "'");
            strSql.Append(", name='" + Escape(name) + "'");
            // sourceUrl keeps its stored value when savedir is null.
            if (savedir != null)
            {
                strSql.Append(", sourceUrl='").Append(Escape(savedir)).Append("'");
            }
            strSql.Append(" where fileId='" + Escape(fid) + "'");
            int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            return rows > 0 ? true : false;
        }

        public bool Delete(string fileId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from  " + TABLENAME);
            // Returns true only if at least one row with this fileId was removed.
            strSql.Append(" where fileId='" + Escape(fileId) + "'");
            int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            return rows > 0 ? true : false;
        }

        public List<fileInfoModel> GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM ");
            strSql.Append(TABLENAME);
            DataTable tblDatas = SQLiteHelper.GetDataTable(strSql.ToString());
            return DataSetToList<fileInfoModel>(tblDatas);
        }

        public List<fileInfoModel> GetAllList(string targetId, int fileStatusType)
        {
            // targetId is matched against the key column, and fileStatusType is compared as text
            // against status, so 2 becomes status='2'.
            DataTable tblDatas = SQLiteHelper.GetDataTable(string.Format("select * from fileInfo where key='{0}' and status='{1}'", Escape(targetId), fileStatusType));
            return DataSetToList<fileInfoModel>(tblDatas);
        }

        public List<fileInfoModel> GetFileInfo(string fildId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM  " + TABLENAME);
            strSql.Append(" where fileId='" + Escape(fildId) + "'");
            DataTable tblDatas = SQLiteHelper.GetDataTable(strSql.ToString());
            // Returns null, not an empty list, when no row has this fileId.
            return DataSetToList<fileInfoModel>(tblDatas);
        }
        public string getFilePath(string fildId)
        {
            // Returns null when no row has this fileId, because GetFileInfo then returns null.
            return GetFileInfo(fildId)?.First().sourceUrl.Trim();
        }

        private List<fileInfoModel> DataSetToList<T>(DataTable dataTable)
        {
            // Callers get null rather than an empty list when there are no rows, and the null
            // check in getFilePath depends on this.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }
            List<fileInfoModel> modelList = new List<fileInfoModel>();
            for (int n = 0; n < dataTable.Rows.Count; n++)
            {
                fileInfoModel fileInfoData = new fileInfoModel();
                // A DBNull id turns into an empty string through ToString, so id keeps its default
                // value instead of failing in int.Parse.
                if (dataTable.Rows[n]["id"].ToString() != "")
                {
                    fileInfoData.id = int.Parse(dataTable.Rows[n]["id"].ToString());
                }
                // DBNull columns come back as empty strings through ToString, so no model field is
                // left null.
                fileInfoData.fileId = dataTable.Rows[n]["fileId"].ToString();
                fileInfoData.fileType = dataTable.Rows[n]["fileType"].ToString();
                fileInfoData.key = dataTable.Rows[n]["key"].ToString();
                fileInfoData.name = dataTable.Rows[n]["name"].ToString();
                fileInfoData.size = dataTable.Rows[n]["size"].ToString();
                fileInfoData.thumbUrl = dataTable.Rows[n]["thumbUrl"].ToString();
                fileInfoData.sourceUrl = dataTable.Rows[n]["sourceUrl"].ToString();
                fileInfoData.width = dataTable.Rows[n]["width"].ToString();
                fileInfoData.height = dataTable.Rows[n]["height"].ToString();
                fileInfoData.mtime = dataTable.Rows[n]["mtime"].ToString();
                DateTime time;
                time = new DateTime();
                // mtime is rewritten in a fixed format. Text that does not parse leaves time at
                // DateTime.MinValue, which is then stored in that formatted form.
                DateTime.TryParse(fileInfoData.mtime, out time);
                fileInfoData.mtime = time.ToString("yyyy-MM-dd HH:mm:ss");
                fileInfoData.status = dataTable.Rows[n]["status"].ToString();
                modelList.Add(fileInfoData);
            }
            return modelList;
        }
    }
}
