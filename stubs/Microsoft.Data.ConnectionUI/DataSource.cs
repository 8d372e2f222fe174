/*
 * Stand-in for Microsoft.Data.ConnectionUI.DataSource of the Visual Studio connection dialog,
 * which no package registry serves: a kind of database that the dialog offers, with the ADO.NET
 * provider whose connection string builder composes its connection string.
 */
namespace Microsoft.Data.ConnectionUI
{
    public class DataSource
    {
        public DataSource(string displayName, string providerName)
        {
            DisplayName = displayName;
            ProviderName = providerName;
        }

        public string DisplayName { get; private set; }

        public string ProviderName { get; private set; }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Offers the data sources whose providers come with the framework.
        /// </summary>
        public static void AddStandardDataSources(DataConnectionDialog dialog)
        {
            dialog.DataSources.Add(new DataSource("Microsoft SQL Server", "System.Data.SqlClient"));
            dialog.DataSources.Add(new DataSource("ODBC Data Source", "System.Data.Odbc"));
            dialog.DataSources.Add(new DataSource("OLE DB Data Source", "System.Data.OleDb"));
        }
    }
}
