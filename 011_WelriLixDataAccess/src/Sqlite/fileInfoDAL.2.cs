/*
 * Reads and writes rows of the SQLite fileInfo table by building SQL text and passing it to
 * SQLiteHelper. Text values are placed inside single-quoted literals after SqlEscape doubles any
 * quote in them. Both insert paths share GetInsertStr. Update, UpdateStatus, Delete and
 * GetFileInfo find rows by fileId rather than by id. Every select that returns rows goes through
 * DataSetToList, which turns the rows into fileInfoModel objects and gives null rather than an
 * empty list when nothing matches.
 */
using System;
using System.Data;
using System.Text;
using WelriLix.SQLite;
using System.Collections.Generic;
using System.Collections;
using WelriLix.PlainObject.Sqlite;
using System.Linq;

namespace WelriLix.DataAccess.Sqlite
{
   public class fileInfoDAL
    {
       /// <summary>
       /// The table name is joined into most statements here, but several queries spell it out
       /// directly, so renaming the table means changing both.
       /// </summary>
       private string TABLENAME = "fileInfo";

       public int GetMaxId()
       {
           // Asks the helper for the largest value in this table's id column.
           return SQLiteHelper.GetMaxID("id", TABLENAME);
       }
       /// <summary>
       /// 是否存在该记录
       /// </summary>
       public bool Exists(int Id)
       {
           StringBuilder strSql=new StringBuilder();
           strSql.Append("select count(1) from ").Append(TABLENAME);
           // Id is an int, so it is joined in unquoted and needs no escaping.
           strSql.Append(" where Id="+Id+"");
           return SQLiteHelper.Exists(strSql.ToString());
       }

       /// <summary>
       /// 批量保存
       /// </summary> 
       public bool Insert(List<PlainObject.Sqlite.fileInfoModel> modelList)
       {
           // Null or empty input counts as success and never touches the database.
           if (modelList == null || modelList.Count == 0)
           {
               return true;
           }
           bool retValue = false;
           ArrayList sqlList = new ArrayList();
           // Builds one replace-into statement for each model, in list order.
           foreach (var fileInfoData in modelList)
           {
               sqlList.Add(GetInsertStr(fileInfoData));
           }
           // Passes all statements to ExecuteSqlTran in a single call. Any exception it throws is
           // swallowed and reported only as false, so the caller gets no error details.
           try
           {
               SQLiteHelper.ExecuteSqlTran(sqlList);
               retValue = true;
           }
           catch (Exception)
           {
               retValue = false;
           }
           return retValue;
       }

       /// <summary>
       /// 创建fileid索引
       /// </summary>
       public void CreateFileIdUniqueIndex()
       {
           // Order matters: a unique index cannot be built while duplicate fileIds exist, so
           // duplicates are removed first. For each fileId, only the row with the highest rowid is
           // kept. For example, rows with fileId a at rowids 2, 5 and 9 leave only rowid 9. The
           // index is then dropped and rebuilt, so the method can be run more than once.
           SQLiteHelper.ExecuteNonQuery("delete from fileinfo where rowid not in (select max(rowid) from fileinfo group by fileid)");
            SQLiteHelper.ExecuteNonQuery("DROP INDEX IF EXISTS idx_fileInfo_fileId");
            SQLiteHelper.ExecuteNonQuery("CREATE UNIQUE INDEX idx_fileInfo_fileId ON fileInfo(fileId ASC )");
       }

       private static string SqlEscape(string value)
       {
           // Doubles each single quote so the value can sit inside a quoted SQL literal; for
           // example, it's becomes it''s. Null stays null, and both string concatenation and
           // string.Format write it as empty text.
           return value == null ? null : value.Replace("'", "''");
       }

       /// <summary>
       /// Because the statement is "replace into", saving a fileId that already exists replaces
       /// that row once the unique index is in place. The status value is quoted like the other
       /// columns. A null name throws here, while a null sourceUrl is stored as empty
       /// text.
       /// </summary>
       private string GetInsertStr(PlainObject.Sqlite.fileInfoModel fileInfoData)
       {
           // Every value, including size, width and height, is written as a quoted literal. The id
           // column is left out of the column list.
           return (string.Format(
            @" 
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
",
                SqlEscape(fileInfoData.fileId),
                SqlEscape(fileInfoData.fileType),
                SqlEscape(fileInfoData.key),
                fileInfoData.name.Replace(@"'",@"''"),
                SqlEscape(fileInfoData.size),
                SqlEscape(fileInfoData.thumbUrl), 
                fileInfoData.sourceUrl == null ? string.Empty : fileInfoData.sourceUrl.Replace(@"'", @"''"),
                SqlEscape(fileInfoData.width),
                SqlEscape(fileInfoData.height),
                SqlEscape(fileInfoData.status),
                SqlEscape(fileInfoData.mtime)
                ));
       }

       /// <summary>
       /// 增加一条数据
       /// </summary>
       public int Insert(PlainObject.Sqlite.fileInfoModel fileInfoData)
       {
           // Returns the count that ExecuteNonQuery reports for the replace-into statement.
           object obj = SQLiteHelper.ExecuteNonQuery(GetInsertStr(fileInfoData));
           if (obj == null)
           {
               return 0;
           }
           else
           {
               return Convert.ToInt32(obj);
           }
       }
       /// <summary>
       /// 更新一条数据
       /// </summary>
       public bool Update(PlainObject.Sqlite.fileInfoModel fileInfoData)
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("update ").Append(TABLENAME);
           // Rows are matched by fileId, so fileId is written back with its own value. mtime is
           // not updated and keeps its stored value.
           strSql.Append(" set fileId='" + SqlEscape(fileInfoData.fileId) + "',");
           strSql.Append("fileType='" + SqlEscape(fileInfoData.fileType) + "',");
           strSql.Append("key='" + SqlEscape(fileInfoData.key) + "',");
           strSql.Append("name='" + SqlEscape(fileInfoData.name) + "',");
           strSql.Append("size='" + SqlEscape(fileInfoData.size) + "',");
           strSql.Append("thumbUrl='" + SqlEscape(fileInfoData.thumbUrl) + "',");
           strSql.Append("sourceUrl='" + SqlEscape(fileInfoData.sourceUrl) + "',");
           strSql.Append("width='" + SqlEscape(fileInfoData.width) + "',");
           strSql.Append("height='" + SqlEscape(fileInfoData.height) + "',");
           strSql.Append("status='" + SqlEscape(fileInfoData.status) + "'");
           strSql.Append(" where fileId='" + SqlEscape(fileInfoData.fileId) + "'");
           int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
           // True when at least one row had this fileId.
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
       /// 句柄失效时，记录文件接收状态
       /// </summary>
       public bool UpdateStatus(string fid, string status,string name,string savedir)
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("update ").Append(TABLENAME);
           strSql.Append(" set status='" + SqlEscape(status) + "'");
           strSql.Append(", name='" + SqlEscape(name) + "'");
           // A null savedir leaves sourceUrl unchanged. Any other value, even empty text,
           // overwrites it.
           if (savedir != null)
           {
               strSql.Append(", sourceUrl='").Append(SqlEscape(savedir)).Append("'");
           }
           strSql.Append(" where fileId='" + SqlEscape(fid) + "'");
           int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
           if (rows > 0)
           {
               return true;
           }
           else
           {
               return false;
           }
       }

       public bool Delete(string  fileId)
       {
           StringBuilder strSql = new StringBuilder();
           // Removes every row with this fileId. Returns false when no such row existed.
           strSql.Append("delete from  "+TABLENAME+@" where fileId='"+SqlEscape(fileId)+@"'");
           int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
           if (rows > 0)
           {
               return true;
           }
           else
           {
               return false;
           }
       }

       public List<PlainObject.Sqlite.fileInfoModel> GetAllList()
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("select * ");
           strSql.Append(" FROM " + TABLENAME + "  ");
           DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
           return DataSetToList<PlainObject.Sqlite.fileInfoModel>(dt);
       }
       /// <summary>
       /// 根据状态获取文件信息
       /// </summary>
       public List<fileInfoModel> GetAllList(string targetId, int fileStatusType)
       {
           // targetId is compared with the key column. The int status is written into a quoted
           // literal, so 3 becomes status='3' and matches the text form that the insert stores.
           DataTable dt = SQLiteHelper.GetDataTable(string.Format(@"select * from fileInfo where key='{0}' and status='{1}'", SqlEscape(targetId), fileStatusType));
           return DataSetToList<PlainObject.Sqlite.fileInfoModel>(dt);
       }
       
       /// <summary>
       /// 根据傅文件id获取
       /// </summary>
       public List<PlainObject.Sqlite.fileInfoModel> GetFileInfo(string fildId)
       {
           StringBuilder strSql = new StringBuilder();
           strSql.Append("select * ");
           strSql.Append(" FROM  " + TABLENAME + "  ");
           // Several rows can come back if the table holds duplicate fileIds.
           strSql.Append(" where fileId='"+SqlEscape(fildId)+"'");
           DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
           return DataSetToList<PlainObject.Sqlite.fileInfoModel>(dt);
       }

       /// <summary>
       /// Uses the first matching row and trims whitespace from both ends of its stored sourceUrl.
       /// </summary>
       public string getFilePath(string fildId)
       {
           // Returns null when the file is unknown, because GetFileInfo returns null rather than
           // an empty list.
           return GetFileInfo(fildId)?.First().sourceUrl.Trim();
       }

       /// <summary>
       /// 对象实体绑定数据
       /// </summary>
       private List<fileInfoModel> DataSetToList<T>(DataTable dataTable)
       {
           // A missing or empty table gives null, and getFilePath relies on that through its
           // null-conditional operator.
           if (dataTable == null || dataTable.Rows.Count <= 0)
           {
               return null;
           }

           List<fileInfoModel> returnlist = new List<fileInfoModel>();

           for (int i = 0; i < dataTable.Rows.Count; i++)
           {
               fileInfoModel model = new fileInfoModel();
               // Database nulls become empty text through ToString. So id is parsed only when a
               // value is present and otherwise keeps its default. int.Parse throws on any other
               // non-numeric text.
               if (dataTable.Rows[i]["id"].ToString() != "")
               {
                   model.id = int.Parse(dataTable.Rows[i]["id"].ToString());
               }
               model.fileId = dataTable.Rows[i]["fileId"].ToString();
               model.fileType = dataTable.Rows[i]["fileType"].ToString();
               model.key = dataTable.Rows[i]["key"].ToString();
               model.name = dataTable.Rows[i]["name"].ToString();
               model.size = dataTable.Rows[i]["size"].ToString(); 
               model.thumbUrl = dataTable.Rows[i]["thumbUrl"].ToString(); 
               model.sourceUrl = dataTable.Rows[i]["sourceUrl"].ToString(); 
               model.height = dataTable.Rows[i]["height"].ToString();
               model.width = dataTable.Rows[i]["width"].ToString(); 
               model.mtime = dataTable.Rows[i]["mtime"].ToString();
               // Rewrites mtime in the yyyy-MM-dd HH:mm:ss format. When TryParse fails, dt holds
               // DateTime's default value, so an empty or unreadable mtime becomes the formatted
               // minimum DateTime.
               DateTime dt =new DateTime();
               DateTime.TryParse(model.mtime,out dt);
               model.mtime=dt.ToString("yyyy-MM-dd HH:mm:ss");
               model.status = dataTable.Rows[i]["status"].ToString();
               returnlist.Add(model);
           }
           return returnlist;
       } 
    }
}
