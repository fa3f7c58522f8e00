/*
 * Dialog that holds a DatabaseConfig control; Ok copies the edited values into the configuration
 * through ApplyConfig and closes with OK, and Cancel closes without copying.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CTIServerConfig
{
    /// <summary>
    /// Shown at the start of the CTI-Server when the database can't be reached: the connection is corrected here.
    /// </summary>
    public class DBConnectionForm : Form
    {
        private DatabaseConfig dbConfig;
        private Button btnOk;
        private Button btnCancel;

        public DBConnectionForm()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            dbConfig.ApplyConfig();
        }

        private void InitializeComponent()
        {
            this.dbConfig = new DatabaseConfig { Location = new Point(10, 5), Name = "dbConfig" };
            this.btnOk = new Button { Location = new Point(536, 200), Size = new Size(75, 23), Text = "&Ok", DialogResult = DialogResult.OK };
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel = new Button { Location = new Point(627, 200), Size = new Size(75, 23), Text = "&Cancel", DialogResult = DialogResult.Cancel };
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(723, 235);
            this.Controls.Add(this.dbConfig);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "DBConnectionForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Database connection failed";
        }
    }
}
