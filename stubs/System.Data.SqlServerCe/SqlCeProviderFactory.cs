// Stand-in for SQL Server Compact's ADO.NET provider factory (invariant name
// System.Data.SqlServerCe.4.0).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public const string InvariantName = "System.Data.SqlServerCe.4.0";
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        /// <summary>
        /// Gives a SqliteParameter, not a SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new DbConnectionStringBuilder();
        }
    }
}
