// Stand-in for SQL Server Compact's Entity Framework provider (EntityFramework.SqlServerCompact).
// Command trees are turned into SQL by Entity Framework's own SQL Server generator, whose
// [bracket] identifiers SQLite accepts; SqliteDialect rewrites the few T-SQL-only forms it emits.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.SqlServer;
using System.Data.SqlServerCe;
using Mono.Data.Sqlite;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();
        private static readonly object registerSync = new object();
        private static bool registered;

        /// <summary>
        /// Registers the provider factory and these services under System.Data.SqlServerCe.4.0 when
        /// Entity Framework loads its configuration (the part an application's config file does on
        /// Windows). Must run before the first context is made.
        /// </summary>
        public static void register()
        {
            lock (registerSync)
            {
                if (registered)
                    return;
                registered = true;
                DbConfiguration.Loaded += (sender, e) =>
                {
                    e.AddDependencyResolver(new SingletonDependencyResolver<DbProviderServices>(Instance, SqlCeProviderFactory.InvariantName), true);
                    e.AddDependencyResolver(new SingletonDependencyResolver<DbProviderFactory>(SqlCeProviderFactory.Instance, SqlCeProviderFactory.InvariantName), true);
                    e.AddDependencyResolver(new SingletonDependencyResolver<IProviderInvariantName>(new ProviderName(), SqlCeProviderFactory.Instance), true);
                };
            }
        }

        private sealed class ProviderName : IProviderInvariantName
        {
            public string Name { get { return SqlCeProviderFactory.InvariantName; } }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand sqlServerCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new SqlCeCommand(SqliteDialect.rewrite(sqlServerCommand.CommandText));
            foreach (DbParameter parameter in sqlServerCommand.Parameters)
            {
                // SQL Server's datetime2 is a type Mono.Data.Sqlite does not know; it stores datetime.
                DbType type = parameter.DbType == DbType.DateTime2 ? DbType.DateTime : parameter.DbType;
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, type)
                {
                    Direction = parameter.Direction,
                    Value = parameter.Value
                });
            }
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "4.0";
        }

        /// <summary>
        /// The store types of the model are SQL Server Compact's, which are a subset of SQL Server's,
        /// so SQL Server's manifest describes them.
        /// </summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest("2008");
        }
    }
}
