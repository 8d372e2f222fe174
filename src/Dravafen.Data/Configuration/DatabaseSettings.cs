/*
 * The data settings of the process: the connection string named "DefaultConnection" in the
 * application's configuration file and its provider name, empty when none is configured.
 */
using System.Configuration;

namespace Dravafen.Data.Configuration
{
    public class DatabaseSettings
    {
        public DatabaseSettings()
        {
            var connection = ConfigurationManager.ConnectionStrings["DefaultConnection"];
            if (connection != null)
            {
                DataProvider = connection.ProviderName;
                DataConnectionString = connection.ConnectionString;
            }
        }

        public string DataProvider { get; set; }

        public string DataConnectionString { get; set; }
    }
}
