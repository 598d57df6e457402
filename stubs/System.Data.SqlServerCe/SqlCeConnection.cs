// Stand-in for SQL Server Compact's SqlCeConnection: the database named by "Data Source" is one
// SQLite file, opened through Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection, ICloneable
    {
        private string connectionString = "";
        internal readonly SqliteConnection inner = new SqliteConnection();

        public SqlCeConnection()
        {
            inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public SqlCeConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The file named by "Data Source" (or "DataSource"); the other SQL Server Compact keywords
        /// have no meaning for SQLite and are kept only in ConnectionString.
        /// </summary>
        internal static string getFileName(string connectionString)
        {
            var builder = new DbConnectionStringBuilder() { ConnectionString = connectionString ?? "" };
            object value;
            if (builder.TryGetValue("Data Source", out value) || builder.TryGetValue("DataSource", out value))
                return Convert.ToString(value);
            return "";
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                inner.ConnectionString = "Data Source=" + getFileName(connectionString) + ";Version=3;FailIfMissing=True;Enlist=N";
            }
        }

        public override string Database { get { return getFileName(connectionString); } }
        public override string DataSource { get { return getFileName(connectionString); } }
        /// <summary>
        /// A fixed version string, not one read from the opened file.
        /// </summary>
        public override string ServerVersion { get { return "4.0.8876.1"; } }
        public override ConnectionState State { get { return inner.State; } }
        public override int ConnectionTimeout { get { return 0; } }
        protected override DbProviderFactory DbProviderFactory { get { return SqlCeProviderFactory.Instance; } }

        /// <summary>
        /// A missing file makes this throw, as SqlCeConnection does, but as a SqliteException
        /// rather than a SqlCeException.
        /// </summary>
        public override void Open()
        {
            inner.Open();
        }

        public override void Close()
        {
            inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, inner.BeginTransaction());
        }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand() { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        public object Clone()
        {
            return new SqlCeConnection(connectionString);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
