/*
 * Keeps saved login records in the Access [User] table. Add inserts a new user, User_SelectAll
 * lists users with the latest login first, User_SelectByUserId fetches one user, and
 * UpdateByUserID changes an existing one. The table name is bracketed in every statement so it is
 * read as an identifier rather than the keyword User. Reads return the first DataSet table, or
 * null when there is none.
 */
using Reloader.Model;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using Reloader.Common;

namespace Reloader.DAL
{
    public class dUser
    {
        #region  添加User

        public int Add(User model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into [User](");
            strSql.Append("UserID,UserName,UserPassWord,IsAutoLogin,LoginDate,ServerUrl,UserCookie)");
            strSql.Append(" values (");
            // OleDb binds these @names by position, so the array order must match the column list,
            // from UserID first to UserCookie last.
            strSql.Append("@UserID,@UserName,@UserPassWord,@IsAutoLogin,@LoginDate,@ServerUrl,@UserCookie)");
            OleDbParameter[] parameters = {					
                    new OleDbParameter("@UserID", OleDbType.VarChar,255),
					new OleDbParameter("@UserName", OleDbType.VarChar,255),
					new OleDbParameter("@UserPassWord", OleDbType.VarChar,255),
					new OleDbParameter("@IsAutoLogin", OleDbType.Integer,4),
                    new OleDbParameter("@LoginDate",OleDbType.Date),
                    new OleDbParameter("@ServerUrl", OleDbType.VarChar),
					new OleDbParameter("@UserCookie", OleDbType.VarChar)};
            parameters[0].Value = model.UserID;
            parameters[1].Value = model.UserName;
            parameters[2].Value = model.UserPassWord;
            parameters[3].Value = model.IsAutoLogin;
            parameters[4].Value = model.LoginDate;
            parameters[5].Value = model.ServerUrl;
            parameters[6].Value = model.UserCookie;


            // Every field, including LoginDate, is taken from the model here, unlike the update,
            // which stamps the time in the database.
            return AccessDBUtil.ExecuteInsert(strSql.ToString(), parameters);
        }
        #endregion

        #region 查询User表所有信息

        public DataTable User_SelectAll()
        {
            // Sorting by LoginDate descending puts the most recent login in row 0, and rows with
            // equal dates come in no set order.
            DataSet ds = AccessDBUtil.ExecuteQuery("select * from [User] order by LoginDate desc");

            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion

        #region 根据userId查询User表所有信息

        /// <summary>
        /// Returns the rows whose UserID equals the argument. An empty table means no saved record
        /// for that ID, and null means the DataSet held no table.
        /// </summary>
        public DataTable User_SelectByUserId(string userID)
        {
            string strSql = "select * from [User] where UserID=?";

            OleDbParameter[] pms = {
                                       new OleDbParameter("@UserID", OleDbType.VarChar)
                                   };
            pms[0].Value = userID;
            DataSet ds = AccessDBUtil.ExecuteQuery(strSql, pms);
            DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// Updates the record for model.UserID and returns false when no row has that ID.
        /// UserCookie and model.LoginDate are not written.
        /// </summary>
        public bool UpdateByUserID(User model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update [User] set ");
            strSql.Append("UserName=@UserName,");
            strSql.Append("UserPassWord=@UserPassWord,");
            strSql.Append("IsAutoLogin=@IsAutoLogin,");
            // The login time comes from the database's Now() rather than from a parameter, so it
            // takes no slot in the array below.
            strSql.Append("LoginDate=Now(),");
            strSql.Append("ServerUrl=@ServerUrl");
            // UserID is the last placeholder in the statement, so it must stay last in the array
            // because binding is positional.
            strSql.Append(" where UserID=@UserID");
            OleDbParameter[] parameters = {
                    new OleDbParameter("@UserName", OleDbType.VarChar,255),
					new OleDbParameter("@UserPassWord", OleDbType.VarChar,255),
					new OleDbParameter("@IsAutoLogin", OleDbType.Integer,4),					
                    new OleDbParameter("@ServerUrl", OleDbType.VarChar),
                    new OleDbParameter("@UserID", OleDbType.VarChar,255)};
            
            parameters[0].Value = model.UserName;
            parameters[1].Value = model.UserPassWord;
            parameters[2].Value = model.IsAutoLogin;
            parameters[3].Value = model.ServerUrl;
            parameters[4].Value = model.UserID;

            // A count above zero gives true; a count of zero means no user matched.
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
