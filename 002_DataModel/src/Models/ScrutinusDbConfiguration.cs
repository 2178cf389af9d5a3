using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace DataModel.Models
{
    /// <summary>
    /// Entity Framework over SQLite: connection strings open SQLite connections, whose provider
    /// services come from the SQLite EF6 provider.
    /// </summary>
    public class ScrutinusDbConfiguration : DbConfiguration
    {
        public ScrutinusDbConfiguration()
        {
            var providerServices = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

            this.SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            this.SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            this.SetProviderServices("System.Data.SQLite", providerServices);
            this.SetProviderServices("System.Data.SQLite.EF6", providerServices);
            this.SetProviderFactoryResolver(new ProviderFactoryResolver());
            this.SetDefaultConnectionFactory(new ConnectionFactory());
        }

        /// <summary>
        /// The SQLite connection does not tell its factory, so it is named here.
        /// </summary>
        private class ProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is SQLiteConnection ? SQLiteFactory.Instance : (DbProviderFactory)EntityProviderFactory.Instance;
            }
        }

        private class ConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection(nameOrConnectionString);
            }
        }
    }
}
