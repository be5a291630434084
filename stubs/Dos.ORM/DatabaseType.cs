// Stand-in for Dos.ORM (not served here): the database kinds a DbSession can be opened on; only SQLite is implemented.
namespace Dos.ORM
{
    public enum DatabaseType
    {
        Sqlite3
    }
}
