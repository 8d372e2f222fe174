/*
 * Shows one shared connection dialog with the standard data sources and returns the connection
 * string it built.
 */
namespace Dravafen.Data.Management
{
    public class SqlServerConnectionDialog
    {
        /// <summary>
        /// Static and shared, so each constructor call replaces the dialog.
        /// </summary>
        private static Microsoft.Data.ConnectionUI.DataConnectionDialog _connectionDialog;

        public SqlServerConnectionDialog()
        {
            _connectionDialog = new Microsoft.Data.ConnectionUI.DataConnectionDialog();

            Microsoft.Data.ConnectionUI.DataSource.AddStandardDataSources(_connectionDialog);
        }

        public static System.Windows.Forms.DialogResult Show()
        {
            // The constructor is run only to fill this field.
            if (_connectionDialog == null)
                new SqlServerConnectionDialog();

            return Microsoft.Data.ConnectionUI.DataConnectionDialog.Show(_connectionDialog);
        }

        public static string ConnectionString
        {
            // Needs Show or the constructor to have run first, since the field starts null.
            get { return _connectionDialog.ConnectionString; }
        }
    }
}
