// Stand-in for SQL Server: UseSqlServer hands on to Pomelo's MySQL/MariaDB provider, so the
// contexts run on MariaDB (db/setup.sh).
using System.Collections.Concurrent;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        // The server's version is asked once per connection string.
        private static readonly ConcurrentDictionary<string, ServerVersion> ServerVersions = new();

        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            return optionsBuilder.UseMySql(connectionString, ServerVersions.GetOrAdd(connectionString, ServerVersion.AutoDetect));
        }
    }
}
