// Stand-in for SQL Server Compact's SqlCeTransaction: a SQLite transaction on the same file.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;
        internal readonly SqliteTransaction inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return inner.IsolationLevel; } }

        /// <summary>
        /// There is no Commit(CommitMode) overload, unlike SqlCeTransaction.
        /// </summary>
        public override void Commit()
        {
            inner.Commit();
        }

        public override void Rollback()
        {
            inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
