/*
 * Runs raw SQL against a SQLite database through static methods that build a connection string,
 * open a new SQLiteConnection, execute the given SQL and close the connection before returning.
 * Each public method except the two-argument GetDataTable runs under the static BuzyObj lock,
 * either directly or through GetDataTable as GetMaxID and Exists do, so database work through this
 * class runs one call at a time within the process. Only the parameterized ExecuteNonQuery goes
 * through PrepareCommand and TransParmToNull, which turn empty, single-zero and DateTime.MinValue
 * values into NULL. Failures reach callers as plain Exception objects carrying the original
 * message.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SQLite;
using WelriLix.Common;

namespace WelriLix.SQLite {
    /// <summary>
    /// Static helper over one SQLite file whose path is read from SqliteConnectionDataSource on
    /// every call (the two-argument GetDataTable uses the connection string it is given). Each
    /// call opens and closes its own connection, so nothing is shared between calls except the
    /// lock.
    /// </summary>
    public class SQLiteHelper {
        /// <summary>
        /// 用于缓存参数的HASH表。
        /// </summary>
        private static Hashtable parmCache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Monitor locks are reentrant on the same thread. Other threads wait for the whole call,
        /// query time included, before any other locked method can start.
        /// </summary>
        private static object BuzyObj = new object();

        private static string _dataSource
        {
            get {
                return SqliteConnectionDataSource.DataSource;
            }
        }

        /// <summary>
        /// 准备执行一个命令
        /// </summary>
        /// <param name="cmd">sql命令</param>
        /// <param name="conn">SQLite连接</param>
        /// <param name="trans">SQLite事务</param>
        /// <param name="cmdType">命令类型例如 存储过程或者文本</param>
        /// <param name="cmdText">命令文本,例如:Select * from Products</param>
        /// <param name="cmdParms">执行命令的参数</param>
        private static void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, SQLiteTransaction trans, CommandType cmdType, string cmdText, SQLiteParameter[] cmdParms) {

            // Opens only a connection that is not already open; the one caller in this class
            // passes a new connection, which is opened here.
            if (conn.State != ConnectionState.Open)
                conn.Open();

            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            // With no trans the command runs outside an explicit transaction, and SQLite commits
            // each statement by itself.
            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = cmdType;

            if (cmdParms != null) {
                // Parameters go through TransParmToNull first, which sets Value on the caller's
                // own SQLiteParameter objects, so a caller that reuses them sees the NULL
                // replacements.
                foreach (SQLiteParameter parm in cmdParms)
                    cmd.Parameters.Add(TransParmToNull(parm));
            }
        }

        /// <summary>
        /// Chooses from the value's ToString() text: "" (also what DBNull gives) becomes NULL; a
        /// one-character text that parses to 0, such as integer 0 or string "0", becomes NULL;
        /// otherwise a text that parses as DateTime.MinValue becomes NULL. A one-character
        /// non-digit like "a" makes int.Parse throw, and a null Value makes ToString throw; both
        /// land in the catch and return the parameter unchanged. Values like 5, "00" or false pass
        /// through.
        /// </summary>
        private static SQLiteParameter TransParmToNull(SQLiteParameter parm) {
            try {
                string value = parm.Value.ToString();
                if (value.Length == 0) {
                    parm.Value = DBNull.Value;
                }
                else if (value.Length == 1 && int.Parse(value) == 0) {
                    parm.Value = DBNull.Value;
                }
                else {
                    DateTime parmDateTime;
                    if (DateTime.TryParse(parm.Value.ToString(), out parmDateTime)) {
                        if (parmDateTime == DateTime.MinValue)
                            parm.Value = DBNull.Value;
                    }
                }
                return parm;
            }
            catch {
                return parm;
            }
        }

        public static int ExecuteNonQuery(string sql) {
            lock (BuzyObj) {
                using (SQLiteConnection sqliteConnection = new SQLiteConnection()) {
                    try {
                        SQLiteConnectionStringBuilder sqliteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                        // Only DataSource is set, so every other connection setting keeps its
                        // System.Data.SQLite default.
                        sqliteConnectionStringBuilder.DataSource = _dataSource;
                        sqliteConnection.ConnectionString = sqliteConnectionStringBuilder.ToString();
                        sqliteConnection.Open();

                        using (SQLiteCommand sqliteCommand = new SQLiteCommand()) {
                            try {
                                sqliteCommand.Connection = sqliteConnection;
                                sqliteCommand.CommandText = sql;
                                int re = 0;

                                // The test is a case-sensitive substring match, so SELECT in
                                // capitals takes the row-count path. last_insert_rowid() is per
                                // connection and this connection is new, so the insert must share
                                // the string: "insert into chat ...; select last_insert_rowid()"
                                // returns the new id. An id above int.MaxValue makes
                                // Convert.ToInt32 throw.
                                if (sql.IndexOf("select last_insert_rowid()") != -1) {
                                    re = Convert.ToInt32(sqliteCommand.ExecuteScalar());
                                }
                                else {
                                    re = sqliteCommand.ExecuteNonQuery();
                                }

                                return re;
                            }
                            catch (Exception ex) {
                                sqliteCommand.Dispose();
                                throw new Exception(ex.Message, ex);
                            }
                        }
                    }
                    catch (Exception ex) {
                        sqliteConnection.Close();
                        // The inner catch has already wrapped a failing command, so the caller
                        // gets an Exception whose InnerException is that wrapper, which holds the
                        // original as its own InnerException; the message is the same at every
                        // level.
                        throw new Exception(ex.Message, ex);
                    }
                    finally {
                        sqliteConnection.Close();
                        sqliteConnection.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 执行多条SQL语句，组成事物执行
        /// </summary>
        /// <param name="SQLStringList">sql语句列表</param>
        public static void ExecuteSqlTran(ArrayList SQLStringList) {
            lock (BuzyObj) {
                using (SQLiteConnection conn = new SQLiteConnection()) {
                    SQLiteConnectionStringBuilder sqliteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                    sqliteConnectionStringBuilder.DataSource = _dataSource;
                    conn.ConnectionString = sqliteConnectionStringBuilder.ToString();
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        cmd.Connection = conn;
                        SQLiteTransaction tx = conn.BeginTransaction();
                        try {
                            cmd.Transaction = tx;
                            // Each entry becomes text through ToString(), and an entry whose
                            // trimmed text is at most one character, such as "" or ";", is
                            // skipped. An empty list commits an empty transaction.
                            for (int n = 0; n < SQLStringList.Count; n++) {
                                string strsql = SQLStringList[n].ToString();
                                if (strsql.Trim().Length > 1) {
                                    cmd.CommandText = strsql;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            // Commit runs only after every statement has succeeded, so the batch
                            // is applied all or nothing.
                            tx.Commit();
                        }
                        catch (SQLiteException E) {
                            // Only a SQLiteException gets the explicit Rollback, and the new
                            // Exception keeps its message but not the exception itself. Any other
                            // failure, such as a null entry making ToString() throw, skips
                            // Rollback and reaches finally, where the uncommitted transaction is
                            // disposed.
                            tx.Rollback();
                            throw new Exception(E.Message);
                        }
                        finally {
                            cmd.Dispose();
                            tx.Dispose();
                            conn.Close();
                            conn.Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 执行一条原生SQL语句
        /// </summary>
        /// <param name="cmdType">命令类型例如 存储过程或者文本</param>
        /// <param name="cmdText">命令文本,例如:Select * from Products</param>
        /// <param name="commandParameters">执行命令的参数</param>
        /// <returns>执行命令所影响的行数</returns>
        public static int ExecuteNonQuery(CommandType cmdType, string cmdText, params SQLiteParameter[] commandParameters) {
            lock (BuzyObj) {
                int val = -1;
                using (SQLiteConnection cn = new SQLiteConnection()) {
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        SQLiteConnectionStringBuilder sqliteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                        sqliteConnectionStringBuilder.DataSource = _dataSource;
                        cn.ConnectionString = sqliteConnectionStringBuilder.ToString();
                        try {
                            PrepareCommand(cmd, cn, null, cmdType, cmdText, commandParameters);
                            // Unlike ExecuteNonQuery(string), this always returns the affected-row
                            // count, even when cmdText ends with select last_insert_rowid().
                            val = cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                            return val;
                        }
                        catch (Exception ex) {
                            cn.Close();
                            throw new Exception(ex.Message, ex);
                        }
                        finally {
                            cmd.Dispose();
                            cn.Close();
                            cn.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 执行一个查询，结果直接返回DataTabel
        /// </summary>
        public static DataTable GetDataTable(string sql) {
            lock (BuzyObj) {
                // cn is not in a using block; the finally below closes and disposes it on every
                // path.
                SQLiteConnection cn = new SQLiteConnection();
                {
                    try {
                        SQLiteConnectionStringBuilder sqliteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                        sqliteConnectionStringBuilder.DataSource = _dataSource;
                        cn.ConnectionString = sqliteConnectionStringBuilder.ToString();
                        cn.Open();

                        using (SQLiteDataAdapter ap = new SQLiteDataAdapter(sql, cn)) {
                            try {
                                DataTable dt = new DataTable();
                                // Fill builds the columns from the result and adds one row per
                                // result row; a query with no rows yields an empty table.
                                ap.Fill(dt);
                                return dt;
                            }
                            catch (Exception ex) {
                                ap.Dispose();
                                // Only the message is kept here, and the outer catch wraps this
                                // again, so the caller cannot reach the original exception.
                                throw new Exception(ex.Message);
                            }
                            finally {
                                ap.Dispose();
                            }
                        }
                    }
                    catch (Exception ex) {
                        cn.Close();
                        throw new Exception(ex.Message, ex);
                    }
                    finally {
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// 执行一个查询，结果直接返回DataTabel
        /// </summary>
        public static DataTable GetDataTable(string connectionString, string sql) {
            // The connection uses the given connectionString, not _dataSource, and this overload
            // does not take BuzyObj.
            using (SQLiteConnection cn = new SQLiteConnection()) {
                try {
                    SQLiteConnectionStringBuilder sqliteConnectionStringBuilder = new SQLiteConnectionStringBuilder();
                    // Assigning ConnectionString parses the given text, so a malformed string
                    // throws inside the try and is wrapped like any other failure.
                    sqliteConnectionStringBuilder.ConnectionString = connectionString;
                    cn.ConnectionString = sqliteConnectionStringBuilder.ToString();
                    cn.Open();

                    using (SQLiteDataAdapter ap = new SQLiteDataAdapter(sql, cn)) {
                        try {
                            DataTable dt = new DataTable();
                            ap.Fill(dt);
                            return dt;
                        }
                        catch (Exception ex) {
                            ap.Dispose();
                            throw new Exception(ex.Message);
                        }
                        finally {
                            ap.Dispose();
                        }
                    }
                }
                catch (Exception ex) {
                    cn.Close();
                    throw new Exception(ex.Message, ex);
                }
                finally {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }

        /// <summary> 
        /// 追加查询 
        /// </summary> 
        public static int GetMaxID(string FieldName, string TableName) {
            // FieldName and TableName go into the SQL text as given. With ids 1 to 41, max(id)+1
            // returns 42. The result is parsed as int, so a value above int.MaxValue or a
            // non-integer value throws.
            string strsql = "select max(" + FieldName + ")+1 from " + TableName;
            DataTable dt = GetDataTable(strsql);
            // GetDataTable never returns null, so the first two checks do not catch anything. On
            // an empty table, max() gives NULL, and 0 is returned.
            if (object.Equals(dt, null) || object.Equals(dt, DBNull.Value) || Convert.IsDBNull(dt.Rows[0][0])) {
                return 0;
            }
            else {
                return int.Parse(dt.Rows[0][0].ToString());
            }
        }

        /// <summary>
        /// Expects a query whose first cell is a whole number, such as select count(*): a count of
        /// 3 gives true and 0 gives false.
        /// </summary>
        public static bool Exists(string strSql) {
            DataTable dt = GetDataTable(strSql);
            int cmdresult;
            // As in GetMaxID, these checks never match. A query returning no rows makes Rows[0]
            // throw, and a NULL or non-integer first cell makes int.Parse throw.
            if (object.Equals(dt, null) || object.Equals(dt, DBNull.Value)) {
                cmdresult = 0;
            }
            else {
                cmdresult = int.Parse(dt.Rows[0][0].ToString());
            }
            if (cmdresult == 0) {
                return false;
            }
            else {
                return true;
            }
        }
    }

}
