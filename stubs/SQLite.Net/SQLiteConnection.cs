// Stand-in for SQLite.Net-PCL's SQLiteConnection: the ORM calls the app makes, run on a real SQLite file through SQLitePCLRaw.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite.Net.Attributes;
using SQLite.Net.Interop;
using SQLitePCL;

namespace SQLite.Net
{
    public class SQLiteException : Exception
    {
        public SQLiteException(string message) : base(message)
        {
        }
    }

    public class SQLiteConnection
    {
        readonly sqlite3 handle;

        static SQLiteConnection()
        {
            Batteries_V2.Init();
        }

        /// <summary>
        /// The platform argument is ignored, and SQLite is reached through SQLitePCLRaw as set up
        /// in the static constructor. SQLite.Net makes every native call through the platform
        /// instead.
        /// </summary>
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, SQLiteOpenFlags openFlags)
        {
            DatabasePath = databasePath;
            if (raw.sqlite3_open_v2(databasePath, out handle, (int)openFlags, null) != raw.SQLITE_OK)
            {
                throw Error();
            }
            // The busy timeout is fixed at 5000 ms. SQLite.Net starts at 0.1 seconds and lets it
            // be changed through BusyTimeout.
            raw.sqlite3_busy_timeout(handle, 5000);
        }

        public string DatabasePath { get; }

        int transactionDepth;

        public int CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            // The create flags are ignored, so no implicit key, implicit index or full-text table
            // is made. The method returns 0 every time, where SQLite.Net returns the count from
            // its create statement.
            var map = TableMapping.Get(typeof(T));
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var stmt = Prepare($"pragma table_info(\"{map.Name}\")", new object[0]))
            {
                while (Step(stmt) == raw.SQLITE_ROW)
                {
                    existing.Add(raw.sqlite3_column_text(stmt, 1).utf8_to_string());
                }
            }
            if (existing.Count == 0)
            {
                Execute($"create table \"{map.Name}\" ({string.Join(", ", map.Columns.Select(map.Declaration))})");
            }
            foreach (var column in map.Columns.Where(c => existing.Count > 0 && !existing.Contains(c.Name)))
            {
                Execute($"alter table \"{map.Name}\" add column {map.Declaration(column)}");
            }
            foreach (var column in map.Columns.Where(c => c.IsDefined(typeof(IndexedAttribute), true)))
            {
                Execute($"create index if not exists \"{map.Name}_{column.Name}\" on \"{map.Name}\" (\"{column.Name}\")");
            }
            return 0;
        }

        public TableQuery<T> Table<T>() where T : class
        {
            // Each enumeration reads every row of the table, and Where, OrderBy, ThenBy and Delete
            // then work on those rows in memory. SQLite.Net turns these calls into SQL instead.
            return new TableQuery<T>(this, () => Query<T>($"select * from \"{TableMapping.Get(typeof(T)).Name}\""));
        }

        public T Get<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return Table<T>().Where(predicate).First();
        }

        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            var map = TableMapping.Get(typeof(T));
            var result = new List<T>();
            using (var stmt = Prepare(query, args))
            {
                var columns = Enumerable.Range(0, raw.sqlite3_column_count(stmt))
                    .Select(i => map.Columns.FirstOrDefault(c => string.Equals(c.Name, raw.sqlite3_column_name(stmt, i).utf8_to_string(), StringComparison.OrdinalIgnoreCase)))
                    .ToArray();
                while (Step(stmt) == raw.SQLITE_ROW)
                {
                    var row = (T)Activator.CreateInstance(typeof(T));
                    for (var i = 0; i < columns.Length; i++)
                    {
                        var value = columns[i] == null ? null : Read(stmt, i, columns[i].PropertyType);
                        if (columns[i] != null && (value != null || Nullable.GetUnderlyingType(columns[i].PropertyType) != null || !columns[i].PropertyType.IsValueType))
                        {
                            columns[i].SetValue(row, value);
                        }
                    }
                    result.Add(row);
                }
            }
            return result;
        }

        public int Execute(string query, params object[] args)
        {
            using (var stmt = Prepare(query, args))
            {
                Step(stmt);
            }
            return raw.sqlite3_changes(handle);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            using (var stmt = Prepare(query, args))
            {
                return Step(stmt) == raw.SQLITE_ROW && Read(stmt, 0, typeof(T)) is object value ? (T)value : default(T);
            }
        }

        public SQLiteCommand CreateCommand(string cmdText, params object[] args)
        {
            return new SQLiteCommand(this, cmdText, args);
        }

        public int Insert(object obj)
        {
            return obj == null ? 0 : Insert(obj, obj.GetType());
        }

        public int Insert(object obj, Type objType)
        {
            return InsertCore(obj, objType, "insert");
        }

        public int InsertOrReplace(object obj)
        {
            return obj == null ? 0 : InsertCore(obj, obj.GetType(), "insert or replace");
        }

        public int InsertOrIgnore(object obj, Type objType)
        {
            return InsertCore(obj, objType, "insert or ignore");
        }

        public int InsertAll(IEnumerable objects, bool runInTransaction = true)
        {
            return EachOf(objects, runInTransaction, Insert);
        }

        public int InsertAll(IEnumerable objects, Type objType, bool runInTransaction = true)
        {
            return EachOf(objects, runInTransaction, o => Insert(o, objType));
        }

        public int Update(object obj)
        {
            return obj == null ? 0 : Update(obj, obj.GetType());
        }

        public int Update(object obj, Type objType)
        {
            var map = TableMapping.Get(objType);
            var columns = map.Columns.Where(c => c != map.KeyOf()).ToList();
            var args = columns.Select(c => c.GetValue(obj)).Concat(new[] { map.KeyOf().GetValue(obj) }).ToArray();
            return columns.Count == 0 ? 0 : Execute($"update \"{map.Name}\" set {string.Join(", ", columns.Select(c => $"\"{c.Name}\" = ?"))} where \"{map.KeyOf().Name}\" = ?", args);
        }

        public int UpdateAll(IEnumerable objects, bool runInTransaction = true)
        {
            return EachOf(objects, runInTransaction, Update);
        }

        public int Delete(object objectToDelete)
        {
            var map = TableMapping.Get(objectToDelete.GetType());
            return Execute($"delete from \"{map.Name}\" where \"{map.KeyOf().Name}\" = ?", map.KeyOf().GetValue(objectToDelete));
        }

        public int DeleteAll<T>()
        {
            return Execute($"delete from \"{TableMapping.Get(typeof(T)).Name}\"");
        }

        // A transaction begun inside another one is a savepoint of it.
        // Each returns how many transactions stay open.
        public int BeginTransaction()
        {
            // SQLite.Net's BeginTransaction returns nothing and throws when a transaction is
            // already open. Here a nested call opens a savepoint: from depth 0 it begins and
            // returns 1, from depth 1 it opens S1 and returns 2.
            Execute(transactionDepth == 0 ? "begin transaction" : $"savepoint S{transactionDepth}");
            return ++transactionDepth;
        }

        public int Commit()
        {
            if (EndTransaction())
            {
                // At depth 2, Commit drops to 1 and releases S1, and at depth 1 it drops to 0 and
                // commits. SQLite.Net's Commit always commits the whole transaction.
                Execute(transactionDepth == 0 ? "commit" : $"release S{transactionDepth}");
            }
            return transactionDepth;
        }

        public int Rollback()
        {
            if (EndTransaction())
            {
                // At depth 2, this rolls back to S1 and then releases it, which leaves the outer
                // transaction open.
                Execute(transactionDepth == 0 ? "rollback" : $"rollback to S{transactionDepth}");
                if (transactionDepth > 0)
                {
                    Execute($"release S{transactionDepth}");
                }
            }
            return transactionDepth;
        }

        public string CreateDatabaseBackup(ISQLitePlatform platform)
        {
            var backupPath = $"{DatabasePath}.{DateTime.Now:yyyyMMddHHmmss}";
            // The platform argument, which SQLite.Net uses to make the copy, is ignored here, and
            // the copy is written by VACUUM INTO.
            Execute("vacuum into ?", backupPath);
            return backupPath;
        }

        // False when no transaction is open, also after SQLite itself has rolled one back.
        bool EndTransaction()
        {
            if (raw.sqlite3_get_autocommit(handle) != 0 || transactionDepth == 0)
            {
                transactionDepth = 0;
                return false;
            }
            transactionDepth--;
            return true;
        }

        int InsertCore(object obj, Type objType, string verb)
        {
            if (obj == null)
            {
                return 0;
            }
            var map = TableMapping.Get(objType);
            var key = map.KeyOf(false);
            var autoKey = key != null && key.IsDefined(typeof(AutoIncrementAttribute), true);
            var keyValue = autoKey ? key.GetValue(obj) : null;
            // SQLite.Net sends the key column in every insert or replace. Here an auto-increment
            // key of null or 0 is left out so that SQLite picks one, and the new rowid is written
            // back only then. For example, an object with Id 0 becomes a new row and takes the new
            // rowid, while Id 7 replaces row 7 and keeps 7.
            var columns = map.Columns.Where(c => !(autoKey && c == key && (verb != "insert or replace" || keyValue == null || Convert.ToInt64(keyValue) == 0))).ToList();
            var count = Execute(columns.Count == 0
                ? $"{verb} into \"{map.Name}\" default values"
                : $"{verb} into \"{map.Name}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) values ({string.Join(", ", columns.Select(c => "?"))})",
                columns.Select(c => c.GetValue(obj)).ToArray());
            if (autoKey && count > 0 && !columns.Contains(key))
            {
                key.SetValue(obj, Convert.ChangeType(raw.sqlite3_last_insert_rowid(handle), Nullable.GetUnderlyingType(key.PropertyType) ?? key.PropertyType));
            }
            return count;
        }

        int EachOf(IEnumerable objects, bool runInTransaction, Func<object, int> action)
        {
            if (!runInTransaction)
            {
                return objects.Cast<object>().Sum(action);
            }
            var savepoint = "S" + Guid.NewGuid().ToString("N");
            Execute("savepoint " + savepoint);
            try
            {
                var count = objects.Cast<object>().Sum(action);
                Execute("release " + savepoint);
                return count;
            }
            catch
            {
                Execute("rollback to " + savepoint);
                Execute("release " + savepoint);
                throw;
            }
        }

        sqlite3_stmt Prepare(string query, object[] args)
        {
            if (raw.sqlite3_prepare_v2(handle, query, out var stmt) != raw.SQLITE_OK)
            {
                throw Error();
            }
            for (var i = 0; stmt != null && !stmt.IsInvalid && i < args.Length; i++)
            {
                Bind(stmt, i + 1, args[i]);
            }
            return stmt;
        }

        int Step(sqlite3_stmt stmt)
        {
            var result = stmt == null || stmt.IsInvalid ? raw.SQLITE_DONE : raw.sqlite3_step(stmt);
            if (result != raw.SQLITE_ROW && result != raw.SQLITE_DONE)
            {
                throw Error();
            }
            return result;
        }

        SQLiteException Error()
        {
            return new SQLiteException(raw.sqlite3_errmsg(handle).utf8_to_string());
        }

        static void Bind(sqlite3_stmt stmt, int index, object value)
        {
            switch (value)
            {
                case null:
                    raw.sqlite3_bind_null(stmt, index);
                    break;
                case string text:
                    raw.sqlite3_bind_text(stmt, index, text);
                    break;
                case Guid guid:
                    raw.sqlite3_bind_text(stmt, index, guid.ToString());
                    break;
                case DateTime dateTime:
                    raw.sqlite3_bind_int64(stmt, index, dateTime.Ticks);
                    break;
                case DateTimeOffset dateTimeOffset:
                    raw.sqlite3_bind_int64(stmt, index, dateTimeOffset.UtcTicks);
                    break;
                case TimeSpan timeSpan:
                    raw.sqlite3_bind_int64(stmt, index, timeSpan.Ticks);
                    break;
                case byte[] bytes:
                    raw.sqlite3_bind_blob(stmt, index, bytes);
                    break;
                case double _:
                case float _:
                case decimal _:
                    raw.sqlite3_bind_double(stmt, index, Convert.ToDouble(value));
                    break;
                default:
                    raw.sqlite3_bind_int64(stmt, index, Convert.ToInt64(value));
                    break;
            }
        }

        static object Read(sqlite3_stmt stmt, int index, Type type)
        {
            var columnType = raw.sqlite3_column_type(stmt, index);
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (columnType == raw.SQLITE_NULL)
            {
                return null;
            }
            if (t == typeof(string) || t == typeof(Guid) || columnType == raw.SQLITE_TEXT)
            {
                var text = raw.sqlite3_column_text(stmt, index).utf8_to_string();
                return t == typeof(Guid) ? Guid.Parse(text) : t.IsEnum ? Enum.Parse(t, text) : t == typeof(string) ? text : Convert.ChangeType(text, t);
            }
            if (t == typeof(byte[]))
            {
                return raw.sqlite3_column_blob(stmt, index).ToArray();
            }
            if (t == typeof(double) || t == typeof(float) || t == typeof(decimal))
            {
                return Convert.ChangeType(raw.sqlite3_column_double(stmt, index), t);
            }
            var number = raw.sqlite3_column_int64(stmt, index);
            return t == typeof(DateTime) ? new DateTime(number)
                : t == typeof(DateTimeOffset) ? new DateTimeOffset(number, TimeSpan.Zero)
                : t == typeof(TimeSpan) ? TimeSpan.FromTicks(number)
                : t == typeof(bool) ? number != 0
                : t.IsEnum ? Enum.ToObject(t, number)
                : (object)Convert.ChangeType(number, t);
        }
    }

    public class SQLiteCommand
    {
        readonly SQLiteConnection connection;
        readonly string commandText;
        readonly object[] args;

        internal SQLiteCommand(SQLiteConnection connection, string commandText, object[] args)
        {
            this.connection = connection;
            this.commandText = commandText;
            this.args = args;
        }

        public T ExecuteScalar<T>()
        {
            return connection.ExecuteScalar<T>(commandText, args);
        }
    }

    public class TableQuery<T> : IEnumerable<T> where T : class
    {
        readonly SQLiteConnection connection;
        readonly Func<IEnumerable<T>> rows;

        internal TableQuery(SQLiteConnection connection, Func<IEnumerable<T>> rows)
        {
            this.connection = connection;
            this.rows = rows;
        }

        public TableQuery<T> Where(Expression<Func<T, bool>> predicate)
        {
            var test = predicate.Compile();
            return new TableQuery<T>(connection, () => rows().Where(row => Matches(test, row)));
        }

        public TableQuery<T> OrderBy<TValue>(Expression<Func<T, TValue>> orderExpr)
        {
            var key = orderExpr.Compile();
            return new TableQuery<T>(connection, () => rows().OrderBy(key, Comparer<TValue>()));
        }

        public TableQuery<T> ThenBy<TValue>(Expression<Func<T, TValue>> orderExpr)
        {
            var key = orderExpr.Compile();
            return new TableQuery<T>(connection, () => ((IOrderedEnumerable<T>)rows()).ThenBy(key, Comparer<TValue>()));
        }

        public int Delete(Expression<Func<T, bool>> predExpr)
        {
            // Matching rows are loaded and deleted one by one through their primary key, so the
            // type needs one. SQLite.Net runs a single delete with the predicate turned into SQL.
            return Where(predExpr).ToList().Sum(row => connection.Delete(row));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return rows().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // A test that meets a null column fails, as the same comparison does in SQL.
        static bool Matches(Func<T, bool> test, T row)
        {
            try
            {
                return test(row);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        static IComparer<TValue> Comparer<TValue>()
        {
            // Strings are ordered ordinally rather than with the culture-aware default comparer,
            // closer to the binary collation that SQLite.Net's ORDER BY gets from SQLite.
            return typeof(TValue) == typeof(string) ? (IComparer<TValue>)StringComparer.Ordinal : System.Collections.Generic.Comparer<TValue>.Default;
        }
    }

    class TableMapping
    {
        static readonly ConcurrentDictionary<Type, TableMapping> mappings = new ConcurrentDictionary<Type, TableMapping>();

        TableMapping(Type type)
        {
            Name = type.Name;
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(IgnoreAttribute), true))
                .GroupBy(p => p.Name)
                .Select(g => g.First())
                .ToList();
        }

        public string Name { get; }

        public List<PropertyInfo> Columns { get; }

        public static TableMapping Get(Type type)
        {
            return mappings.GetOrAdd(type, t => new TableMapping(t));
        }

        public PropertyInfo KeyOf(bool required = true)
        {
            var key = Columns.FirstOrDefault(c => c.IsDefined(typeof(PrimaryKeyAttribute), true));
            return key != null || !required ? key : throw new NotSupportedException($"Cannot find the primary key of {Name}");
        }

        public string Declaration(PropertyInfo column)
        {
            var t = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
            var maxLength = column.GetCustomAttribute<MaxLengthAttribute>(true);
            string sqlType;
            switch (t.IsEnum ? TypeCode.Int32 : Type.GetTypeCode(t))
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    sqlType = "integer";
                    break;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    sqlType = "float";
                    break;
                case TypeCode.String:
                    sqlType = maxLength != null ? $"varchar({maxLength.Value})" : "varchar";
                    break;
                case TypeCode.DateTime:
                    sqlType = "bigint";
                    break;
                default:
                    sqlType = t == typeof(Guid) ? "varchar(36)"
                        : t == typeof(DateTimeOffset) || t == typeof(TimeSpan) ? "bigint"
                        : t == typeof(byte[]) ? "blob"
                        : throw new NotSupportedException($"Don't know about {t} ({Name}.{column.Name})");
                    break;
            }
            var key = column.IsDefined(typeof(PrimaryKeyAttribute), true) ? " primary key" : "";
            var autoIncrement = key != "" && sqlType == "integer" && column.IsDefined(typeof(AutoIncrementAttribute), true) ? " autoincrement" : "";
            return $"\"{column.Name}\" {sqlType}{key}{autoIncrement}";
        }
    }
}
