/*
 * UserControl to edit and test the server, database name, user, password and ODBC DSN of the
 * configuration. On load it fills its boxes from CTIConfiguration.Instance and, outside the
 * designer, starts a test at once. A test runs on a worker thread and opens the database through
 * both ADO.NET and ODBC. It then hands the result back to the UI thread, which updates the status
 * and raises the success or failure event. ApplyConfig copies the boxes back into the
 * configuration, and the host decides when to call it.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace CTIServerConfig
{
    /// <summary>
    /// Edits the database connection of the CTI-Server and tests it.
    /// </summary>
    public class DatabaseConfig : UserControl
    {
        public delegate void DatabaseConnectionTestHandler();
        public delegate void UpdateDBConnectionStatusDelegate(String text, enDBConnectionTest state);

        /// <summary>
        /// Raised on the UI thread at the end of a test, inside the same call that updates the
        /// status; each test raises one of the two events.
        /// </summary>
        public event DatabaseConnectionTestHandler OnDBConnectionTestSuccess;
        public event DatabaseConnectionTestHandler OnDBConnectionTestFailed;

        private GroupBox gbxConnection;
        private Label lblServer;
        private Label lblDBName;
        private Label lblUser;
        private Label lblPwd;
        private Label lblDSN;
        private TextBox tbxServer;
        private TextBox tbxDBName;
        private TextBox tbxUser;
        private TextBox tbxPwd;
        private TextBox tbxDSN;
        private Button btnTest;
        private PictureBox picStatus;
        private Label lblStatus;

        /// <summary>
        /// True only after the latest finished test succeeded; set false as soon as a test starts
        /// and when it fails.
        /// </summary>
        public bool DBConnectionOk { get; private set; }

        // the CTI-Server has to be restarted to use a changed connection
        public bool RestartNeeded { get; set; }

        public DatabaseConfig()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            tbxServer.Text = CTIConfiguration.Instance.SQLServerInstance;
            tbxDBName.Text = CTIConfiguration.Instance.DBName;
            tbxUser.Text = CTIConfiguration.Instance.DBUser;
            tbxPwd.Text = CTIConfiguration.Instance.DBPwd;
            tbxDSN.Text = CTIConfiguration.Instance.DBDSN;
            // Keeps the designer from opening database connections when it shows the control.
            if (!DesignMode)
            {
                TestConnection();
            }
        }

        public void ApplyConfig()
        {
            // Worked out before the configuration is overwritten, because afterwards every pair
            // would compare equal.
            bool changed = tbxServer.Text != CTIConfiguration.Instance.SQLServerInstance || tbxDBName.Text != CTIConfiguration.Instance.DBName ||
                           tbxUser.Text != CTIConfiguration.Instance.DBUser || tbxPwd.Text != CTIConfiguration.Instance.DBPwd ||
                           tbxDSN.Text != CTIConfiguration.Instance.DBDSN;

            CTIConfiguration.Instance.SQLServerInstance = tbxServer.Text;
            CTIConfiguration.Instance.DBName = tbxDBName.Text;
            CTIConfiguration.Instance.DBUser = tbxUser.Text;
            CTIConfiguration.Instance.DBPwd = tbxPwd.Text;
            CTIConfiguration.Instance.DBDSN = tbxDSN.Text;

            // The note appears only when the host has set RestartNeeded and at least one value
            // really changed.
            if (changed && RestartNeeded)
            {
                MessageBox.Show("The new database connection is used after a restart of the CTI-Server.", "Information");
            }
        }

        public void UpdateDBConnectionStatus(String text, enDBConnectionTest state)
        {
            DBConnectionOk = (state == enDBConnectionTest.Success);
            lblStatus.Text = text;
            // Failed is red with the warning icon, Success is green, and OnGoing is black. The
            // test button stays off while a test runs, so it cannot start a second one.
            lblStatus.ForeColor = (state == enDBConnectionTest.Failed) ? Color.Red : (DBConnectionOk ? Color.Green : Color.Black);
            picStatus.Visible = (state == enDBConnectionTest.Failed);
            btnTest.Enabled = (state != enDBConnectionTest.OnGoing);
        }

        private void TestConnection()
        {
            UpdateDBConnectionStatus("Testing the connection...", enDBConnectionTest.OnGoing);
            // The box texts are read here on the UI thread, because the worker thread must not
            // touch controls.
            String server = tbxServer.Text, dbName = tbxDBName.Text, user = tbxUser.Text, pwd = tbxPwd.Text, dsn = tbxDSN.Text;

            // Each test gets its own background thread, so a pending connection attempt does not
            // keep the process alive when it exits.
            new Thread(() =>
            {
                String text = "Connection ok";
                enDBConnectionTest state = enDBConnectionTest.Success;
                try
                {
                    // Both routes must succeed and reach the same database; if ADO.NET reaches one
                    // database and the DSN points at another, the status reads "Connection failed:
                    // Databases are different".
                    Guid adoID = DBConfigHelper.CheckADOConnection(server, dbName, user, pwd);
                    Guid dsnID = DBConfigHelper.CheckODBCConnection(dsn, user, pwd);
                    if (adoID != dsnID)
                    {
                        throw new Exception("Databases are different");
                    }
                }
                catch (Exception ex)
                {
                    text = "Connection failed: " + ex.Message;
                    state = enDBConnectionTest.Failed;
                }

                try
                {
                    // Invoke runs the update on the UI thread and blocks the worker until it is
                    // done.
                    Invoke(new MethodInvoker(() =>
                    {
                        UpdateDBConnectionStatus(text, state);
                        // The handler is picked from the final state, so a failed test raises only
                        // OnDBConnectionTestFailed.
                        DatabaseConnectionTestHandler handler = (state == enDBConnectionTest.Success) ? OnDBConnectionTestSuccess : OnDBConnectionTestFailed;
                        if (handler != null)
                        {
                            handler();
                        }
                    }));
                }
                catch (Exception)
                {
                    // the dialog was closed during the test
                }
            }) { IsBackground = true }.Start();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            TestConnection();
        }

        /// <summary>
        /// Rows are 26 px apart: for row 3 the label sits at y 100 and the box at y 97. Both go
        /// into the group box, and the label is handed back through the out parameter.
        /// </summary>
        private TextBox AddField(String label, int row, out Label lbl)
        {
            lbl = new Label { AutoSize = true, Location = new Point(11, 22 + row * 26), Text = label };
            TextBox tbx = new TextBox { Location = new Point(176, 19 + row * 26), Size = new Size(287, 20) };
            gbxConnection.Controls.Add(lbl);
            gbxConnection.Controls.Add(tbx);
            return tbx;
        }

        private void InitializeComponent()
        {
            this.gbxConnection = new GroupBox();
            this.gbxConnection.SuspendLayout();
            this.SuspendLayout();
            this.tbxServer = AddField("SQL Server instance :", 0, out this.lblServer);
            this.tbxDBName = AddField("Database name :", 1, out this.lblDBName);
            this.tbxUser = AddField("User :", 2, out this.lblUser);
            this.tbxPwd = AddField("Password :", 3, out this.lblPwd);
            this.tbxPwd.UseSystemPasswordChar = true;
            this.tbxDSN = AddField("ODBC DSN :", 4, out this.lblDSN);
            this.btnTest = new Button { Location = new Point(480, 17), Size = new Size(110, 23), Text = "Test connection", UseVisualStyleBackColor = true };
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            this.picStatus = new PictureBox { Location = new Point(480, 50), Size = new Size(16, 16), Image = Properties.Resources.StdWarning16, Visible = false };
            this.lblStatus = new Label { Location = new Point(500, 50), Size = new Size(190, 100) };
            this.gbxConnection.Controls.Add(this.btnTest);
            this.gbxConnection.Controls.Add(this.picStatus);
            this.gbxConnection.Controls.Add(this.lblStatus);
            this.gbxConnection.Dock = DockStyle.Fill;
            this.gbxConnection.Text = "Database connection";
            this.Controls.Add(this.gbxConnection);
            this.Name = "DatabaseConfig";
            this.Size = new Size(701, 185);
            this.gbxConnection.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
