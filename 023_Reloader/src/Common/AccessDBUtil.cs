/*
 * Runs OLE DB SQL against the database named by CONSTANT.connectionString, opening a new
 * connection for each call and closing it through using. Queries fill a DataSet, non-queries
 * return the affected row count, inserts return the new row's identity, and the transaction runner
 * applies a batch as a whole. Parameters are added in array order, and OLE DB binds them by
 * position to the ? placeholders, not by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Reloader.Model;

namespace Reloader.Common
{
    /// <summary>
    /// Runs the DAL's SQL against the database CONSTANT.connectionString names, one connection
    /// per call.
    /// </summary>
    public static class AccessDBUtil
    {
        public static DataSet ExecuteQuery(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection conn = new OleDbConnection(CONSTANT.connectionString))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                AddParameters(cmd, parameters);
                DataSet ds = new DataSet();
                conn.Open();
                // The filled DataSet keeps its rows in memory, so it stays usable after the using
                // block closes the connection.
                new OleDbDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static int ExecuteNonQuery(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection conn = new OleDbConnection(CONSTANT.connectionString))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                AddParameters(cmd, parameters);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the insert and returns the ID the database gave the new row.
        /// </summary>
        public static int ExecuteInsert(string sql, params OleDbParameter[] parameters)
        {
            using (OleDbConnection conn = new OleDbConnection(CONSTANT.connectionString))
            {
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                AddParameters(cmd, parameters);
                conn.Open();
                cmd.ExecuteNonQuery();
                // @@IDENTITY is tracked per connection, so it has to run on this same open
                // connection right after the insert.
                OleDbCommand idCmd = new OleDbCommand("select @@IDENTITY", conn);
                return Convert.ToInt32(idCmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Runs every statement in one transaction: all or none.
        /// </summary>
        public static void ExecuteTrans(IEnumerable<KeyValuePair<string, OleDbParameter[]>> sqls)
        {
            using (OleDbConnection conn = new OleDbConnection(CONSTANT.connectionString))
            {
                conn.Open();
                OleDbTransaction trans = conn.BeginTransaction();
                try
                {
                    foreach (var item in sqls)
                    {
                        // Each command must be given the transaction; OLE DB refuses to run a
                        // command on a connection with a pending transaction otherwise.
                        OleDbCommand cmd = new OleDbCommand(item.Key, conn, trans);
                        AddParameters(cmd, item.Value);
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                catch
                {
                    // Any failing statement undoes the earlier ones, and the bare throw passes the
                    // original exception on.
                    trans.Rollback();
                    throw;
                }
            }
        }

        private static void AddParameters(OleDbCommand cmd, OleDbParameter[] parameters)
        {
            // The array is null only when a caller passes null explicitly; calling with no
            // parameters gives an empty array.
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
        }
    }
}
