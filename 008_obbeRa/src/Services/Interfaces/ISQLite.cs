/*
 * Declares getting a SQLite connection and making a backup of one, which returns a string.
 */
using SQLite.Net;

namespace obbeRa.Services.Interfaces
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
        string CreateDatabaseBackup(SQLiteConnection connection);
    }
}
