// Stand-in for SQL Server Compact 4.0 (Windows-native, not to be had here): an ADO.NET provider
// that keeps the database in the file named by the connection string's Data Source and runs the
// T-SQL that Entity Framework sends it on SQLite (System.Data.SQLite over the system's SQLite).
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        /// <summary>
        /// Gives a SQLiteParameter, where the real factory gives a SqlCeParameter, so a cast to
        /// SqlCeParameter fails here.
        /// </summary>
        public override DbParameter CreateParameter() => new SQLiteParameter();
    }

    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private string _dataSource = string.Empty;

        public SqlCeConnection()
        {
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        internal SQLiteConnection Inner { get; } = new SQLiteConnection();

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value ?? string.Empty;
                var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
                _dataSource = builder.TryGetValue("Data Source", out var dataSource) ? (string)dataSource : string.Empty;
                // Only Data Source is kept; other keywords, such as Password, are dropped, which
                // the real provider honours. DateTimeKind=Utc makes dates read back as UTC, where
                // SQL Server Compact gives Unspecified.
                var inner = new DbConnectionStringBuilder { ["Data Source"] = _dataSource, ["DateTimeKind"] = "Utc", ["Default Timeout"] = 300 };
                Inner.ConnectionString = inner.ConnectionString;
            }
        }

        public override string Database => string.Empty;
        public override string DataSource => _dataSource;
        public override string ServerVersion => "4.0";
        public override ConnectionState State => Inner.State;
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));
        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        internal DbTransaction Inner { get; }
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        protected override DbConnection DbConnection => _connection;

        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Takes the T-SQL that Entity Framework writes for SQL Server and runs it as SQLite: no
    /// schema prefix, INSERT INTO / DELETE FROM, changes() and last_insert_rowid() for
    /// @@ROWCOUNT and scope_identity(), LIMIT for TOP, and one statement after another.
    /// </summary>
    public sealed class SqlCeCommand : DbCommand
    {
        private static readonly Regex Top = new Regex(@"SELECT TOP \((\d+)\) ");
        private readonly SQLiteCommand _inner = new SQLiteCommand();
        private SqlCeConnection _connection;
        private SqlCeTransaction _transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SqlCeConnection)value;
                _inner.Connection = _connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                _transaction = (SqlCeTransaction)value;
                _inner.Transaction = (SQLiteTransaction)_transaction?.Inner;
            }
        }

        public override void Cancel() => _inner.Cancel();
        /// <summary>
        /// Does nothing, where the real SqlCeCommand prepares the statement.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();

        public override int ExecuteNonQuery()
        {
            _inner.CommandText = ToSqlite(CommandText);
            return _inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            _inner.CommandText = ToSqlite(CommandText);
            return _inner.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            _inner.CommandText = ToSqlite(CommandText);
            return _inner.ExecuteReader(behavior);
        }

        /// <summary>
        /// Rewrites the text on every execution, where the real provider runs the T-SQL as given.
        /// </summary>
        internal static string ToSqlite(string sql)
        {
            sql = sql.Replace("[dbo].", string.Empty).Replace("@@ROWCOUNT", "changes()").Replace("scope_identity()", "last_insert_rowid()");
            if (Regex.IsMatch(sql, @"^\s*(INSERT|UPDATE|DELETE)\b"))
            {
                sql = Regex.Replace(sql, @"^(\s*)INSERT \[", "$1INSERT INTO [");
                sql = Regex.Replace(sql, @"^(\s*)DELETE \[", "$1DELETE FROM [");
                sql = Regex.Replace(sql, @"\r?\nSELECT ", ";\nSELECT ");
            }

            for (var top = Top.Match(sql); top.Success; top = Top.Match(sql))
            {
                sql = sql.Remove(top.Index + "SELECT ".Length, top.Length - "SELECT ".Length);
                var limit = " LIMIT " + top.Groups[1].Value;
                var open = sql.LastIndexOf('(', top.Index);
                if (open < 0 || sql.Substring(open + 1, top.Index - open - 1).Trim().Length > 0)
                {
                    sql = sql.TrimEnd() + limit;
                    continue;
                }

                // The TOP select is a subquery: its LIMIT goes before the parenthesis that closes it.
                var depth = 1;
                var close = open + 1;
                for (; depth > 0; close++)
                    depth += sql[close] == '(' ? 1 : sql[close] == ')' ? -1 : 0;
                sql = sql.Insert(close - 1, limit + " ");
            }

            return sql;
        }
    }
}
