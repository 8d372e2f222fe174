using System.Reflection;
using System.Windows.Forms;
using Dravafen.Data.Management;
using Microsoft.Data.ConnectionUI;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// Opens the dialog in a real window (the test command runs under xvfb-run) and answers it as a user would.
    /// </summary>
    public class ConnectionDialogTests
    {
        private static DialogResult ShowAndAnswer(string connectionString, bool ok, bool makeFirst = true)
        {
            if (makeFirst) new SqlServerConnectionDialog();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                var dialog = (DataConnectionDialog)Application.OpenForms[0];
                dialog.ConnectionString = connectionString;
                ((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
            };
            timer.Start();
            return SqlServerConnectionDialog.Show();
        }

        [Fact]
        public void OkGivesTheConnectionStringBuiltForTheChosenSource()
        {
            Assert.Equal(DialogResult.OK, ShowAndAnswer("server=dbhost;database=cars", true));
            Assert.Equal("Data Source=dbhost;Initial Catalog=cars", SqlServerConnectionDialog.ConnectionString);
            Assert.Equal(DialogResult.Cancel, ShowAndAnswer("server=other", false));

            // Show alone, with no dialog made before, opens one as well.
            typeof(SqlServerConnectionDialog).GetField("_connectionDialog", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Equal(DialogResult.OK, ShowAndAnswer("server=dbhost", true, false));
        }
    }
}
