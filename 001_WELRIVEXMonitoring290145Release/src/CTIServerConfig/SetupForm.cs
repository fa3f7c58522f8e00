/*
 * A setup dialog that edits CTI server settings from two stores: values kept in the shared
 * CTIConfiguration instance, and values kept in the database through the static DBConfigHelper,
 * including the SQL Server memory limit. The constructor hands the SMS setup to its tab and
 * measures physical memory, and Load fills the controls backed by the configuration. The embedded
 * dbConfig control raises success or failure events, which either load the database-backed
 * settings or disable them. A 500 ms timer polls the scheduler to refresh the status label and the
 * Start/Stop caption. ApplyConfig saves the configuration values first and writes database values
 * only while dbConfig reports a working connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CTIServerConfig.Models;
using Microsoft.VisualBasic.Devices;

namespace CTIServerConfig
{
    public class SetupForm : Form
    {
        /// <summary>
        /// These meta-info keys are read in LoadSettingsFromDB and written in ApplyConfig, so the
        /// two sides must use the same strings.
        /// </summary>
        private const String C_BR_ACTIVE_SUBSCRIBERS="BRActiveSubscribers";
        private const String C_TCS_ASSIGNED_CAREPHONES="TCSAssignedCarephones";
        private const String C_TCS_CAREPHONES_AT_SUBSCRIBER="TCSCarephonesAtSubscriber";
        private const String C_MAIN_ORGANIZATION = "MainOrganization";

        /// <summary>
        /// Polled by the status timer, started or stopped by the button, and given the log level on
        /// apply.
        /// </summary>
        private ISchedulerSetup scheduler;
        private Double m_totalPhysicalMemory_GB;
        /// <summary>
        /// The limit read from the database at the last successful load; ApplyConfig compares the
        /// text box against it to decide whether to write a new limit.
        /// </summary>
        private Double m_limitSQLServerMemory_GB;

        private IContainer components;
        private CheckBox checkBoxActivateAtStartup;
        private Button buttonStartStop;
        private Label labelStatus;
        private ComboBox comboBoxLogLevel;
        private Label label5;
        private System.Windows.Forms.Timer timSchedulerStatus;
        private CheckBox cbxTCSAssignedCarephones;
        private CheckBox cbxBRActiveSubscribers;
        private TabControl tabSetup;
        private TabPage tabScheduler;
        private Button btnOk;
        private Button btnCancel;
        private Button btnApply;
        private CheckBox cbxTCSCarephonesAtSubscriber;
        private Button btnShowSchedulerLog;
        private DatabaseConfig dbConfig;
        private TabPage tabGeneralSettings;
        private GroupBox groupBoxOrganization;
        private Label label1;
        private Label label2;
        private ComboBox cbxMainOrganization;
        private Label label3;
        private TextBox textBox1;
        private TabPage tabTelralixSettings;
        private GroupBox groupBox1;
        private Label label4;
        private TextBox tbxCallCenterPhoneNumber;
        private CheckBox cbxMobSecLogEnable;
        private Label label6;
        private ComboBox comboBoxVoiceConnectionTimeout;
        private TabPage tabSMSModem;
        private SMSModemConfig smsModemConfig;
        private NumericUpDown numSQLCommandTimeout;
        private Label label7;
        private GroupBox groupBox2;
        private TextBox tbxLimitSQLServerMemory_GB;
        private Label label8;
        private Label label9;
        private TextBox textBox5;
        private TextBox tbxAvailableMemory;
        private Label label10;
        
        /// <summary>
        /// InitializeComponent runs first, so setting RestartNeeded to true here overrides the
        /// false value the designer code assigns.
        /// </summary>
        public SetupForm(ISchedulerSetup scheduler,ISMSSetup smsMgr)
        {
            InitializeComponent();
            smsModemConfig.SMSSetup = smsMgr;
            dbConfig.RestartNeeded = true;
            this.scheduler = scheduler;
            ComputerInfo computerInfo = new ComputerInfo();
            // Divides the byte count by 1024^3; for example, 8 589 934 592 bytes gives 8.0 GB.
            m_totalPhysicalMemory_GB = (Single)computerInfo.TotalPhysicalMemory / (1024f * 1024f * 1024f);
        }

        private void SetupForm_Load(object sender, EventArgs e)
        {
            checkBoxActivateAtStartup.Checked = CTIConfiguration.Instance.SchedulerActivateAtStartup;

            tbxCallCenterPhoneNumber.Text = CTIConfiguration.Instance.MobSecCallbackPhoneNumber;
            cbxMobSecLogEnable.Checked = CTIConfiguration.Instance.MobSecLoggingEnabled;
            
            // Both assignments share one try block. A stored log level outside the four items
            // makes the SelectedIndex setter throw, which skips the voice timeout line and resets
            // the stored level to 0.
            try
            {
                comboBoxLogLevel.SelectedIndex = CTIConfiguration.Instance.SchedulerLogLevel;
                comboBoxVoiceConnectionTimeout.SelectedItem = CTIConfiguration.Instance.MobSecVoiceConnectionTimeout.ToString();
            }
            catch (Exception)
            {
                MessageBox.Show("Scheduler log level is out of range.\nSet value to 0");
                CTIConfiguration.Instance.SchedulerLogLevel = 0;
                comboBoxLogLevel.SelectedIndex = CTIConfiguration.Instance.SchedulerLogLevel;
            }
            
            tbxAvailableMemory.Text = m_totalPhysicalMemory_GB.ToString("0.0");
        }

        /// <summary>
        /// Runs when the connection test succeeds. It re-enables the controls first because an
        /// earlier failure may have disabled them, then sets the static connection string, which
        /// every later DBConfigHelper call depends on.
        /// </summary>
        private void LoadSettingsFromDB()
        {
            try
            {
                cbxBRActiveSubscribers.Enabled = true;
                cbxTCSAssignedCarephones.Enabled = true;
                cbxTCSCarephonesAtSubscriber.Enabled = true;
                numSQLCommandTimeout.Enabled = true;

                DBConfigHelper.SQLConnection = "Persist Security Info=False;" + "User ID=" + CTIConfiguration.Instance.DBUser +
                 ";Password=" + CTIConfiguration.Instance.DBPwd + ";Initial Catalog=" + CTIConfiguration.Instance.DBName +
                ";Server=" + CTIConfiguration.Instance.SQLServerInstance;

                cbxBRActiveSubscribers.CheckState = (DBConfigHelper.GetBoolValue(C_BR_ACTIVE_SUBSCRIBERS) ? CheckState.Checked : CheckState.Unchecked);
                cbxTCSAssignedCarephones.CheckState = (DBConfigHelper.GetBoolValue(C_TCS_ASSIGNED_CAREPHONES) ? CheckState.Checked : CheckState.Unchecked);
                cbxTCSCarephonesAtSubscriber.CheckState = (DBConfigHelper.GetBoolValue(C_TCS_CAREPHONES_AT_SUBSCRIBER) ? CheckState.Checked : CheckState.Unchecked);

                // The control accepts only 100 to 10000, so a stored value outside that range
                // throws here and is handled like a database failure.
                numSQLCommandTimeout.Value = CTIConfiguration.Instance.SchedulerDBCommandTimeout_ms;

                List<Organization> allOrgs = DBConfigHelper.GetAvailableOrganizations();

                cbxMainOrganization.Items.Clear();
                cbxMainOrganization.Items.AddRange(allOrgs.ToArray());
                
                // Guid.Empty means no main organization is set, and the combo is left without a
                // selection; an ID missing from the list also selects nothing, because Find
                // returns null.
                Guid actualMainOrganization = DBConfigHelper.GetGuidValue(C_MAIN_ORGANIZATION);
                if (actualMainOrganization != Guid.Empty)
                {
                    cbxMainOrganization.SelectedItem = allOrgs.Find(org => org.OrganizationID == actualMainOrganization);
                }

                m_limitSQLServerMemory_GB = DBConfigHelper.GetLimitSQLServerMemory_GB();
                tbxLimitSQLServerMemory_GB.Text = m_limitSQLServerMemory_GB.ToString("0.0");

                // With 8.0 GB installed, a limit of 8.0 shows red, a limit of 7.5 leaves 0.5 GB
                // and shows orange, and a limit of 6.0 shows black.
                if (m_limitSQLServerMemory_GB >= m_totalPhysicalMemory_GB)
                {
                    tbxLimitSQLServerMemory_GB.ForeColor = Color.Red;
                }
                else
                {
                    Double difference = m_totalPhysicalMemory_GB - m_limitSQLServerMemory_GB;
                    if (difference < 1)
                    {
                        tbxLimitSQLServerMemory_GB.ForeColor = Color.Orange;
                    }
                    else
                    {
                        tbxLimitSQLServerMemory_GB.ForeColor = Color.Black;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during loading greys out the database-backed controls and reports
                // the failure. Invoke runs the status update on the thread that owns the form's
                // handle.
                DisableDBSettings();

                // refresh connection status label
                String errTxt = "DB access failed: " + ex.Message + "\r\nPlease check parameters and retest connection";

                Invoke(new DatabaseConfig.UpdateDBConnectionStatusDelegate(dbConfig.UpdateDBConnectionStatus), new Object[2] 
                { 
                    errTxt, 
                    enDBConnectionTest.Failed 
                });
            }
        }

        /// <summary>
        /// The Indeterminate state marks the values as unknown. The organization combo and the
        /// memory box stay enabled.
        /// </summary>
        private void DisableDBSettings()
        {
            cbxBRActiveSubscribers.CheckState = CheckState.Indeterminate;
            cbxTCSAssignedCarephones.CheckState = CheckState.Indeterminate;
            cbxTCSCarephonesAtSubscriber.CheckState = CheckState.Indeterminate;
            cbxBRActiveSubscribers.Enabled = false;
            cbxTCSAssignedCarephones.Enabled = false;
            cbxTCSCarephonesAtSubscriber.Enabled = false;
            numSQLCommandTimeout.Enabled = false;
        }

        /// <summary>
        /// The caption set by UpdateStatus decides the action, so it reflects the scheduler state
        /// as of the last timer tick.
        /// </summary>
        private void buttonStartStop_Click(object sender, EventArgs e)
        {
            if (buttonStartStop.Text == "Stop")
            {
                scheduler.Stop();
            }
            else
            {
                scheduler.Start();
            }
        }

        private void timSchedulerStatus_Tick(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// The comparison ignores case. Any status other than STOPPED or UNSTARTED counts as
        /// running and offers Stop.
        /// </summary>
        private void UpdateStatus()
        {
            labelStatus.Text = scheduler.Status;
            string statusText = scheduler.Status.ToUpper();

            if (scheduler.IsDeleteHistoryRunning)
            {
                labelStatus.Text = labelStatus.Text + " (History deletion thread is running)";
            }

            if (statusText == "STOPPED" || statusText == "UNSTARTED")
            {
                buttonStartStop.Text = "Start";
            }
            else
            {
                buttonStartStop.Text = "Stop";
            }
        }

        /// <summary>
        /// The configuration-backed values and the log level are saved even when the database is
        /// unreachable. The voice timeout changes only when a parsable item is selected.
        /// </summary>
        private void ApplyConfig()
        {
            dbConfig.ApplyConfig();
            smsModemConfig.ApplyConfig();
            CTIConfiguration.Instance.SchedulerActivateAtStartup = checkBoxActivateAtStartup.Checked;

            int voiceConnectionTimeout;
            Double limitSQLServerMemory_GB;
            CTIConfiguration.Instance.SchedulerLogLevel = comboBoxLogLevel.SelectedIndex;
            scheduler.SetLogLevel(CTIConfiguration.Instance.SchedulerLogLevel);

            CTIConfiguration.Instance.MobSecCallbackPhoneNumber = tbxCallCenterPhoneNumber.Text;
            CTIConfiguration.Instance.MobSecLoggingEnabled = cbxMobSecLogEnable.Checked;

            if (comboBoxVoiceConnectionTimeout.SelectedItem != null && Int32.TryParse(comboBoxVoiceConnectionTimeout.SelectedItem.ToString(), out voiceConnectionTimeout))
            {
                CTIConfiguration.Instance.MobSecVoiceConnectionTimeout = voiceConnectionTimeout;
            }
            
            // When this returns early, the checkboxes, organization, command timeout and memory
            // limit are all left unsaved.
            if (!dbConfig.DBConnectionOk)
            {
                MessageBox.Show("Cannot save settings in DB, as connection has failed", "Warning");
                return; 
            }

            try
            {
                // Here the combined ConnectionString is used, whereas LoadSettingsFromDB builds
                // the string from its parts.
                DBConfigHelper.SQLConnection = CTIConfiguration.Instance.ConnectionString;
                DBConfigHelper.WriteMetaInfoValue(C_BR_ACTIVE_SUBSCRIBERS, cbxBRActiveSubscribers.Checked.ToString());
                DBConfigHelper.WriteMetaInfoValue(C_TCS_ASSIGNED_CAREPHONES, cbxTCSAssignedCarephones.Checked.ToString());
                DBConfigHelper.WriteMetaInfoValue(C_TCS_CAREPHONES_AT_SUBSCRIBER, cbxTCSCarephonesAtSubscriber.Checked.ToString());

                // This sits inside the database block, so it is skipped when the connection failed
                // or an earlier write threw.
                CTIConfiguration.Instance.SchedulerDBCommandTimeout_ms = (Int32)numSQLCommandTimeout.Value;

                Organization selOrg = cbxMainOrganization.SelectedItem as Organization;

                // When nothing is selected, an empty Guid is written, and LoadSettingsFromDB reads
                // that back as no selection.
                if (selOrg != null)
                    DBConfigHelper.WriteMetaInfoValue(C_MAIN_ORGANIZATION, selOrg.OrganizationID.ToString());
                else
                    DBConfigHelper.WriteMetaInfoValue(C_MAIN_ORGANIZATION, Guid.Empty.ToString());

                // Text that does not parse is ignored. If the loaded value was 6.0, entering 6.0
                // writes nothing, while 5.5 calls SetMaxSQLServerMemory_GB.
                if (Double.TryParse(tbxLimitSQLServerMemory_GB.Text, out limitSQLServerMemory_GB))
                {
                    if(m_limitSQLServerMemory_GB != limitSQLServerMemory_GB)
                        DBConfigHelper.SetMaxSQLServerMemory_GB(limitSQLServerMemory_GB);
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, and any writes after the failing one are skipped.
                dbConfig.UpdateDBConnectionStatus(ex.Message, enDBConnectionTest.Failed);
            }
        }

        /// <summary>
        /// Handles every way the form closes, including Ok after its apply; answering No keeps the
        /// dialog open.
        /// </summary>
        private void SetupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!dbConfig.DBConnectionOk)
            {
                if (MessageBox.Show("DB access has failed.\r\nAre you sure you want to leave setup?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                    e.Cancel = true;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ApplyConfig();
            Close();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            ApplyConfig();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Looks for the log and the viewer next to the running executable and falls back to
        /// Notepad when the viewer is missing. Exceptions are swallowed, so a failed launch shows
        /// nothing.
        /// </summary>
        private void btnShowSchedulerLog_Click(object sender, EventArgs e)
        {
            try
            {
                DirectoryInfo di = Directory.GetParent(Process.GetCurrentProcess().MainModule.FileName);
                String logFile = di.FullName + "\\logs\\CTI-ServerScheduler.log";
                String tlViewFile = di.FullName + "\\LiveLogViewer.exe";

                if (File.Exists(tlViewFile))
                {
                    new Process { StartInfo = { FileName = tlViewFile, Arguments = logFile }, EnableRaisingEvents = false }.Start();
                }
                else
                {
                    new Process { StartInfo = { FileName = "Notepad", Arguments = logFile }, EnableRaisingEvents = false }.Start();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Raised by dbConfig after a failed connection test.
        /// </summary>
        private void dbConfig_OnDBConnectionTestFailed()
        {
            DisableDBSettings();
        }

        /// <summary>
        /// Raised by dbConfig after a successful connection test, which is what fills the
        /// database-backed controls.
        /// </summary>
        private void dbConfig_OnDBConnectionTestSuccess()
        {
            LoadSettingsFromDB();
        }

        /// <summary>
        /// The status timer is created in components, so disposing them also stops the polling.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It starts the status timer with a 500 ms interval, limits the command
        /// timeout to 100 to 10000, and subscribes to the dbConfig test events that drive
        /// LoadSettingsFromDB and DisableDBSettings.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.checkBoxActivateAtStartup = new CheckBox();
            this.buttonStartStop = new Button();
            this.labelStatus = new Label();
            this.comboBoxLogLevel = new ComboBox();
            this.label5 = new Label();
            this.cbxTCSAssignedCarephones = new CheckBox();
            this.cbxBRActiveSubscribers = new CheckBox();
            this.timSchedulerStatus = new System.Windows.Forms.Timer(this.components);
            this.tabSetup = new TabControl();
            this.tabGeneralSettings = new TabPage();
            this.groupBox2 = new GroupBox();
            this.textBox5 = new TextBox();
            this.tbxAvailableMemory = new TextBox();
            this.label10 = new Label();
            this.tbxLimitSQLServerMemory_GB = new TextBox();
            this.label8 = new Label();
            this.label9 = new Label();
            this.groupBoxOrganization = new GroupBox();
            this.textBox1 = new TextBox();
            this.cbxMainOrganization = new ComboBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.tabScheduler = new TabPage();
            this.numSQLCommandTimeout = new NumericUpDown();
            this.label7 = new Label();
            this.btnShowSchedulerLog = new Button();
            this.cbxTCSCarephonesAtSubscriber = new CheckBox();
            this.tabTelralixSettings = new TabPage();
            this.cbxMobSecLogEnable = new CheckBox();
            this.groupBox1 = new GroupBox();
            this.comboBoxVoiceConnectionTimeout = new ComboBox();
            this.label6 = new Label();
            this.tbxCallCenterPhoneNumber = new TextBox();
            this.label4 = new Label();
            this.tabSMSModem = new TabPage();
            this.smsModemConfig = new SMSModemConfig();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnApply = new Button();
            this.dbConfig = new DatabaseConfig();
            this.tabSetup.SuspendLayout();
            this.tabGeneralSettings.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxOrganization.SuspendLayout();
            this.tabScheduler.SuspendLayout();
            ((ISupportInitialize)(this.numSQLCommandTimeout)).BeginInit();
            this.tabTelralixSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabSMSModem.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxActivateAtStartup
            // 
            this.checkBoxActivateAtStartup.AutoSize = true;
            this.checkBoxActivateAtStartup.Location = new Point(17, 19);
            this.checkBoxActivateAtStartup.Name = "checkBoxActivateAtStartup";
            this.checkBoxActivateAtStartup.Size = new Size(112, 17);
            this.checkBoxActivateAtStartup.TabIndex = 1;
            this.checkBoxActivateAtStartup.Text = "Activate at startup";
            this.checkBoxActivateAtStartup.UseVisualStyleBackColor = true;
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.Location = new Point(17, 42);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new Size(75, 23);
            this.buttonStartStop.TabIndex = 2;
            this.buttonStartStop.Text = "Start";
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.Click += new EventHandler(this.buttonStartStop_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.labelStatus.Location = new Point(107, 47);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(41, 13);
            this.labelStatus.TabIndex = 11;
            this.labelStatus.Text = "status";
            // 
            // comboBoxLogLevel
            // 
            this.comboBoxLogLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxLogLevel.FormattingEnabled = true;
            this.comboBoxLogLevel.Items.AddRange(new object[] {
            "0 : OFF - Only exceptions",
            "1 : Main operations, as when tasks are running",
            "2 : Level 1 + more info, like calculation of time of next task",
            "3 : Level 2 + SQL queries execution timing and status"});
            this.comboBoxLogLevel.Location = new Point(110, 73);
            this.comboBoxLogLevel.Name = "comboBoxLogLevel";
            this.comboBoxLogLevel.Size = new Size(344, 21);
            this.comboBoxLogLevel.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(14, 76);
            this.label5.Name = "label5";
            this.label5.Size = new Size(56, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Log level :";
            // 
            // cbxTCSAssignedCarephones
            // 
            this.cbxTCSAssignedCarephones.AutoSize = true;
            this.cbxTCSAssignedCarephones.Checked = true;
            this.cbxTCSAssignedCarephones.CheckState = CheckState.Indeterminate;
            this.cbxTCSAssignedCarephones.Location = new Point(17, 131);
            this.cbxTCSAssignedCarephones.Name = "cbxTCSAssignedCarephones";
            this.cbxTCSAssignedCarephones.Size = new Size(251, 17);
            this.cbxTCSAssignedCarephones.TabIndex = 6;
            this.cbxTCSAssignedCarephones.Text = "Test call supervision: only assigned carephones";
            this.cbxTCSAssignedCarephones.UseVisualStyleBackColor = true;
            // 
            // cbxBRActiveSubscribers
            // 
            this.cbxBRActiveSubscribers.AutoSize = true;
            this.cbxBRActiveSubscribers.Checked = true;
            this.cbxBRActiveSubscribers.CheckState = CheckState.Indeterminate;
            this.cbxBRActiveSubscribers.Location = new Point(17, 108);
            this.cbxBRActiveSubscribers.Name = "cbxBRActiveSubscribers";
            this.cbxBRActiveSubscribers.Size = new Size(220, 17);
            this.cbxBRActiveSubscribers.TabIndex = 5;
            this.cbxBRActiveSubscribers.Text = "Birthday reminder: only active subscribers";
            this.cbxBRActiveSubscribers.UseVisualStyleBackColor = true;
            // 
            // timSchedulerStatus
            // 
            this.timSchedulerStatus.Enabled = true;
            this.timSchedulerStatus.Interval = 500;
            this.timSchedulerStatus.Tick += new EventHandler(this.timSchedulerStatus_Tick);
            // 
            // tabSetup
            // 
            this.tabSetup.Controls.Add(this.tabGeneralSettings);
            this.tabSetup.Controls.Add(this.tabScheduler);
            this.tabSetup.Controls.Add(this.tabTelralixSettings);
            this.tabSetup.Controls.Add(this.tabSMSModem);
            this.tabSetup.Location = new Point(10, 198);
            this.tabSetup.Name = "tabSetup";
            this.tabSetup.SelectedIndex = 0;
            this.tabSetup.Size = new Size(692, 308);
            this.tabSetup.TabIndex = 2;
            // 
            // tabGeneralSettings
            // 
            this.tabGeneralSettings.Controls.Add(this.groupBox2);
            this.tabGeneralSettings.Controls.Add(this.groupBoxOrganization);
            this.tabGeneralSettings.Controls.Add(this.label1);
            this.tabGeneralSettings.Location = new Point(4, 22);
            this.tabGeneralSettings.Name = "tabGeneralSettings";
            this.tabGeneralSettings.Padding = new Padding(3);
            this.tabGeneralSettings.Size = new Size(684, 282);
            this.tabGeneralSettings.TabIndex = 1;
            this.tabGeneralSettings.Text = "General settings";
            this.tabGeneralSettings.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.textBox5);
            this.groupBox2.Controls.Add(this.tbxAvailableMemory);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.tbxLimitSQLServerMemory_GB);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Location = new Point(6, 93);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(672, 183);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Limit SQL Server Memory Usage";
            // 
            // textBox5
            // 
            this.textBox5.BorderStyle = BorderStyle.None;
            this.textBox5.Location = new Point(316, 57);
            this.textBox5.Multiline = true;
            this.textBox5.Name = "textBox5";
            this.textBox5.ReadOnly = true;
            this.textBox5.Size = new Size(197, 16);
            this.textBox5.TabIndex = 4;
            this.textBox5.Text = "Keep at least 1 GB for the system";
            // 
            // tbxAvailableMemory
            // 
            this.tbxAvailableMemory.Location = new Point(194, 26);
            this.tbxAvailableMemory.Name = "tbxAvailableMemory";
            this.tbxAvailableMemory.ReadOnly = true;
            this.tbxAvailableMemory.Size = new Size(107, 20);
            this.tbxAvailableMemory.TabIndex = 5;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(11, 29);
            this.label10.Name = "label10";
            this.label10.Size = new Size(144, 13);
            this.label10.TabIndex = 4;
            this.label10.Text = "Total Memory Available [GB]:";
            // 
            // tbxLimitSQLServerMemory_GB
            // 
            this.tbxLimitSQLServerMemory_GB.Location = new Point(194, 54);
            this.tbxLimitSQLServerMemory_GB.Name = "tbxLimitSQLServerMemory_GB";
            this.tbxLimitSQLServerMemory_GB.Size = new Size(107, 20);
            this.tbxLimitSQLServerMemory_GB.TabIndex = 3;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(11, 57);
            this.label8.Name = "label8";
            this.label8.Size = new Size(153, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Limit SQL Server Memory [GB]:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(227, 33);
            this.label9.Name = "label9";
            this.label9.Size = new Size(0, 13);
            this.label9.TabIndex = 0;
            // 
            // groupBoxOrganization
            // 
            this.groupBoxOrganization.Controls.Add(this.textBox1);
            this.groupBoxOrganization.Controls.Add(this.cbxMainOrganization);
            this.groupBoxOrganization.Controls.Add(this.label3);
            this.groupBoxOrganization.Controls.Add(this.label2);
            this.groupBoxOrganization.Location = new Point(6, 6);
            this.groupBoxOrganization.Name = "groupBoxOrganization";
            this.groupBoxOrganization.Size = new Size(672, 81);
            this.groupBoxOrganization.TabIndex = 2;
            this.groupBoxOrganization.TabStop = false;
            this.groupBoxOrganization.Text = "Orgranizations (change requires configuration reload)";
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Location = new Point(469, 30);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(197, 41);
            this.textBox1.TabIndex = 3;
            this.textBox1.Text = "Users of the main orgranization will have access to all other organizations";
            // 
            // cbxMainOrganization
            // 
            this.cbxMainOrganization.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxMainOrganization.Location = new Point(113, 30);
            this.cbxMainOrganization.Name = "cbxMainOrganization";
            this.cbxMainOrganization.RightToLeft = RightToLeft.No;
            this.cbxMainOrganization.Size = new Size(350, 21);
            this.cbxMainOrganization.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(11, 33);
            this.label3.Name = "label3";
            this.label3.Size = new Size(96, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Main organization :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(227, 33);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0, 13);
            this.label2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(17, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0, 13);
            this.label1.TabIndex = 0;
            // 
            // tabScheduler
            // 
            this.tabScheduler.BorderStyle = BorderStyle.Fixed3D;
            this.tabScheduler.Controls.Add(this.numSQLCommandTimeout);
            this.tabScheduler.Controls.Add(this.label7);
            this.tabScheduler.Controls.Add(this.btnShowSchedulerLog);
            this.tabScheduler.Controls.Add(this.cbxTCSCarephonesAtSubscriber);
            this.tabScheduler.Controls.Add(this.cbxTCSAssignedCarephones);
            this.tabScheduler.Controls.Add(this.buttonStartStop);
            this.tabScheduler.Controls.Add(this.cbxBRActiveSubscribers);
            this.tabScheduler.Controls.Add(this.labelStatus);
            this.tabScheduler.Controls.Add(this.checkBoxActivateAtStartup);
            this.tabScheduler.Controls.Add(this.comboBoxLogLevel);
            this.tabScheduler.Controls.Add(this.label5);
            this.tabScheduler.Location = new Point(4, 22);
            this.tabScheduler.Name = "tabScheduler";
            this.tabScheduler.Padding = new Padding(3);
            this.tabScheduler.Size = new Size(684, 282);
            this.tabScheduler.TabIndex = 0;
            this.tabScheduler.Text = "Scheduler";
            this.tabScheduler.UseVisualStyleBackColor = true;
            // 
            // numSQLCommandTimeout
            // 
            this.numSQLCommandTimeout.Location = new Point(252, 211);
            this.numSQLCommandTimeout.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numSQLCommandTimeout.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numSQLCommandTimeout.Name = "numSQLCommandTimeout";
            this.numSQLCommandTimeout.Size = new Size(120, 20);
            this.numSQLCommandTimeout.TabIndex = 23;
            this.numSQLCommandTimeout.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(14, 213);
            this.label7.Name = "label7";
            this.label7.Size = new Size(211, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "History deletion SQL command timeout [ms]";
            // 
            // btnShowSchedulerLog
            // 
            this.btnShowSchedulerLog.Location = new Point(460, 71);
            this.btnShowSchedulerLog.Name = "btnShowSchedulerLog";
            this.btnShowSchedulerLog.Size = new Size(93, 23);
            this.btnShowSchedulerLog.TabIndex = 4;
            this.btnShowSchedulerLog.Text = "Show log file";
            this.btnShowSchedulerLog.UseVisualStyleBackColor = true;
            this.btnShowSchedulerLog.Click += new EventHandler(this.btnShowSchedulerLog_Click);
            // 
            // cbxTCSCarephonesAtSubscriber
            // 
            this.cbxTCSCarephonesAtSubscriber.AutoSize = true;
            this.cbxTCSCarephonesAtSubscriber.Checked = true;
            this.cbxTCSCarephonesAtSubscriber.CheckState = CheckState.Indeterminate;
            this.cbxTCSCarephonesAtSubscriber.Location = new Point(17, 154);
            this.cbxTCSCarephonesAtSubscriber.Name = "cbxTCSCarephonesAtSubscriber";
            this.cbxTCSCarephonesAtSubscriber.Size = new Size(269, 17);
            this.cbxTCSCarephonesAtSubscriber.TabIndex = 7;
            this.cbxTCSCarephonesAtSubscriber.Text = "Test call supervision: only carephones at subscriber";
            this.cbxTCSCarephonesAtSubscriber.UseVisualStyleBackColor = true;
            // 
            // tabTelralixSettings
            // 
            this.tabTelralixSettings.Controls.Add(this.cbxMobSecLogEnable);
            this.tabTelralixSettings.Controls.Add(this.groupBox1);
            this.tabTelralixSettings.Location = new Point(4, 22);
            this.tabTelralixSettings.Name = "tabTelralixSettings";
            this.tabTelralixSettings.Padding = new Padding(3);
            this.tabTelralixSettings.Size = new Size(684, 282);
            this.tabTelralixSettings.TabIndex = 2;
            this.tabTelralixSettings.Text = "Telralix settings";
            this.tabTelralixSettings.UseVisualStyleBackColor = true;
            // 
            // cbxMobSecLogEnable
            // 
            this.cbxMobSecLogEnable.AutoSize = true;
            this.cbxMobSecLogEnable.Checked = true;
            this.cbxMobSecLogEnable.CheckState = CheckState.Checked;
            this.cbxMobSecLogEnable.Location = new Point(6, 262);
            this.cbxMobSecLogEnable.Name = "cbxMobSecLogEnable";
            this.cbxMobSecLogEnable.Size = new Size(297, 17);
            this.cbxMobSecLogEnable.TabIndex = 6;
            this.cbxMobSecLogEnable.Text = "Enable Telralix Logging (change requires CTI-Server restart)";
            this.cbxMobSecLogEnable.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxVoiceConnectionTimeout);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.tbxCallCenterPhoneNumber);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(672, 97);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Call center phone number (works immediately)";
            // 
            // comboBoxVoiceConnectionTimeout
            // 
            this.comboBoxVoiceConnectionTimeout.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxVoiceConnectionTimeout.FormattingEnabled = true;
            this.comboBoxVoiceConnectionTimeout.Items.AddRange(new object[] {
            "30",
            "45",
            "60",
            "75",
            "90"});
            this.comboBoxVoiceConnectionTimeout.Location = new Point(176, 56);
            this.comboBoxVoiceConnectionTimeout.Name = "comboBoxVoiceConnectionTimeout";
            this.comboBoxVoiceConnectionTimeout.Size = new Size(287, 21);
            this.comboBoxVoiceConnectionTimeout.TabIndex = 6;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(11, 59);
            this.label6.Name = "label6";
            this.label6.Size = new Size(159, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Voice connection timeout [sec] :";
            // 
            // tbxCallCenterPhoneNumber
            // 
            this.tbxCallCenterPhoneNumber.Location = new Point(176, 30);
            this.tbxCallCenterPhoneNumber.Name = "tbxCallCenterPhoneNumber";
            this.tbxCallCenterPhoneNumber.Size = new Size(287, 20);
            this.tbxCallCenterPhoneNumber.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(11, 33);
            this.label4.Name = "label4";
            this.label4.Size = new Size(85, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Phone number : ";
            // 
            // tabSMSModem
            // 
            this.tabSMSModem.Controls.Add(this.smsModemConfig);
            this.tabSMSModem.Location = new Point(4, 22);
            this.tabSMSModem.Name = "tabSMSModem";
            this.tabSMSModem.Padding = new Padding(3);
            this.tabSMSModem.Size = new Size(684, 282);
            this.tabSMSModem.TabIndex = 3;
            this.tabSMSModem.Text = "SMS Modem";
            this.tabSMSModem.UseVisualStyleBackColor = true;
            // 
            // smsModemConfig
            // 
            this.smsModemConfig.Dock = DockStyle.Fill;
            this.smsModemConfig.Location = new Point(3, 3);
            this.smsModemConfig.Name = "smsModemConfig";
            this.smsModemConfig.Size = new Size(678, 276);
            this.smsModemConfig.SMSSetup = null;
            this.smsModemConfig.TabIndex = 0;
            // 
            // btnOk
            // 
            this.btnOk.Location = new Point(445, 512);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 50;
            this.btnOk.Text = "&Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(536, 512);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 51;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new Point(627, 512);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(75, 23);
            this.btnApply.TabIndex = 52;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // dbConfig
            // 
            this.dbConfig.Location = new Point(10, 5);
            this.dbConfig.Name = "dbConfig";
            this.dbConfig.RestartNeeded = false;
            this.dbConfig.Size = new Size(701, 185);
            this.dbConfig.TabIndex = 1;
            this.dbConfig.OnDBConnectionTestFailed += new DatabaseConfig.DatabaseConnectionTestHandler(this.dbConfig_OnDBConnectionTestFailed);
            this.dbConfig.OnDBConnectionTestSuccess += new DatabaseConfig.DatabaseConnectionTestHandler(this.dbConfig_OnDBConnectionTestSuccess);
            // 
            // SetupForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(723, 541);
            this.ControlBox = false;
            this.Controls.Add(this.dbConfig);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.tabSetup);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "SetupForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Setup";
            this.FormClosing += new FormClosingEventHandler(this.SetupForm_FormClosing);
            this.Load += new EventHandler(this.SetupForm_Load);
            this.tabSetup.ResumeLayout(false);
            this.tabGeneralSettings.ResumeLayout(false);
            this.tabGeneralSettings.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxOrganization.ResumeLayout(false);
            this.groupBoxOrganization.PerformLayout();
            this.tabScheduler.ResumeLayout(false);
            this.tabScheduler.PerformLayout();
            ((ISupportInitialize)(this.numSQLCommandTimeout)).EndInit();
            this.tabTelralixSettings.ResumeLayout(false);
            this.tabTelralixSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabSMSModem.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // ------- GUI updates ---------
        private delegate void UpdateSettingsFromDBDelegate();
    }
}
