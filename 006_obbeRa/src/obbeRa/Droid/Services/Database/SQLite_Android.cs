using obbeRa.Services.Interfaces;
using SQLite.Net;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using System;
using System.IO;

namespace obbeRa.Droid.Services.Database
{
    public class SQLite_Android : ISQLite
    {
        public SQLite_Android() { }

        /// <summary>
        /// Each call opens a new connection to solneRen.db3 in the personal folder and creates the
        /// file if it is missing. FullMutex serializes use of one connection across threads.
        /// </summary>
        public SQLiteConnection GetConnection()
        {
            var databasePath = @"solneRen.db3";
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = System.IO.Path.Combine(folder, databasePath);
            Console.WriteLine(path);

            var platform = new SQLitePlatformAndroidN();
            ISQLitePlatform _platform = (ISQLitePlatform)platform;
            var conn = new SQLiteConnection(_platform, path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            return conn;
        }

        public string CreateDatabaseBackup(SQLiteConnection connection)
        {            
            // Any failure, including a failed VACUUM, returns null, so callers must check for it.
            try
            {
                // Do this first to clear out space used by deleted records (need room for backup with ample space)
                // Won't alter database otherwise
                connection.Execute("VACUUM");

                return connection.CreateDatabaseBackup(new SQLitePlatformAndroidN());
            }
            catch
            {
                return null;
            }
        }
    }
}
