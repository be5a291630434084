/*
 * A process-wide static string holder with no checks, where the last assignment wins.
 */
namespace WelriLix.Common
{
    /// <summary>
    /// 当前登录用户本地数据库文件的路径，登录时设置，SQLiteHelper每次连接时读取
    /// </summary>
    public static class SqliteConnectionDataSource
    {
        public static string DataSource { get; set; }
    }
}
