// Stand-in for the maker's Ixdalin.Ace hosting library: completes a SQL Server connection string.
using Microsoft.Data.SqlClient;

namespace Ixdalin.Ace.Hosting.Common
{
    public static class ConnectionStringHelper
    {
        public static string TransformAceConnectionString(string connectionString, bool trustCertificate, string initialCatalog)
        {
            var builder = new SqlConnectionStringBuilder(connectionString)
            {
                TrustServerCertificate = trustCertificate
            };

            if (!string.IsNullOrEmpty(initialCatalog))
            {
                builder.InitialCatalog = initialCatalog;
            }

            return builder.ConnectionString;
        }
    }
}
