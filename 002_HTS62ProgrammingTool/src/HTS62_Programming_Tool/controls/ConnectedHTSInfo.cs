/*
 * A WinForms user control that shows read-only details of one selected device: name, IP, serial
 * number, firmware, hardware, voice file, MAC address, paired serial and language pack.
 * ClearFields picks the selected IP and empties the fields. UpdateData and
 * UpdateCarephoneVerInformation may be called from any thread; they re-run themselves on the UI
 * thread through Invoke and ignore data for any IP other than the selected one. UpdateData stores
 * DeviceInfo before handing the version data on, because the version fields stay blank while
 * DeviceInfo is null. Writing the IP text box also rewrites IPAddress through its TextChanged
 * handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using HTS62_Programming_Tool.Network;


namespace HTS62_Programming_Tool.controls
{
    public class ConnectedHTSInfo : UserControl
    {
        private IContainer components;
        private System.Windows.Forms.Label lblFWVersion;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.TextBox tbxSerialNumber;
        private System.Windows.Forms.TextBox tbxVersionValue;
        private System.Windows.Forms.Label lblIP;
        private System.Windows.Forms.TextBox tbxBoxIP;
        private System.Windows.Forms.Label lblDeviceName;
        private System.Windows.Forms.TextBox tbxDeviceName;
        private System.Windows.Forms.Label lblHWVersion;
        private System.Windows.Forms.TextBox tbxFWVersion;
        private System.Windows.Forms.TextBox tbxHWVersion;
        private System.Windows.Forms.TextBox tbxVoiceFileVersion;
        private System.Windows.Forms.Label lblVoiceFileVersion;
        private System.Windows.Forms.TextBox tbxMACAddress;
        private System.Windows.Forms.Label lblMACAddress;
        private System.Windows.Forms.TextBox tbxPaired;
        private System.Windows.Forms.Label lblPaired;
        /// <summary>
        /// Paired indicator, set to connected-enabled, connected-disabled or disconnected by the
        /// update and clear methods.
        /// </summary>
        private StatusUserControl statusPaired;
        private System.Windows.Forms.TextBox tbxLanguagePack;
        private System.Windows.Forms.Label lblLanguagePack;
        /// <summary>
        /// Last device accepted by UpdateData; while it is null, the update methods write empty
        /// text instead of device values.
        /// </summary>
        public IPDeviceInfo DeviceInfo { get; set; }
        /// <summary>
        /// Selected IP used as the filter for incoming updates; set by ClearFields and kept equal
        /// to the IP box text by tbxBoxIP_TextChanged.
        /// </summary>
        public string IPAddress { get; private set; }

        public ConnectedHTSInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method to update translatable fields for the current language
        /// </summary>
        public void TranslateHeaderFields()
        {
            // Each label text is looked up by key through MainForm.GetTranslation, so this must be
            // called again after the language changes.
            lblHeader.Text = MainForm.GetTranslation("HTSInfoHeader");
            lblFWVersion.Text = MainForm.GetTranslation("HTSVersionHeader");
            lblSerialNumber.Text = MainForm.GetTranslation("HTSSerialNumberHeader");
            lblIP.Text = MainForm.GetTranslation("ipHeader");
            lblFWVersion.Text = MainForm.GetTranslation("FWVersionHeader");
            lblHWVersion.Text = MainForm.GetTranslation("HWVersionHeader");
            lblVoiceFileVersion.Text = MainForm.GetTranslation("voiceFileVersionHeader");
            lblMACAddress.Text = MainForm.GetTranslation("MACAddressHeader");
            lblDeviceName.Text = MainForm.GetTranslation("deviceNameHeader");
            lblPaired.Text = MainForm.GetTranslation("pairedHeader");

            lblLanguagePack.Text = MainForm.GetTranslation("LanguagePack");
            var toolTip = new ToolTip();
            toolTip.SetToolTip(lblLanguagePack, MainForm.GetTranslation("LanguagePackHint"));
        }
        public void UpdateCarephoneVerInformation(string ipAddress, HTSVersion htsVersion)
        {
            // When called off the UI thread, Invoke runs this same method synchronously on the UI
            // thread with the same arguments, and this call returns without touching any control.
            if (InvokeRequired)
            {
                Invoke(new UpdateCarephoneVerInformationHandler(UpdateCarephoneVerInformation), new object[] { ipAddress, htsVersion });
                return;
            }

            if (ipAddress == null || ipAddress != IPAddress) return;

            if (htsVersion != null)
            {
                tbxHWVersion.Text = (DeviceInfo != null ? htsVersion.HardwareVersion : "");
                tbxMACAddress.Text = (DeviceInfo != null ? htsVersion.MacAddress : "");
                tbxVoiceFileVersion.Text = (DeviceInfo != null ? htsVersion.VoiceFile : "");
                tbxPaired.Text = (DeviceInfo != null ? htsVersion.SerialPaired : "");
                tbxLanguagePack.Text = DeviceInfo != null ? htsVersion.LanguagePack : "";
                // The indicator shows a pairing state only when a device is known and SerialPaired
                // is non-empty; IsPaired then picks enabled or disabled, and any other case shows
                // disconnected.
                if (DeviceInfo != null && !string.IsNullOrEmpty(htsVersion.SerialPaired))
                {
                    if (htsVersion.IsPaired)
                        statusPaired.SetConnectedEnabledStatus(DeviceInfo);
                    else statusPaired.SetConnectedDisabledStatus(DeviceInfo);
                }
                else
                    statusPaired.SetDisconnectedStatus();
            }
            else
            {
                // A null version blanks every version field and marks the pairing as disconnected.
                tbxHWVersion.Text = "";
                tbxMACAddress.Text = "";
                tbxVoiceFileVersion.Text = "";
                tbxPaired.Text = "";
                tbxLanguagePack.Text = "";
                statusPaired.SetDisconnectedStatus();
            }
           
        }

        /// <summary>
        /// Signature matches UpdateCarephoneVerInformation so Invoke can re-dispatch it.
        /// </summary>
        private delegate void UpdateCarephoneVerInformationHandler(string ipAddress, HTSVersion htsVersion);

        /// <summary>
        /// Updates HTS information with the given ip device
        /// </summary>
        /// <param name="ipdevice">The device with the new information</param>
        public void UpdateData(IPDeviceInfo ipdevice, HTSVersion htsVersion)
        {
            /* This method can be called from a non-UI thread, so need to check Invoke context
             * and adjust */
            if (InvokeRequired)
            {
                Invoke(new UpdateHandler(UpdateData), new object[] { ipdevice, htsVersion });
                return; 
            }

            // A null device yields a null IP. It passes only when IPAddress is also null:
            // DeviceInfo becomes null, the fields are blanked, and the following version call
            // returns at its own null-IP check.
            if (ipdevice?.IPAddress != IPAddress) 
                return;

            // Must be set before the call below, because UpdateCarephoneVerInformation reads
            // DeviceInfo to decide whether to show values.
            DeviceInfo = ipdevice;
            tbxFWVersion.Text = DeviceInfo != null ? ipdevice.FWVersion : "";
            tbxSerialNumber.Text = DeviceInfo != null ? ipdevice.Serial : "";
            tbxDeviceName.Text = DeviceInfo != null ? ipdevice.DeviceName : "";
            // Writing this box raises TextChanged, which copies the text back into IPAddress.
            tbxBoxIP.Text = (DeviceInfo != null && ipdevice.IPAddress != null) ? ipdevice.IPAddress.ToString() : "";
            UpdateCarephoneVerInformation(ipdevice?.IPAddress, htsVersion);
        }

        /// <summary>
        /// Clears all device information
        /// </summary>
        public void ClearFields(string selectedIP)
        {
            // IPAddress is set first so that updates arriving afterwards are filtered against the
            // new selection.
            IPAddress = selectedIP;
            tbxVersionValue.Text = string.Empty;
            tbxSerialNumber.Text = string.Empty;
            tbxDeviceName.Text = string.Empty;
            tbxBoxIP.Text = selectedIP;
            tbxHWVersion.Text = string.Empty;
            tbxLanguagePack.Text = string.Empty;
            tbxMACAddress.Text = string.Empty;
            tbxVoiceFileVersion.Text = string.Empty;
            tbxFWVersion.Text = string.Empty;
            tbxPaired.Text = string.Empty;
            // Clearing also resets the pairing indicator, so it no longer shows the previous
            // device's state.
            statusPaired.SetDisconnectedStatus();
        }

        private delegate void UpdateHandler(IPDeviceInfo ipdevice, HTSVersion htsVersion);

        public TCPController TcpController { get; set; }

        private void tbxBoxIP_TextChanged(object sender, EventArgs e)
        {
            // Keeps the update filter tied to whatever IP text is displayed.
            IPAddress = tbxBoxIP.Text;
        }

        /// <summary>
        /// Sets only the name box, with no InvokeRequired check, so it has to be called on the UI
        /// thread.
        /// </summary>
        internal void SetDeviceName(string name)
        {
            tbxDeviceName.Text = name;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer-owned component container, if one exists, before the base
            // class releases the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblFWVersion = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.tbxSerialNumber = new System.Windows.Forms.TextBox();
            this.tbxVersionValue = new System.Windows.Forms.TextBox();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblIP = new System.Windows.Forms.Label();
            this.tbxBoxIP = new System.Windows.Forms.TextBox();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.tbxDeviceName = new System.Windows.Forms.TextBox();
            this.lblHWVersion = new System.Windows.Forms.Label();
            this.tbxFWVersion = new System.Windows.Forms.TextBox();
            this.tbxHWVersion = new System.Windows.Forms.TextBox();
            this.tbxVoiceFileVersion = new System.Windows.Forms.TextBox();
            this.lblVoiceFileVersion = new System.Windows.Forms.Label();
            this.tbxMACAddress = new System.Windows.Forms.TextBox();
            this.lblMACAddress = new System.Windows.Forms.Label();
            this.tbxPaired = new System.Windows.Forms.TextBox();
            this.lblPaired = new System.Windows.Forms.Label();
            this.statusPaired = new HTS62_Programming_Tool.Network.StatusUserControl();
            this.tbxLanguagePack = new System.Windows.Forms.TextBox();
            this.lblLanguagePack = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblFWVersion
            // 
            this.lblFWVersion.AutoSize = true;
            this.lblFWVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFWVersion.Location = new System.Drawing.Point(5, 140);
            this.lblFWVersion.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblFWVersion.Name = "lblFWVersion";
            this.lblFWVersion.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblFWVersion.Size = new System.Drawing.Size(72, 14);
            this.lblFWVersion.TabIndex = 0;
            this.lblFWVersion.Text = "FW Version";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = true;
            this.lblSerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSerialNumber.Location = new System.Drawing.Point(5, 105);
            this.lblSerialNumber.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblSerialNumber.Size = new System.Drawing.Size(86, 14);
            this.lblSerialNumber.TabIndex = 2;
            this.lblSerialNumber.Text = "Serial Number";
            // 
            // tbxSerialNumber
            // 
            this.tbxSerialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxSerialNumber.BackColor = System.Drawing.SystemColors.Control;
            this.tbxSerialNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxSerialNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxSerialNumber.Location = new System.Drawing.Point(8, 121);
            this.tbxSerialNumber.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxSerialNumber.Name = "tbxSerialNumber";
            this.tbxSerialNumber.ReadOnly = true;
            this.tbxSerialNumber.Size = new System.Drawing.Size(212, 13);
            this.tbxSerialNumber.TabIndex = 6;
            this.tbxSerialNumber.TabStop = false;
            // 
            // tbxVersionValue
            // 
            this.tbxVersionValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxVersionValue.BackColor = System.Drawing.SystemColors.Control;
            this.tbxVersionValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxVersionValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxVersionValue.Location = new System.Drawing.Point(8, 156);
            this.tbxVersionValue.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxVersionValue.Name = "tbxVersionValue";
            this.tbxVersionValue.ReadOnly = true;
            this.tbxVersionValue.Size = new System.Drawing.Size(212, 13);
            this.tbxVersionValue.TabIndex = 8;
            this.tbxVersionValue.TabStop = false;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Location = new System.Drawing.Point(5, 5);
            this.lblHeader.Margin = new System.Windows.Forms.Padding(0, 2, 3, 2);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(48, 13);
            this.lblHeader.TabIndex = 3;
            this.lblHeader.Text = "Header";
            // 
            // lblIP
            // 
            this.lblIP.AutoSize = true;
            this.lblIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIP.Location = new System.Drawing.Point(5, 70);
            this.lblIP.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblIP.Name = "lblIP";
            this.lblIP.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblIP.Size = new System.Drawing.Size(19, 14);
            this.lblIP.TabIndex = 9;
            this.lblIP.Text = "IP";
            // 
            // tbxBoxIP
            // 
            this.tbxBoxIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxBoxIP.BackColor = System.Drawing.SystemColors.Control;
            this.tbxBoxIP.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxBoxIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxBoxIP.Location = new System.Drawing.Point(8, 86);
            this.tbxBoxIP.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxBoxIP.Name = "tbxBoxIP";
            this.tbxBoxIP.ReadOnly = true;
            this.tbxBoxIP.Size = new System.Drawing.Size(212, 13);
            this.tbxBoxIP.TabIndex = 10;
            this.tbxBoxIP.TabStop = false;
            this.tbxBoxIP.TextChanged += new System.EventHandler(this.tbxBoxIP_TextChanged);
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.AutoSize = true;
            this.lblDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeviceName.Location = new System.Drawing.Point(5, 35);
            this.lblDeviceName.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblDeviceName.Size = new System.Drawing.Size(83, 14);
            this.lblDeviceName.TabIndex = 11;
            this.lblDeviceName.Text = "Device Name";
            // 
            // tbxDeviceName
            // 
            this.tbxDeviceName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxDeviceName.BackColor = System.Drawing.SystemColors.Control;
            this.tbxDeviceName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxDeviceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxDeviceName.Location = new System.Drawing.Point(8, 51);
            this.tbxDeviceName.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxDeviceName.Name = "tbxDeviceName";
            this.tbxDeviceName.ReadOnly = true;
            this.tbxDeviceName.Size = new System.Drawing.Size(212, 13);
            this.tbxDeviceName.TabIndex = 12;
            this.tbxDeviceName.TabStop = false;
            // 
            // lblHWVersion
            // 
            this.lblHWVersion.AutoSize = true;
            this.lblHWVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHWVersion.Location = new System.Drawing.Point(5, 178);
            this.lblHWVersion.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblHWVersion.Name = "lblHWVersion";
            this.lblHWVersion.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblHWVersion.Size = new System.Drawing.Size(74, 14);
            this.lblHWVersion.TabIndex = 15;
            this.lblHWVersion.Text = "HW Version";
            // 
            // tbxFWVersion
            // 
            this.tbxFWVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxFWVersion.BackColor = System.Drawing.SystemColors.Control;
            this.tbxFWVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxFWVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxFWVersion.Location = new System.Drawing.Point(8, 159);
            this.tbxFWVersion.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxFWVersion.Name = "tbxFWVersion";
            this.tbxFWVersion.ReadOnly = true;
            this.tbxFWVersion.Size = new System.Drawing.Size(212, 13);
            this.tbxFWVersion.TabIndex = 16;
            this.tbxFWVersion.TabStop = false;
            // 
            // tbxHWVersion
            // 
            this.tbxHWVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxHWVersion.BackColor = System.Drawing.SystemColors.Control;
            this.tbxHWVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxHWVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxHWVersion.Location = new System.Drawing.Point(8, 195);
            this.tbxHWVersion.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxHWVersion.Name = "tbxHWVersion";
            this.tbxHWVersion.ReadOnly = true;
            this.tbxHWVersion.Size = new System.Drawing.Size(212, 13);
            this.tbxHWVersion.TabIndex = 17;
            this.tbxHWVersion.TabStop = false;
            // 
            // tbxVoiceFileVersion
            // 
            this.tbxVoiceFileVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxVoiceFileVersion.BackColor = System.Drawing.SystemColors.Control;
            this.tbxVoiceFileVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxVoiceFileVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxVoiceFileVersion.Location = new System.Drawing.Point(8, 233);
            this.tbxVoiceFileVersion.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxVoiceFileVersion.Name = "tbxVoiceFileVersion";
            this.tbxVoiceFileVersion.ReadOnly = true;
            this.tbxVoiceFileVersion.Size = new System.Drawing.Size(212, 13);
            this.tbxVoiceFileVersion.TabIndex = 19;
            this.tbxVoiceFileVersion.TabStop = false;
            // 
            // lblVoiceFileVersion
            // 
            this.lblVoiceFileVersion.AutoSize = true;
            this.lblVoiceFileVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVoiceFileVersion.Location = new System.Drawing.Point(5, 216);
            this.lblVoiceFileVersion.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblVoiceFileVersion.Name = "lblVoiceFileVersion";
            this.lblVoiceFileVersion.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblVoiceFileVersion.Size = new System.Drawing.Size(109, 14);
            this.lblVoiceFileVersion.TabIndex = 18;
            this.lblVoiceFileVersion.Text = "Voice File Version";
            // 
            // tbxMACAddress
            // 
            this.tbxMACAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxMACAddress.BackColor = System.Drawing.SystemColors.Control;
            this.tbxMACAddress.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxMACAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxMACAddress.Location = new System.Drawing.Point(8, 271);
            this.tbxMACAddress.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxMACAddress.Name = "tbxMACAddress";
            this.tbxMACAddress.ReadOnly = true;
            this.tbxMACAddress.Size = new System.Drawing.Size(212, 13);
            this.tbxMACAddress.TabIndex = 23;
            this.tbxMACAddress.TabStop = false;
            // 
            // lblMACAddress
            // 
            this.lblMACAddress.AutoSize = true;
            this.lblMACAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMACAddress.Location = new System.Drawing.Point(5, 254);
            this.lblMACAddress.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblMACAddress.Name = "lblMACAddress";
            this.lblMACAddress.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblMACAddress.Size = new System.Drawing.Size(82, 14);
            this.lblMACAddress.TabIndex = 22;
            this.lblMACAddress.Text = "MAC Address";
            // 
            // tbxPaired
            // 
            this.tbxPaired.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxPaired.BackColor = System.Drawing.SystemColors.Control;
            this.tbxPaired.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxPaired.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tbxPaired.Location = new System.Drawing.Point(8, 309);
            this.tbxPaired.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxPaired.Name = "tbxPaired";
            this.tbxPaired.ReadOnly = true;
            this.tbxPaired.Size = new System.Drawing.Size(187, 13);
            this.tbxPaired.TabIndex = 34;
            this.tbxPaired.TabStop = false;
            // 
            // lblPaired
            // 
            this.lblPaired.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblPaired.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPaired.Location = new System.Drawing.Point(5, 292);
            this.lblPaired.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblPaired.Name = "lblPaired";
            this.lblPaired.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblPaired.Size = new System.Drawing.Size(190, 14);
            this.lblPaired.TabIndex = 33;
            this.lblPaired.Tag = "";
            this.lblPaired.Text = "Paired";
            // 
            // statusPaired
            // 
            this.statusPaired.Location = new System.Drawing.Point(202, 305);
            this.statusPaired.Name = "statusPaired";
            this.statusPaired.Size = new System.Drawing.Size(18, 19);
            this.statusPaired.TabIndex = 32;
            // 
            // tbxLanguagePack
            // 
            this.tbxLanguagePack.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxLanguagePack.BackColor = System.Drawing.SystemColors.Control;
            this.tbxLanguagePack.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxLanguagePack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxLanguagePack.Location = new System.Drawing.Point(8, 347);
            this.tbxLanguagePack.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.tbxLanguagePack.Name = "tbxLanguagePack";
            this.tbxLanguagePack.ReadOnly = true;
            this.tbxLanguagePack.Size = new System.Drawing.Size(212, 13);
            this.tbxLanguagePack.TabIndex = 36;
            this.tbxLanguagePack.TabStop = false;
            // 
            // lblLanguagePack
            // 
            this.lblLanguagePack.AutoSize = true;
            this.lblLanguagePack.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLanguagePack.Location = new System.Drawing.Point(5, 330);
            this.lblLanguagePack.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
            this.lblLanguagePack.Name = "lblLanguagePack";
            this.lblLanguagePack.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.lblLanguagePack.Size = new System.Drawing.Size(95, 14);
            this.lblLanguagePack.TabIndex = 35;
            this.lblLanguagePack.Text = "Language pack";
            // 
            // ConnectedHTSInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbxLanguagePack);
            this.Controls.Add(this.lblLanguagePack);
            this.Controls.Add(this.tbxPaired);
            this.Controls.Add(this.lblPaired);
            this.Controls.Add(this.statusPaired);
            this.Controls.Add(this.tbxMACAddress);
            this.Controls.Add(this.lblMACAddress);
            this.Controls.Add(this.tbxVoiceFileVersion);
            this.Controls.Add(this.lblVoiceFileVersion);
            this.Controls.Add(this.tbxHWVersion);
            this.Controls.Add(this.lblHWVersion);
            this.Controls.Add(this.tbxFWVersion);
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.tbxDeviceName);
            this.Controls.Add(this.lblIP);
            this.Controls.Add(this.tbxBoxIP);
            this.Controls.Add(this.lblFWVersion);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.tbxVersionValue);
            this.Controls.Add(this.tbxSerialNumber);
            this.Controls.Add(this.lblHeader);
            this.Name = "ConnectedHTSInfo";
            this.Size = new System.Drawing.Size(240, 391);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
