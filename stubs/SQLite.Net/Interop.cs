// Stand-in for SQLite.Net-PCL's interop types: the platform marker, open flags and table-creation flags.
using System;

namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }

    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadWrite = 0x2,
        Create = 0x4,
        FullMutex = 0x10000
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0
    }
}
