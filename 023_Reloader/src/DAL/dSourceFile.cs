/*
 * Records the files of a source in one of three Access tables chosen by sourceType: 0 ScormFile, 1
 * ScoFile, 2 WebSiteFile. Every method starts with the same switch to pick the table, then builds
 * its statement and binds parameters from fields of a SourceFile model. Add inserts rows, and the
 * selects find them by path, storage key or SourceId. The updates change one group of fields at a
 * time on a row chosen by ID, and Delete removes all rows of a SourceId. Only 0, 1 and 2 name a
 * table, so callers must pass one of them.
 */
using Reloader.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using Reloader.Common;

namespace Reloader.DAL
{
    public class dSourceFile
    {

        #region  添加SourceFile

        public int Add(SourceFile model, int sourceType)
        {
            StringBuilder strSql = new StringBuilder();
            // The switch supplies only the table part of the statement, and the shared column list
            // follows it. All three tables must therefore have the same column names.
            switch (sourceType)
            {
                case 0:
                    strSql.Append("insert into ScormFile(");
                    break;
                case 1:
                    strSql.Append("insert into ScoFile(");
                    break;
                case 2:
                    strSql.Append("insert into WebSiteFile(");
                    break;
            }
            strSql.Append("FileLocalID,FileServerID,FilePath,SourceId,UploadStatus,FileKeyInDFS,DFSGroupName)");
            strSql.Append(" values (");
            // OleDb binds these @names by position, not by name, so the parameters array must keep
            // the exact order of the column list above.
            strSql.Append("@FileLocalID,@FileServerID,@FilePath,@SourceId,@UploadStatus,@FileKeyInDFS,@DFSGroupName)");
            OleDbParameter[] parameters = {					
                    new OleDbParameter("@FileLocalID", OleDbType.VarChar,255),
					new OleDbParameter("@FileServerID", OleDbType.VarChar,255),
					new OleDbParameter("@FilePath", OleDbType.VarChar),
					new OleDbParameter("@SourceId", OleDbType.Integer,4),
                    new OleDbParameter("@UploadStatus",OleDbType.Integer,4),
                    new OleDbParameter("@FileKeyInDFS", OleDbType.VarChar,255),
					new OleDbParameter("@DFSGroupName", OleDbType.VarChar,255)};
            parameters[0].Value = model.FileLocalID;
            parameters[1].Value = model.FileServerID;
            parameters[2].Value = model.FilePath;
            parameters[3].Value = model.SourceId;
            parameters[4].Value = model.UploadStatus;
            parameters[5].Value = model.FileKeyInDFS;
            parameters[6].Value = model.DFSGroupName;

            // Returns the value AccessDBUtil.ExecuteInsert reports, unchanged.
            return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);
        }
        #endregion

        #region 根据sourceType查询SourceFile
        /// <summary>
        /// Finds one source's row for a file by matching both FilePath and SourceId, so the same
        /// path under another source does not match. Only those two model fields are read.
        /// </summary>
        public DataTable SelectByPathAndSourceId(SourceFile model, int sourceType)
        {
            string strSql = string.Empty;
            switch (sourceType)
            {
                case 0:
                    strSql = "select * from ScormFile where FilePath=? and SourceId=?";
                    break;
                case 1:
                    strSql = "select * from ScoFile where FilePath=? and SourceId=?";
                    break;
                case 2:
                    strSql = "select * from WebSiteFile where FilePath=? and SourceId=?";
                    break;
            }

            // Parameter order follows the ? order in the WHERE clause: path first, then SourceId.
            OleDbParameter[] pms = {
                                       new OleDbParameter("@FilePath", OleDbType.VarChar),
                                       new OleDbParameter("@SourceId", OleDbType.Integer)
                                   };
            pms[0].Value = model.FilePath;
            pms[1].Value = model.SourceId;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);

            // As in the other selects, null means the DataSet held no table, while a table with no
            // rows means nothing matched.
            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Returns every file row of one source; only model.SourceId is read, and the rows come in
        /// no set order.
        /// </summary>
        public DataTable SelectBySourceId(SourceFile model, int sourceType)
        {
            string strSql = string.Empty;
            switch (sourceType)
            {
                case 0:
                    strSql = "select * from ScormFile where SourceId=?";
                    break;
                case 1:
                    strSql = "select * from ScoFile where SourceId=?";
                    break;
                case 2:
                    strSql = "select * from WebSiteFile where SourceId=?";
                    break;
            }
            OleDbParameter[] pms = {
                                       new OleDbParameter("@SourceId", OleDbType.Integer)
                                   };
            pms[0].Value = model.SourceId;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);

            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Collects just the FileKeyInDFS values of a source's files, skipping rows whose key is
        /// empty text. A NULL key also fails the &lt;&gt; comparison, so those rows are left out
        /// too. The method returns an empty list, never null, when nothing matches or the DataSet
        /// has no table.
        /// </summary>
        public List<string> SelectFileListBySourceId(SourceFile model, int sourceType)
        {
            string strSql = string.Empty;
            List<string> lsFileKeyInDFS = new List<string>();
            switch (sourceType)
            {
                case 0:
                    strSql = "select * from ScormFile where FileKeyInDFS <> '' and SourceId=?";
                    break;
                case 1:
                    strSql = "select * from ScoFile where FileKeyInDFS <> '' and SourceId=?";
                    break;
                case 2:
                    strSql = "select * from WebSiteFile where FileKeyInDFS <> '' and SourceId=?";
                    break;
            }
            OleDbParameter[] pms = {
                                       new OleDbParameter("@SourceId", OleDbType.Integer)
                                   };
            pms[0].Value = model.SourceId;
            // The result is flattened into strings here instead of being returned as a table.
            // Callers therefore get keys only, with no row IDs.
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);
            if (ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                foreach (DataRow row in dt.Rows)
                {
                    // Each key is added as text in row order; if two rows hold the same key, both
                    // copies are kept.
                    lsFileKeyInDFS.Add(row["FileKeyInDFS"].ToString());
                }
            }
            return lsFileKeyInDFS;
        }


        /// <summary>
        /// Looks up rows by stored key within one source, so the same key under a different
        /// SourceId is not returned. Only FileKeyInDFS and SourceId of the model are read.
        /// </summary>
        public DataTable SelectByFileKeyAndSourceId(SourceFile model, int sourceType)
        {
            string strSql = string.Empty;
            switch (sourceType)
            {
                case 0:
                    strSql = "select * from ScormFile where FileKeyInDFS=? and SourceId=?";
                    break;
                case 1:
                    strSql = "select * from ScoFile where FileKeyInDFS=? and SourceId=?";
                    break;
                case 2:
                    strSql = "select * from WebSiteFile where FileKeyInDFS=? and SourceId=?";
                    break;
            }

            OleDbParameter[] pms = {
                                       new OleDbParameter("@FileKeyInDFS", OleDbType.VarChar),
                                       new OleDbParameter("@SourceId", OleDbType.Integer)
                                   };
            pms[0].Value = model.FileKeyInDFS;
            pms[1].Value = model.SourceId;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);

            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }

        #endregion

        #region 跟新FileServerID信息

        /// <summary>
        /// Sets FileServerID on the row whose ID is model.ID. Returns true when at least one row
        /// changed and false when no row has that ID.
        /// </summary>
        public bool UpdateFileServerIdByID(SourceFile model, int sourceType)
        {
            StringBuilder strSql = new StringBuilder();
            switch (sourceType)
            {
                case 0:
                    strSql.Append("update ScormFile set ");
                    break;
                case 1:
                    strSql.Append("update ScoFile set ");
                    break;
                case 2:
                    strSql.Append("update WebSiteFile set ");
                    break;
            }
            // The SET value and the WHERE value are bound by position, so FileServerID must stay
            // first and ID second in the array.
            strSql.Append("FileServerID=? ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {
					new OleDbParameter("@FileServerID", OleDbType.VarChar),
					new OleDbParameter("@ID", OleDbType.Integer)};
            parameters[0].Value = model.FileServerID;
            parameters[1].Value = model.ID;

            // The affected-row count alone decides the result; any count above zero yields true.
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

        #region 跟新UploadStatus信息

        /// <summary>
        /// Writes model.UploadStatus to the row with model.ID; false means no row matched, and
        /// nothing else in the row changes.
        /// </summary>
        public bool UpdateUploadStatusByID(SourceFile model, int sourceType)
        {
            StringBuilder strSql = new StringBuilder();
            switch (sourceType)
            {
                case 0:
                    strSql.Append("update ScormFile set ");
                    break;
                case 1:
                    strSql.Append("update ScoFile set ");
                    break;
                case 2:
                    strSql.Append("update WebSiteFile set ");
                    break;
            }
            strSql.Append("UploadStatus=? ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {				
					new OleDbParameter("@UploadStatus", OleDbType.Integer),
					new OleDbParameter("@ID", OleDbType.Integer)};

            parameters[0].Value = model.UploadStatus;
            parameters[1].Value = model.ID;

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

        #region 跟新FileKeyInDFS信息

        /// <summary>
        /// Writes the storage key and group name, and in the same statement sets UploadStatus to
        /// the literal 2. A successful call therefore also changes the status without a separate
        /// UpdateUploadStatusByID.
        /// </summary>
        public bool UpdateFileKeyByID(SourceFile model, int sourceType)
        {
            StringBuilder strSql = new StringBuilder();
            switch (sourceType)
            {
                case 0:
                    strSql.Append("update ScormFile set ");
                    break;
                case 1:
                    strSql.Append("update ScoFile set ");
                    break;
                case 2:
                    strSql.Append("update WebSiteFile set ");
                    break;
            }
            strSql.Append("FileKeyInDFS=?, ");
            strSql.Append("DFSGroupName=?, ");
            // This value is fixed in the SQL and has no parameter, so the array holds three
            // entries in placeholder order: key, group, then ID.
            strSql.Append("UploadStatus=2 ");
            strSql.Append(" where ID=?");
            OleDbParameter[] parameters = {					
					new OleDbParameter("@FileKeyInDFS", OleDbType.VarChar),
					new OleDbParameter("@DFSGroupName", OleDbType.VarChar),
					new OleDbParameter("@ID", OleDbType.Integer)};

            parameters[0].Value = model.FileKeyInDFS;
            parameters[1].Value = model.DFSGroupName;
            parameters[2].Value = model.ID;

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

        #region 删除信息

        /// <summary>
        /// Deletes every file row of the source, not a single file. Returns false when the source
        /// had no rows in the chosen table.
        /// </summary>
        public bool Delete(SourceFile model, int sourceType)
        {
            StringBuilder strSql = new StringBuilder();
            switch (sourceType)
            {
                case 0:
                    strSql.Append("delete from ScormFile ");
                    break;
                case 1:
                    strSql.Append("delete from ScoFile ");
                    break;
                case 2:
                    strSql.Append("delete from WebSiteFile ");
                    break;
            }
            strSql.Append(" where SourceId=?");
            OleDbParameter[] parameters = {
					new OleDbParameter("@SourceId",OleDbType.BigInt)};
            parameters[0].Value = model.SourceId;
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
