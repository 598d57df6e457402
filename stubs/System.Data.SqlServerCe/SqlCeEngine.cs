// Stand-in for SQL Server Compact's SqlCeEngine: creates the database file. A SQLite file has no
// older engine format, so Upgrade has nothing to convert.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine()
        {
        }

        public SqlCeEngine(string connectionString)
        {
            LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        /// <summary>
        /// Creates an empty database file; fails when the file already exists, as the engine does.
        /// </summary>
        public void CreateDatabase()
        {
            string fileName = SqlCeConnection.getFileName(LocalConnectionString);
            if (File.Exists(fileName))
                throw new IOException("The database file already exists: " + fileName);
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            SqliteConnection.CreateFile(fileName);
        }

        public void Upgrade()
        {
        }

        public void Dispose()
        {
        }
    }
}
