// Stand-in of Android.Database and Android.Database.Sqlite on Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool IsClosed { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows;
        private int _position = -1;

        public MatrixCursor(string[] columns, IEnumerable<object[]> rows)
        {
            _columns = columns;
            _rows = rows.ToList();
        }

        public bool IsClosed { get; private set; }
        public bool MoveToFirst() => (_position = 0) < _rows.Count;
        public bool MoveToNext() => ++_position < _rows.Count;
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            if (index < 0)
                throw new ArgumentException($"column '{columnName}' does not exist");
            return index;
        }

        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();
        public long GetLong(int columnIndex) => Convert.ToInt64(_rows[_position][columnIndex]);
        public void Close() => IsClosed = true;

        protected override void Dispose(bool disposing) => Close();
    }
}

namespace Android.Database.Sqlite
{
    public class SQLiteDatabase : Java.Lang.Object
    {
        public interface ICursorFactory
        {
        }

        private readonly SqliteConnection _connection;

        internal SQLiteDatabase(string path)
        {
            _connection = new SqliteConnection("Data Source=" + path);
            _connection.Open();
        }

        public bool IsOpen => _connection.State == System.Data.ConnectionState.Open;

        internal int Version
        {
            get { return Convert.ToInt32(Command("PRAGMA user_version").ExecuteScalar()); }
            set { ExecSQL("PRAGMA user_version = " + value); }
        }

        public void ExecSQL(string sql) => Command(sql).ExecuteNonQuery();

        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            var columns = values.Values.Keys.ToList();
            var command = Command($"INSERT INTO {table} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", columns.Select((c, i) => "$p" + i))}); SELECT last_insert_rowid()");
            for (var i = 0; i < columns.Count; i++)
                command.Parameters.AddWithValue("$p" + i, values.Values[columns[i]] ?? DBNull.Value);
            return (long)command.ExecuteScalar();
        }

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            using (var reader = Command(sql).ExecuteReader())
            {
                var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                }
                return new MatrixCursor(columns, rows);
            }
        }

        private SqliteCommand Command(string sql)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }
    }

    /// <summary>Opens the app's database; its user_version decides between OnCreate and OnUpgrade.</summary>
    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        private readonly string _path;
        private readonly int _version;
        private SQLiteDatabase _database;

        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
            _path = Path.Combine(AndroidDevice.AppDir("databases"), name);
            _version = version;
        }

        public SQLiteDatabase WritableDatabase
        {
            get
            {
                if (_database != null)
                    return _database;
                _database = new SQLiteDatabase(_path);
                var old = _database.Version;
                if (old == 0)
                    OnCreate(_database);
                else if (old < _version)
                    OnUpgrade(_database, old, _version);
                _database.Version = _version;
                return _database;
            }
        }

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);
    }
}
