/*
 * A WinForms panel that copies the SMS modem settings from CTIConfiguration.Instance into its
 * controls when it is constructed. ApplyConfig writes them back and then asks the attached
 * ISMSSetup, if there is one, to apply them. The SMS Support checkbox and the IP/RS232 choice
 * decide which controls are enabled. A 500 ms timer polls the ISMSSetup for signal level,
 * connection status and last error while SMS support is checked, and shows N/A otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CTIServerConfig
{
    public class SMSModemConfig : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox cbxSMSSupport;
        private System.Windows.Forms.Label lblSignalLabel;
        private System.Windows.Forms.Label lblSignalStrength;
        private System.Windows.Forms.GroupBox gbxSettings;
        private System.Windows.Forms.TextBox tbxPort;
        private System.Windows.Forms.ComboBox cbxCOM;
        private System.Windows.Forms.TextBox tbxIPAddress;
        private System.Windows.Forms.RadioButton rdbRS232;
        private System.Windows.Forms.RadioButton rbtIP;
        private System.Windows.Forms.GroupBox gbxStatus;
        private System.Windows.Forms.RichTextBox rtbErrors;
        private System.Windows.Forms.Label lblIsConnected;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.CheckBox cbxSMSLoggingEnabled;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbxCountryCode;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// Null until a caller assigns it; ApplyConfig and the status timer both skip it while it
        /// is null.
        /// </summary>
        public ISMSSetup SMSSetup { get; set; }

        public SMSModemConfig()
        {
            SMSSetup = null;

            // Must run before any control is touched below.
            InitializeComponent();

            // Lists only the ports present when the panel is constructed; a port that appears
            // later shows up only in a new instance.
            cbxCOM.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());

            if(cbxCOM.Items.Count > 0)
            {
                cbxCOM.SelectedIndex = 0;
            }

            cbxSMSSupport.Checked = CTIConfiguration.Instance.SMSEnabled;

            // Assigning Checked may raise the CheckedChanged handlers, which run
            // UpdateConfigActivation early; that is harmless, since the final call below repeats
            // it.
            rbtIP.Checked = CTIConfiguration.Instance.SMSIsIPModem;
            rdbRS232.Checked = !rbtIP.Checked;


            cbxSMSLoggingEnabled.Checked = CTIConfiguration.Instance.SMSLoggingEnabled;

            tbxCountryCode.Text = CTIConfiguration.Instance.SMSCountryCode;

            try
            {
                // Any exception from this assignment is swallowed, so loading the remaining fields
                // continues.
                cbxCOM.SelectedItem = CTIConfiguration.Instance.SMSRS232Port;
            }
            catch(Exception)
            {
                //Doesn't matter
            }

            tbxIPAddress.Text = CTIConfiguration.Instance.SMSModemIPAddress;
            tbxPort.Text = CTIConfiguration.Instance.SMSModemIPPort.ToString();

            // Needed because an assignment above that leaves a control's value unchanged raises no
            // CheckedChanged. With SMSEnabled false and SMSIsIPModem true, neither handler fires,
            // and cbxCOM would otherwise stay enabled.
            UpdateConfigActivation();
        }

        public void ApplyConfig()
        {
            CTIConfiguration.Instance.SMSEnabled = cbxSMSSupport.Checked;

            CTIConfiguration.Instance.SMSIsIPModem = rbtIP.Checked;
            CTIConfiguration.Instance.SMSModemIPAddress = tbxIPAddress.Text;
            CTIConfiguration.Instance.SMSLoggingEnabled = cbxSMSLoggingEnabled.Checked;

            CTIConfiguration.Instance.SMSCountryCode = tbxCountryCode.Text;

            // With no COM ports listed, the previously stored port is kept rather than cleared.
            if(cbxCOM.SelectedItem != null)
            {
                CTIConfiguration.Instance.SMSRS232Port = cbxCOM.SelectedItem.ToString();
            }

            //Port
            int port = 10001;
            // TryParse writes 0 on failure, so the default is restored: "abc" stores 10001 and the
            // box is rewritten to show it. Only parseability is checked.
            if(!int.TryParse(tbxPort.Text, out port))
            {
                port = 10001;
            }
            tbxPort.Text = port.ToString();

            CTIConfiguration.Instance.SMSModemIPPort = port;

            // Runs after every CTIConfiguration write above; with no setup attached, the values
            // are only stored.
            if(SMSSetup != null)
            {
                SMSSetup.ApplyConfig();
            }
        }

        private void cbxSMSSupport_CheckedChanged(object sender, EventArgs e)
        {
            UpdateConfigActivation();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if((SMSSetup != null) && cbxSMSSupport.Checked)
            {
                // Scales the level by 6/32 and truncates: 16 gives (16/32)*6 = 3, shown as "3/5";
                // 20 gives 3.75, also shown as "3/5".
                int percent = (int)((SMSSetup.SignalLevel / 32.0f) * 6.0f);
                lblSignalStrength.Text = percent + "/5";


                lblIsConnected.Text = SMSSetup.ConnectionStatus.ToString();

                switch(SMSSetup.ConnectionStatus)
                {
                case ConnectionStatus.Connecting:
                    lblIsConnected.ForeColor = System.Drawing.Color.Orange;
                    break;
                case ConnectionStatus.Connected:
                    lblIsConnected.ForeColor = System.Drawing.Color.Green;
                    break;
                case ConnectionStatus.Disconnected:
                    lblIsConnected.ForeColor = System.Drawing.Color.Red;
                    break;
                case ConnectionStatus.GSMNetworkDisconnected:
                    lblIsConnected.ForeColor = System.Drawing.Color.Red;
                    break;
                default:
                    lblIsConnected.ForeColor = System.Drawing.Color.Black;
                    break;
                }

                // Replaces the whole text on each tick, so the box holds only the current last
                // error.
                rtbErrors.Text = SMSSetup.GetLastError();
            }
            else
            {
                lblSignalStrength.Text = "N/A";
                lblIsConnected.Text = "N/A";
                lblIsConnected.ForeColor = System.Drawing.Color.Black;
                rtbErrors.Text = "";
            }
        }

        private void rbtIP_CheckedChanged(object sender, EventArgs e)
        {
            UpdateConfigActivation();
        }

        /// <summary>
        /// A disabled group box disables its children, so the per-link enabling below takes effect
        /// only while SMS support is checked.
        /// </summary>
        private void UpdateConfigActivation()
        {
            gbxSettings.Enabled = cbxSMSSupport.Checked;
            gbxStatus.Enabled = cbxSMSSupport.Checked;

            tbxIPAddress.Enabled = rbtIP.Checked;
            tbxPort.Enabled = rbtIP.Checked;

            cbxCOM.Enabled = rdbRS232.Checked;
        }

        /// <summary>
        /// components owns the timer, so disposing the control also stops the polling.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cbxSMSSupport = new System.Windows.Forms.CheckBox();
            this.lblSignalLabel = new System.Windows.Forms.Label();
            this.lblSignalStrength = new System.Windows.Forms.Label();
            this.gbxSettings = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbxCountryCode = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbxPort = new System.Windows.Forms.TextBox();
            this.cbxCOM = new System.Windows.Forms.ComboBox();
            this.tbxIPAddress = new System.Windows.Forms.TextBox();
            this.rdbRS232 = new System.Windows.Forms.RadioButton();
            this.rbtIP = new System.Windows.Forms.RadioButton();
            this.gbxStatus = new System.Windows.Forms.GroupBox();
            this.lblIsConnected = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.rtbErrors = new System.Windows.Forms.RichTextBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.cbxSMSLoggingEnabled = new System.Windows.Forms.CheckBox();
            this.gbxSettings.SuspendLayout();
            this.gbxStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbxSMSSupport
            // 
            this.cbxSMSSupport.AutoSize = true;
            this.cbxSMSSupport.Location = new System.Drawing.Point(3, 3);
            this.cbxSMSSupport.Name = "cbxSMSSupport";
            this.cbxSMSSupport.Size = new System.Drawing.Size(89, 17);
            this.cbxSMSSupport.TabIndex = 0;
            this.cbxSMSSupport.Text = "SMS Support";
            this.cbxSMSSupport.UseVisualStyleBackColor = true;
            this.cbxSMSSupport.CheckedChanged += new System.EventHandler(this.cbxSMSSupport_CheckedChanged);
            // 
            // lblSignalLabel
            // 
            this.lblSignalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSignalLabel.AutoSize = true;
            this.lblSignalLabel.Location = new System.Drawing.Point(595, 20);
            this.lblSignalLabel.Name = "lblSignalLabel";
            this.lblSignalLabel.Size = new System.Drawing.Size(77, 13);
            this.lblSignalLabel.TabIndex = 1;
            this.lblSignalLabel.Text = "Signal strength";
            // 
            // lblSignalStrength
            // 
            this.lblSignalStrength.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSignalStrength.AutoSize = true;
            this.lblSignalStrength.Location = new System.Drawing.Point(675, 20);
            this.lblSignalStrength.Name = "lblSignalStrength";
            this.lblSignalStrength.Size = new System.Drawing.Size(16, 13);
            this.lblSignalStrength.TabIndex = 2;
            this.lblSignalStrength.Text = "-1";
            // 
            // gbxSettings
            // 
            this.gbxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxSettings.Controls.Add(this.label6);
            this.gbxSettings.Controls.Add(this.label5);
            this.gbxSettings.Controls.Add(this.label4);
            this.gbxSettings.Controls.Add(this.tbxCountryCode);
            this.gbxSettings.Controls.Add(this.label3);
            this.gbxSettings.Controls.Add(this.tbxPort);
            this.gbxSettings.Controls.Add(this.cbxCOM);
            this.gbxSettings.Controls.Add(this.tbxIPAddress);
            this.gbxSettings.Controls.Add(this.rdbRS232);
            this.gbxSettings.Controls.Add(this.rbtIP);
            this.gbxSettings.Enabled = false;
            this.gbxSettings.Location = new System.Drawing.Point(3, 26);
            this.gbxSettings.Name = "gbxSettings";
            this.gbxSettings.Size = new System.Drawing.Size(702, 146);
            this.gbxSettings.TabIndex = 3;
            this.gbxSettings.TabStop = false;
            this.gbxSettings.Text = "Settings (works immediately)";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(50, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "Port:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(50, 40);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "IP Address:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(188, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(199, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "(+49 for Germany, +41 for Switzerland,...)";
            // 
            // tbxCountryCode
            // 
            this.tbxCountryCode.Location = new System.Drawing.Point(133, 115);
            this.tbxCountryCode.Name = "tbxCountryCode";
            this.tbxCountryCode.Size = new System.Drawing.Size(49, 20);
            this.tbxCountryCode.TabIndex = 20;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "Local country code:";
            // 
            // tbxPort
            // 
            this.tbxPort.Location = new System.Drawing.Point(133, 61);
            this.tbxPort.Name = "tbxPort";
            this.tbxPort.Size = new System.Drawing.Size(46, 20);
            this.tbxPort.TabIndex = 17;
            this.tbxPort.Text = "10001";
            // 
            // cbxCOM
            // 
            this.cbxCOM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxCOM.FormattingEnabled = true;
            this.cbxCOM.Location = new System.Drawing.Point(133, 87);
            this.cbxCOM.Name = "cbxCOM";
            this.cbxCOM.Size = new System.Drawing.Size(153, 21);
            this.cbxCOM.TabIndex = 16;
            // 
            // tbxIPAddress
            // 
            this.tbxIPAddress.Location = new System.Drawing.Point(133, 37);
            this.tbxIPAddress.Name = "tbxIPAddress";
            this.tbxIPAddress.Size = new System.Drawing.Size(153, 20);
            this.tbxIPAddress.TabIndex = 15;
            // 
            // rdbRS232
            // 
            this.rdbRS232.AutoSize = true;
            this.rdbRS232.Location = new System.Drawing.Point(6, 91);
            this.rdbRS232.Name = "rdbRS232";
            this.rdbRS232.Size = new System.Drawing.Size(81, 17);
            this.rdbRS232.TabIndex = 13;
            this.rdbRS232.Text = "RS232 Link";
            this.rdbRS232.UseVisualStyleBackColor = true;
            // 
            // rbtIP
            // 
            this.rbtIP.AutoSize = true;
            this.rbtIP.Checked = true;
            this.rbtIP.Location = new System.Drawing.Point(6, 19);
            this.rbtIP.Name = "rbtIP";
            this.rbtIP.Size = new System.Drawing.Size(58, 17);
            this.rbtIP.TabIndex = 14;
            this.rbtIP.TabStop = true;
            this.rbtIP.Text = "IP Link";
            this.rbtIP.UseVisualStyleBackColor = true;
            this.rbtIP.CheckedChanged += new System.EventHandler(this.rbtIP_CheckedChanged);
            // 
            // gbxStatus
            // 
            this.gbxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxStatus.Controls.Add(this.lblIsConnected);
            this.gbxStatus.Controls.Add(this.label1);
            this.gbxStatus.Controls.Add(this.rtbErrors);
            this.gbxStatus.Controls.Add(this.lblSignalLabel);
            this.gbxStatus.Controls.Add(this.lblSignalStrength);
            this.gbxStatus.Enabled = false;
            this.gbxStatus.Location = new System.Drawing.Point(4, 178);
            this.gbxStatus.Name = "gbxStatus";
            this.gbxStatus.Size = new System.Drawing.Size(701, 97);
            this.gbxStatus.TabIndex = 4;
            this.gbxStatus.TabStop = false;
            this.gbxStatus.Text = "Status";
            // 
            // lblIsConnected
            // 
            this.lblIsConnected.AutoSize = true;
            this.lblIsConnected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIsConnected.Location = new System.Drawing.Point(108, 20);
            this.lblIsConnected.Name = "lblIsConnected";
            this.lblIsConnected.Size = new System.Drawing.Size(30, 13);
            this.lblIsConnected.TabIndex = 5;
            this.lblIsConnected.Text = "N/A";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Connection status:";
            // 
            // rtbErrors
            // 
            this.rtbErrors.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbErrors.Location = new System.Drawing.Point(6, 44);
            this.rtbErrors.Name = "rtbErrors";
            this.rtbErrors.ReadOnly = true;
            this.rtbErrors.Size = new System.Drawing.Size(689, 47);
            this.rtbErrors.TabIndex = 3;
            this.rtbErrors.Text = "";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 500;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // cbxSMSLoggingEnabled
            // 
            this.cbxSMSLoggingEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbxSMSLoggingEnabled.AutoSize = true;
            this.cbxSMSLoggingEnabled.Location = new System.Drawing.Point(4, 280);
            this.cbxSMSLoggingEnabled.Name = "cbxSMSLoggingEnabled";
            this.cbxSMSLoggingEnabled.Size = new System.Drawing.Size(339, 17);
            this.cbxSMSLoggingEnabled.TabIndex = 5;
            this.cbxSMSLoggingEnabled.Text = "Enable SMS Protocol Logging (change requires CTI-Server restart)";
            this.cbxSMSLoggingEnabled.UseVisualStyleBackColor = true;
            // 
            // SMSModemConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbxSMSLoggingEnabled);
            this.Controls.Add(this.gbxStatus);
            this.Controls.Add(this.gbxSettings);
            this.Controls.Add(this.cbxSMSSupport);
            this.Name = "SMSModemConfig";
            this.Size = new System.Drawing.Size(708, 297);
            this.gbxSettings.ResumeLayout(false);
            this.gbxSettings.PerformLayout();
            this.gbxStatus.ResumeLayout(false);
            this.gbxStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
