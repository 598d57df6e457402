// Stand-in for SQL Server Compact's SqlCeCommand: runs its text on the SQLite file of its
// connection. Parameters are Mono.Data.Sqlite parameters.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand, ICloneable
    {
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        internal readonly SqliteCommand inner = new SqliteCommand();

        public SqlCeCommand()
        {
        }

        public SqlCeCommand(string commandText)
        {
            CommandText = commandText;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this(commandText)
        {
            Connection = connection;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
            : this(commandText, connection)
        {
            Transaction = transaction;
        }

        /// <summary>
        /// DesignTimeVisible is stored here but not passed to the inner SQLite command.
        /// </summary>
        public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }

        public new SqlCeConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.inner;
            }
        }

        public new SqlCeTransaction Transaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                if (value != null || inner.Connection != null)
                    inner.Transaction = value == null ? null : value.inner;
            }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { Transaction = (SqlCeTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

        /// <summary>
        /// The collection is a SqliteParameterCollection, not SqlCeCommand's
        /// SqlCeParameterCollection, so parameters added here must be SqliteParameter.
        /// </summary>
        public new SqliteParameterCollection Parameters { get { return inner.Parameters; } }

        protected override DbParameter CreateDbParameter()
        {
            return new SqliteParameter();
        }

        public override int ExecuteNonQuery()
        {
            return inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return inner.ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return inner.ExecuteReader(behavior);
        }

        /// <summary>
        /// Prepare does nothing in this stub, unlike SqlCeCommand, which prepares the command on
        /// its open connection.
        /// </summary>
        public override void Prepare()
        {
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        public object Clone()
        {
            var clone = new SqlCeCommand(CommandText, connection, transaction)
            {
                CommandTimeout = CommandTimeout,
                CommandType = CommandType,
                UpdatedRowSource = UpdatedRowSource
            };
            foreach (SqliteParameter parameter in inner.Parameters)
                clone.inner.Parameters.Add((SqliteParameter)parameter.Clone());
            return clone;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
