/*
 * Stand-in for Microsoft.Data.ConnectionUI.DataConnectionDialog of the Visual Studio connection
 * dialog, which no package registry serves: a window to choose a data source and fill the
 * properties of its connection string; OK and Cancel close it with their DialogResult.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
    /// <summary>
    /// A window that lists the DataSources added before it loads and takes the connection string as
    /// one typed line of key=value pairs. The Visual Studio dialog instead shows property controls
    /// for the chosen provider.
    /// </summary>
    public class DataConnectionDialog : Form
    {
        private readonly ComboBox _source = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly TextBox _connectionString = new TextBox { Dock = DockStyle.Top };

        public DataConnectionDialog()
        {
            Text = "Connection Properties";
            Width = 480;
            Height = 180;
            DataSources = new List<DataSource>();
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(buttons);
            Controls.Add(_connectionString);
            Controls.Add(new Label { Text = "Connection string (key=value; ...):", Dock = DockStyle.Top });
            Controls.Add(_source);
            Controls.Add(new Label { Text = "Data source:", Dock = DockStyle.Top });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IList<DataSource> DataSources { get; private set; }

        public DataSource SelectedDataSource
        {
            get { return _source.SelectedItem as DataSource; }
        }

        /// <summary>
        /// The connection string typed in, normalised by the chosen provider's builder.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                var source = SelectedDataSource;
                var builder = source != null
                    ? DbProviderFactories.GetFactory(source.ProviderName).CreateConnectionStringBuilder()
                    : new DbConnectionStringBuilder();
                builder.ConnectionString = _connectionString.Text;
                return builder.ConnectionString;
            }
            set { _connectionString.Text = value; }
        }

        protected override void OnLoad(System.EventArgs e)
        {
            _source.Items.Clear();
            foreach (var source in DataSources)
            {
                _source.Items.Add(source);
            }
            if (_source.Items.Count > 0 && _source.SelectedIndex < 0)
            {
                _source.SelectedIndex = 0;
            }
            base.OnLoad(e);
        }

        public static DialogResult Show(DataConnectionDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
