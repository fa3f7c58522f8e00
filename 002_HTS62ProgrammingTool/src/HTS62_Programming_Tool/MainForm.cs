/*
 * Main window that joins an editor for device parameters to a panel of devices on the LAN. The
 * editor's values live in an HTSCarephoneManager. ShowParameters rebuilds tabs and fields from it,
 * and StoreValues copies the fields back, so every action that reads the values calls StoreValues
 * first. Discovery events fill the device list, and Connect builds a TCPController whose callbacks
 * reach the UI through BeginInvokeIfAlive. Once connected, the version read decides through
 * EnableDeviceMenu which device commands are offered. Commands run through RunDeviceCommand, which
 * shows failures, while uploads run asynchronously and report in the status bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ConfigurationManager.Properties;
using HTS62_Programming_Tool.controls;
using HTS62_Programming_Tool.Helpers;
using HTS62_Programming_Tool.HTSCommands.Exceptions;
using HTS62_Programming_Tool.Network;
using HTS62_Programming_Tool.Print;
using HTS62_Programming_Tool.UiTransformers;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// Main window: the parameters of the chosen carephone, kept in .hts files, printed and exported; the carephones
    /// found on the LAN, the connected one's information and its commands.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Looked up by key in GetTranslation.
        /// </summary>
        private static readonly ResourceManager s_strings = new ResourceManager("HTS62_Programming_Tool.Strings", typeof(MainForm).Assembly);

        /// <summary>
        /// Replaced each time a carephone type is chosen, and holds the settings being edited.
        /// </summary>
        private HTSCarephoneManager m_manager;
        /// <summary>
        /// Empty means the values do not come from a file; it sets the title suffix and the default
        /// name in the save dialog.
        /// </summary>
        private string m_currentFile = string.Empty;
        /// <summary>
        /// Fields shown now, in tab and step order; ShowParameters fills the list and StoreValues
        /// reads it.
        /// </summary>
        private readonly List<HTSProgrammingField> m_fields = new List<HTSProgrammingField>();

        private MenuStrip menu;
        private ToolStripMenuItem mnuCarephone;
        private ToolStripMenuItem mnuLanguage;
        private ToolStripMenuItem mnuDisplayStepNumbers;
        private TabControl tabParameters;
        private ToolStripMenuItem mnuDevice;
        private ListView lvDevices;
        private Button btnConnect;
        private Button btnConnectIP;
        private Button btnDisconnect;
        private StatusUserControl statusConnection;
        private ConnectedHTSInfo connectedInfo;
        private ToolStripProgressBar progressBar;
        private ToolStripStatusLabel lblProgress;

        /// <summary>
        /// Null while disconnected; callbacks compare the controller they captured with this field
        /// to ignore a replaced connection.
        /// </summary>
        private TCPController m_tcpController;
        private IPDeviceInfo m_deviceInfo;
        /// <summary>
        /// Null until the connected device has answered the version command; while null, every
        /// device menu item is off.
        /// </summary>
        private HTSVersion m_deviceVersion;

        public MainForm()
        {
            InitializeComponent();

            List<HTSCarephone> carephones = HTSCarephoneManager.GetAvailableCarephones();
            // Falls back to the most recent CMI when the saved type is not among the available
            // carephones.
            HTSCarephone carephone = carephones.Find(c => c.Version.CMI == Settings.Default.CarephoneType)
                ?? new HTSCarephone(CarephoneRepository.GetMostRecentCMI());
            foreach (HTSCarephone each in carephones)
            {
                HTSCarephone type = each;
                mnuCarephone.DropDownItems.Add(new ToolStripMenuItem(each.Name, null, (sender, e) => SelectCarephone(type)));
            }
            SelectCarephone(carephone);

            // Discovery updates are posted to the UI thread and are dropped while the window has
            // no handle.
            AutoDiscoverServer.Instance.OnNewDevice += device => BeginInvokeIfAlive(() =>
                lvDevices.Items.Add(new DiscoveredDeviceListViewItem(device)));
            AutoDiscoverServer.Instance.OnLostDevice += device => BeginInvokeIfAlive(() =>
            {
                // ToList takes a snapshot, because removing items while enumerating the Items
                // collection would throw.
                foreach (DiscoveredDeviceListViewItem item in lvDevices.Items.Cast<DiscoveredDeviceListViewItem>().Where(i => i.DeviceInfo == device).ToList())
                    lvDevices.Items.Remove(item);
            });
            // No version is known yet, so every device item starts off.
            EnableDeviceMenu();
        }

        private void BeginInvokeIfAlive(MethodInvoker action)
        {
            // BeginInvoke needs a live window handle, so events that arrive before the window
            // exists or after it is disposed are dropped.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        /// <summary>
        /// Text of a key in the current UI culture, string.Empty for an unknown key.
        /// </summary>
        public static string GetTranslation(string key)
        {
            // ResourceManager returns null for an unknown key; this turns it into empty text.
            return s_strings.GetString(key, CultureInfo.CurrentUICulture) ?? string.Empty;
        }

        private string ParametersLanguage
        {
            // A saved language of 0 means none was chosen, and then the LCID of the current
            // culture is used, for example "1036".
            get { return Settings.Default.Language != 0 ? Settings.Default.Language.ToString() : Tools.GetLCIDFromCurrentCulture(); }
        }

        /// <summary>
        /// The language is applied again after opening, and the file name is set only when the load
        /// did not throw.
        /// </summary>
        public void LoadFile(string path)
        {
            try
            {
                m_manager.OpenFile(path);
                m_manager.ChangeRepositoryLanguage(ParametersLanguage);
                m_currentFile = path;
                ShowParameters();
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
                MessageBox.Show(ex.Message, GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void SelectCarephone(HTSCarephone carephone)
        {
            // The new manager drops unsaved edits; the chosen type is saved for the next start.
            m_manager = new HTSCarephoneManager(carephone, ParametersLanguage);
            Settings.Default.CarephoneType = carephone.Version.CMI;
            Settings.Default.Save();
            m_currentFile = string.Empty;
            ShowParameters();
        }

        // the parameter editor: a tab for each tab of the carephone, a field for each step
        private void ShowParameters()
        {
            tabParameters.SuspendLayout();
            tabParameters.Focus();
            tabParameters.TabPages.Clear();
            m_fields.Clear();
            foreach (KeyValuePair<int, string> tab in m_manager.GetTabs())
            {
                FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
                foreach (StepSubStepDefinition step in m_manager.GetStepsForTab(tab.Key))
                {
                    // Uses the stored value, or the step's default when the manager has none; the
                    // CMI transforms may replace the field, so it is passed by ref.
                    HTSProgrammingField field = new HTSProgrammingField(step, m_manager.GetValue(step) ?? step.m_defaultValue, Settings.Default.DisplayStepNumbers);
                    CmiBasedProgrammingFieldUiTransform.ApplyAllTransformations(ref field, m_manager.Carephone.Version.CMI);
                    panel.Controls.Add(field);
                    m_fields.Add(field);
                }
                TabPage page = new TabPage(tab.Value);
                page.Controls.Add(panel);
                tabParameters.TabPages.Add(page);
            }
            tabParameters.ResumeLayout();

            // Rebuilt each time, because the languages on offer come from the current manager.
            mnuLanguage.DropDownItems.Clear();
            foreach (int lcid in m_manager.GetAvailableLanguages())
            {
                int language = lcid;
                mnuLanguage.DropDownItems.Add(new ToolStripMenuItem(new CultureInfo(lcid).NativeName, null, (sender, e) => ChangeLanguage(language)));
            }
            // For example "<title> - <carephone name> - file.hts", with no last part when no file
            // is set.
            Text = GetTranslation("keyTitle") + " - " + m_manager.GenericCarephoneName + (m_currentFile != string.Empty ? " - " + Path.GetFileName(m_currentFile) : string.Empty);
        }

        // the values of the editor become the current settings
        private void StoreValues()
        {
            // After ClearSettings only the steps shown as fields are added back.
            m_manager.ClearSettings();
            foreach (HTSProgrammingField field in m_fields)
            {
                m_manager.AddSetting(field.Step, field.Value);
            }
        }

        private void ChangeLanguage(int lcid)
        {
            // Edits are kept before the editor is rebuilt in the new language; otherwise they
            // would be lost.
            StoreValues();
            Settings.Default.Language = lcid;
            Settings.Default.Save();
            m_manager.ChangeRepositoryLanguage(lcid.ToString());
            ShowParameters();
        }

        private void mnuDisplayStepNumbers_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled Checked, so it holds the new choice.
            StoreValues();
            Settings.Default.DisplayStepNumbers = mnuDisplayStepNumbers.Checked;
            Settings.Default.Save();
            ShowParameters();
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = GetTranslation("keyHtsFilter") })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFile(dialog.FileName);
                }
            }
        }

        // true when there are no duplicated wireless transmitters, or the user goes on all the same
        private bool ConfirmWirelessTransmitters()
        {
            // Null means no duplicates; otherwise each key is a step, and the first value is shown
            // in the message.
            Dictionary<StepSubStepDefinition, string> duplicates = m_manager.Settings.IsDuplicatedWirelessTransmitters();
            if (duplicates == null)
            {
                return true;
            }
            // Gives for example "12 (label), 15 (label)".
            string steps = string.Join(", ", duplicates.Keys.Select(s => s.m_step + " (" + s.m_label + ")"));
            return MessageBox.Show(string.Format(GetTranslation("DuplicatedWirelessTransmitters"), duplicates.Values.First(), steps),
                GetTranslation("DlgWarning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private void mnuSave_Click(object sender, EventArgs e)
        {
            StoreValues();
            if (!ConfirmWirelessTransmitters())
            {
                return;
            }
            // The dialog opens on the current file's name.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = GetTranslation("keyHtsFilter"), FileName = m_currentFile })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_manager.SaveFile(dialog.FileName);
                    m_currentFile = dialog.FileName;
                    ShowParameters();
                }
            }
        }

        private string[] PrintHeaders()
        {
            // One step column plus one column per sub-step from 0 to MAX_SUB_STEP - 1, each
            // translated.
            return new[] { GetTranslation("keyStep") }.Concat(Enumerable.Range(0, StepPrintDetail.MAX_SUB_STEP).Select(i => GetTranslation("keySubStep") + " " + i)).ToArray();
        }

        private void mnuPrint_Click(object sender, EventArgs e)
        {
            StoreValues();
            using (PrintDialog dialog = new PrintDialog { UseEXDialog = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Dictionary<string, string> info = new Dictionary<string, string>
                    {
                        { GetTranslation("deviceNameHeader"), m_manager.GenericCarephoneName },
                        { GetTranslation("keyFile"), m_currentFile },
                    };
                    new SettingsPrint(new StepPrintDetailList(m_manager), dialog.PrinterSettings, Path.GetFileName(m_currentFile), PrintHeaders(), info).Print();
                }
            }
        }

        private void mnuExport_Click(object sender, EventArgs e)
        {
            StoreValues();
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = GetTranslation("keyCsvFilter") })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    List<string> headers = new List<string> { GetTranslation("keyStep") };
                    // Each sub-step gets a type and a value column: Step, Type 0, Value 0, Type 1,
                    // Value 1, and so on.
                    for (int i = 0; i < StepPrintDetail.MAX_SUB_STEP; i++)
                    {
                        headers.Add(GetTranslation("keyType") + " " + i);
                        headers.Add(GetTranslation("keyValue") + " " + i);
                    }
                    if (!CSVExport.ExportSettingsToCSV(dialog.FileName, headers, new StepPrintDetailList(m_manager)))
                    {
                        MessageBox.Show(GetTranslation("ExportFailed"), GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
        }

        #region Device

        private void Connect(string ip, IPDeviceInfo deviceInfo)
        {
            // The earlier controller is disposed first, so only one connection exists at a time.
            Disconnect();
            m_deviceInfo = deviceInfo ?? new IPDeviceInfo { IPAddress = ip, DeviceName = ip };
            connectedInfo.ClearFields(ip);
            connectedInfo.UpdateData(m_deviceInfo, null);
            m_tcpController = new TCPController();
            connectedInfo.TcpController = m_tcpController;
            // Each callback captures this controller, so it can tell whether it still belongs to
            // the current connection.
            TCPController controller = m_tcpController;
            controller.OnConnecting += (address, visibleViaUDP) => BeginInvokeIfAlive(() =>
            {
                if (!string.IsNullOrEmpty(m_deviceInfo.Serial))
                    statusConnection.SetConnectingStatus(visibleViaUDP, m_deviceInfo);
            });
            // ReadVersion waits for the device, so it runs on a pool thread, not in the callback.
            controller.OnConnectionEstablished += address => ThreadPool.QueueUserWorkItem(state => ReadVersion(controller));
            controller.OnConnectionFailed += address => BeginInvokeIfAlive(() =>
            {
                statusConnection.SetConnectedDisabledStatus(m_deviceInfo);
                MessageBox.Show(this, string.Format(GetTranslation("ConnectionFailed"), address), GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            });
            controller.OnConnectionLost += address => BeginInvokeIfAlive(() =>
            {
                // A loss reported by an older controller leaves the current connection's state
                // alone.
                if (controller == m_tcpController)
                {
                    m_deviceVersion = null;
                    statusConnection.SetDisconnectedStatus();
                    EnableDeviceMenu();
                }
            });
            try
            {
                controller.Connect(ip, 30, true);
                // Turns on Disconnect; command items stay off until ReadVersion has stored a
                // version.
                EnableDeviceMenu();
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
                statusConnection.SetConnectedDisabledStatus(m_deviceInfo);
                MessageBox.Show(this, ex.Message, GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        // on connection: the device's version, its information and the commands its type allows
        private void ReadVersion(TCPController controller)
        {
            VerCommand ver = new VerCommand();
            bool answered = false;
            try
            {
                // Counts as answered only when a result came back and it named a product.
                answered = controller.ExecuteAndWaitForResult(ver) && ver.HTSProduct != null;
            }
            catch (EventHandlerRunningException ex)
            {
                Common.Trace.Instance.Error(ex, true);
                BeginInvokeIfAlive(() => MessageBox.Show(this, GetTranslation("TheOperationCannotBePerformedTheDeviceIsProcessingAnAlarm"), GetTranslation("DeviceBusy"), MessageBoxButtons.OK, MessageBoxIcon.Error));
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
            }
            BeginInvokeIfAlive(() =>
            {
                // A reply for a connection that was replaced in the meantime is discarded.
                if (controller != m_tcpController)
                    return;
                m_deviceVersion = answered ? ver.HTSProduct : null;
                // The device version goes into the editor's carephone only when both share the
                // same CMI.
                if (m_deviceVersion != null && m_deviceVersion.CMI == m_manager.Carephone.Version.CMI)
                    m_manager.Carephone.SetVersion(m_deviceVersion);
                // Connected is shown even with no answer; the command items then stay off.
                statusConnection.SetConnectedEnabledStatus(m_deviceInfo);
                connectedInfo.UpdateData(m_deviceInfo, m_deviceVersion);
                EnableDeviceMenu();
            });
        }

        private void Disconnect()
        {
            if (m_tcpController != null)
            {
                TCPController controller = m_tcpController;
                // Cleared before Dispose, so a later connection-lost callback of this controller
                // no longer matches and does nothing.
                m_tcpController = null;
                m_deviceVersion = null;
                controller.Dispose();
            }
            statusConnection.SetDisconnectedStatus();
            EnableDeviceMenu();
        }

        private void EnableDeviceMenu()
        {
            foreach (ToolStripItem item in mnuDevice.DropDownItems)
            {
                // Needs a known version. An item whose Tag holds a capability also needs the
                // device type to support it; untagged items, such as GSM info, need only the
                // version.
                item.Enabled = m_deviceVersion != null &&
                    (!(item.Tag is CapabilitiesHelper.ItemMenuEnum) || CapabilitiesHelper.IsCompatible(m_deviceVersion.DeviceType, (CapabilitiesHelper.ItemMenuEnum)item.Tag));
            }
            btnDisconnect.Enabled = m_tcpController != null;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Also runs on a double-click; with nothing selected it does nothing.
            DiscoveredDeviceListViewItem item = lvDevices.SelectedItems.Cast<DiscoveredDeviceListViewItem>().FirstOrDefault();
            if (item != null)
            {
                Connect(item.DeviceInfo.IPAddress, item.DeviceInfo);
            }
        }

        private void btnConnectIP_Click(object sender, EventArgs e)
        {
            using (ManualIPForm form = new ManualIPForm(Settings.Default.LastIP))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Settings.Default.LastIP = form.SelectedIP;
                    Settings.Default.Save();
                    Connect(form.SelectedIP, AutoDiscoverServer.Instance.GetDeviceInfoSync(form.SelectedIP));
                }
            }
        }

        // runs a device command; the device's refusals are shown
        private void RunDeviceCommand(Action command)
        {
            // The command runs on the UI thread, so the window waits under the wait cursor until
            // it ends.
            Cursor = Cursors.WaitCursor;
            try
            {
                command();
            }
            catch (EventHandlerRunningException ex)
            {
                Common.Trace.Instance.Error(ex, true);
                MessageBox.Show(this, GetTranslation("TheOperationCannotBePerformedTheDeviceIsProcessingAnAlarm"), GetTranslation("DeviceBusy"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
                MessageBox.Show(this, ex.Message, GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// When success is always true, failureKey is never read and may be null.
        /// </summary>
        private void Report(bool success, string successKey, string failureKey)
        {
            MessageBox.Show(this, GetTranslation(success ? successKey : failureKey), Text, MessageBoxButtons.OK, success ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        private T Execute<T>(T command) where T : HTSCommand
        {
            // An unanswered command becomes an exception, which RunDeviceCommand shows as the
            // "NoAnswer" text.
            if (!m_tcpController.ExecuteAndWaitForResult(command))
                throw new Exception(GetTranslation("NoAnswer"));
            return command;
        }

        private void mnuReadParameters_Click(object sender, EventArgs e)
        {
            RunDeviceCommand(() =>
            {
                // The device's values replace the editor's; the file name is cleared because they
                // did not come from a file.
                m_manager.ReadFileContent(Execute(new ReadUserParametersCommand()).Settings);
                m_manager.Carephone.SetVersion(m_deviceVersion);
                m_manager.ChangeRepositoryLanguage(ParametersLanguage);
                m_currentFile = string.Empty;
                ShowParameters();
            });
        }

        private void mnuWriteParameters_Click(object sender, EventArgs e)
        {
            StoreValues();
            if (!ConfirmWirelessTransmitters())
                return;
            RunDeviceCommand(() =>
            {
                // Sends one command per line; the first line whose CheckResult throws stops the
                // rest.
                foreach (string line in m_manager.GetFileContent())
                {
                    Execute(new WriteUserParametersCommand(line)).CheckResult();
                }
                Report(true, "ParametersWritten", null);
            });
        }

        private void mnuSetDateTime_Click(object sender, EventArgs e)
        {
            RunDeviceCommand(() =>
            {
                new SetDateTimeCommand().Execute(m_tcpController);
                Report(true, "DateTimeSet", null);
            });
        }

        private void mnuAlarmTest_Click(object sender, EventArgs e)
        {
            // The item is enabled only with a known version, so m_deviceVersion is set here.
            using (TriggerForm form = new TriggerForm(m_tcpController, CarephoneRepository.GetDeviceInfo(m_deviceVersion.CMI)))
            {
                form.ShowDialog(this);
            }
        }

        private void mnuMaintenance_Click(MaintenanceCommandEnum test)
        {
            RunDeviceCommand(() => Report(Execute(new MaintenanceCommand(test)).IsCommandSuccessful, "TestStarted", "TestFailed"));
        }

        private void mnuGsmInfo_Click(object sender, EventArgs e)
        {
            RunDeviceCommand(() =>
            {
                GsmModuleInfo info = Execute(new GsmVerCommand()).GsmModuleInfo;
                MessageBox.Show(this, info == null ? GetTranslation("NoGsmModule") : string.Format(GetTranslation("GsmModuleInfo"),
                    info.ProductType, info.SerialNumber, info.IMEI, info.Version, info.Connection, info.SimCardStatus, info.SignalLevel), GetTranslation("keyGsmInfo"));
            });
        }

        private void mnuReadRFCode_Click(object sender, EventArgs e)
        {
            RunDeviceCommand(() =>
            {
                string code = Execute(new ReadRFCodeCommand()).RFCode;
                // An empty code shows the NoRFCode text.
                MessageBox.Show(this, code == string.Empty ? GetTranslation("NoRFCode") : string.Format(GetTranslation("RFCode"), code), GetTranslation("keyReadRFCode"));
            });
        }

        private void mnuFactoryReset_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, GetTranslation("ConfirmFactoryReset"), GetTranslation("DlgWarning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // Counts as done when the answer contains "OK" in any letter case.
                RunDeviceCommand(() => Report(Execute(new FactoryResetCommand()).Result.ToUpper().Contains("OK"), "FactoryResetDone", "FactoryResetFailed"));
            }
        }

        private void mnuCommandLine_Click(object sender, EventArgs e)
        {
            // Opens without blocking and shares the current controller.
            new TelnetForm(m_tcpController).Show(this);
        }

        private string ChooseFile(string title, string lastFile)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = title, FileName = lastFile })
            {
                // Null when the dialog is cancelled.
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        // progress and result of an upload, shown in the status bar
        private void ShowUploadProgress(int progress, string status)
        {
            BeginInvokeIfAlive(() =>
            {
                // Clamped to 0..100, the range the progress bar accepts.
                progressBar.Value = Math.Max(0, Math.Min(100, progress));
                lblProgress.Text = GetTranslation(status);
            });
        }

        private void ShowUploadResult(string error)
        {
            BeginInvokeIfAlive(() =>
            {
                progressBar.Value = 0;
                lblProgress.Text = string.Empty;
                // Turns the Device menu back on; it was turned off when the upload started.
                mnuDevice.Enabled = true;
                if (error == null)
                    MessageBox.Show(this, GetTranslation("ReflashSuccessful"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(this, error, GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            });
        }

        private void mnuVoiceUpload_Click(object sender, EventArgs e)
        {
            string voiceFile = ChooseFile(GetTranslation("keyVoiceFile"), Settings.Default.LastVoiceFile);
            if (voiceFile == null)
                return;
            Settings.Default.LastVoiceFile = voiceFile;
            Settings.Default.Save();
            VoiceReflashCommand command = new VoiceReflashCommand(voiceFile);
            command.OnProgress += ShowUploadProgress;
            command.OnError += ShowUploadResult;
            command.OnSuccess += () => ShowUploadResult(null);
            // The Device menu stays off until ShowUploadResult, so no other command is started
            // during the upload.
            mnuDevice.Enabled = false;
            m_tcpController.ExecuteAsync(command);
        }

        private void mnuFirmwareReflash_Click(object sender, EventArgs e)
        {
            string voiceFile = ChooseFile(GetTranslation("keyVoiceFile"), Settings.Default.LastVoiceFile);
            // The firmware file is asked for only after a voice file is chosen; cancelling either
            // one stops here.
            string firmwareFile = voiceFile == null ? null : ChooseFile(GetTranslation("keyFirmwareFile"), Settings.Default.LastFirmwareFile);
            if (firmwareFile == null)
                return;
            Settings.Default.LastVoiceFile = voiceFile;
            Settings.Default.LastFirmwareFile = firmwareFile;
            Settings.Default.Save();

            CMOptionsManager options = new CMOptionsManager();
            // Each check can be skipped through the options.
            if (!options.ByPassReflashFileChecksumVerification && !CRC32.IsCrcValid(firmwareFile))
            {
                MessageBox.Show(this, GetTranslation("ReflashErrorBadChecksum"), GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            // The version comes from the file name: "fw_2.4.10.bin" gives "2.4.10", while
            // "fw_1.2.bin" does not match and gives empty text.
            Match version = Regex.Match(Path.GetFileName(firmwareFile), @"\d+(\.\d+){2,3}");
            if (!options.ByPassReflashCheckMajorVersion && !new HTSVersion { Firmware = version.Value }.IsSameFirmwareFamily(m_deviceVersion))
            {
                MessageBox.Show(this, GetTranslation("ReflashErrorOtherFirmwareFamily"), GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            bool keepAudio = MessageBox.Show(this, GetTranslation("KeepUserAudioMessage"), Text, MessageBoxButtons.YesNo) == DialogResult.Yes;
            bool keepSettings = MessageBox.Show(this, GetTranslation("KeepUserSettings"), Text, MessageBoxButtons.YesNo) == DialogResult.Yes;
            // Whether factory settings are kept comes from the saved setting and is not asked.
            VoiceAndFirmwareReflashCommand command = new VoiceAndFirmwareReflashCommand(voiceFile, firmwareFile, keepAudio, keepSettings, Settings.Default.FactorySettingsReflash);
            command.OnProgress += ShowUploadProgress;
            command.OnError += ShowUploadResult;
            command.OnSuccess += () => ShowUploadResult(null);
            mnuDevice.Enabled = false;
            m_tcpController.ExecuteAsync(command);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops discovery and closes any connection when the window closes.
            AutoDiscoverServer.Instance.Stop();
            Disconnect();
            base.OnFormClosed(e);
        }

        #endregion

        private void InitializeComponent()
        {
            this.menu = new MenuStrip();
            ToolStripMenuItem mnuFile = new ToolStripMenuItem(GetTranslation("keyFileMenu"));
            mnuFile.DropDownItems.Add(GetTranslation("keyOpen"), null, mnuOpen_Click);
            mnuFile.DropDownItems.Add(GetTranslation("keySaveAs"), null, mnuSave_Click);
            mnuFile.DropDownItems.Add(GetTranslation("keyPrint"), null, mnuPrint_Click);
            mnuFile.DropDownItems.Add(GetTranslation("keyExportCsv"), null, mnuExport_Click);
            mnuFile.DropDownItems.Add(new ToolStripSeparator());
            mnuFile.DropDownItems.Add(GetTranslation("keyExit"), null, (sender, e) => Close());
            this.mnuCarephone = new ToolStripMenuItem(GetTranslation("keyCarephoneType"));
            this.mnuDisplayStepNumbers = new ToolStripMenuItem(GetTranslation("keyDisplayStepNumbers")) { CheckOnClick = true, Checked = Settings.Default.DisplayStepNumbers };
            this.mnuDisplayStepNumbers.Click += mnuDisplayStepNumbers_Click;
            this.mnuLanguage = new ToolStripMenuItem(GetTranslation("keyParametersLanguage"));
            ToolStripMenuItem mnuView = new ToolStripMenuItem(GetTranslation("keyViewMenu"));
            mnuView.DropDownItems.AddRange(new ToolStripItem[] { this.mnuDisplayStepNumbers, this.mnuLanguage });
            this.mnuDevice = new ToolStripMenuItem(GetTranslation("keyDeviceMenu"));
            AddDeviceItem("keyReadParameters", CapabilitiesHelper.ItemMenuEnum.ReadParameters, mnuReadParameters_Click);
            AddDeviceItem("keyWriteParameters", CapabilitiesHelper.ItemMenuEnum.WriteParameters, mnuWriteParameters_Click);
            AddDeviceItem("keySetDateTime", CapabilitiesHelper.ItemMenuEnum.SetDateAndTime, mnuSetDateTime_Click);
            AddDeviceItem("keySelectATrigger", CapabilitiesHelper.ItemMenuEnum.AlarmTestMode, mnuAlarmTest_Click);
            AddDeviceItem("keyWirelessRangeTest", CapabilitiesHelper.ItemMenuEnum.WirelessRangeTest, (sender, e) => mnuMaintenance_Click(MaintenanceCommandEnum.WirelessRangeTest));
            AddDeviceItem("keyGsmSignalLevelTest", CapabilitiesHelper.ItemMenuEnum.GSMSignalLevelTest, (sender, e) => mnuMaintenance_Click(MaintenanceCommandEnum.GsmSgnalLevel));
            AddDeviceItem("keyGsmInfo", null, mnuGsmInfo_Click);
            AddDeviceItem("keyReadRFCode", null, mnuReadRFCode_Click);
            AddDeviceItem("keyFactoryReset", CapabilitiesHelper.ItemMenuEnum.ResetToDefaultParameters, mnuFactoryReset_Click);
            AddDeviceItem("keyCommandLine", CapabilitiesHelper.ItemMenuEnum.CommandLine, mnuCommandLine_Click);
            AddDeviceItem("keyVoiceUpload", CapabilitiesHelper.ItemMenuEnum.LocalVoiceAnnouncement, mnuVoiceUpload_Click);
            AddDeviceItem("keyFirmwareReflash", CapabilitiesHelper.ItemMenuEnum.FirmwareReflash, mnuFirmwareReflash_Click);
            this.menu.Items.AddRange(new ToolStripItem[] { mnuFile, this.mnuCarephone, mnuView, this.mnuDevice });

            this.lvDevices = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, Location = new Point(3, 3), Size = new Size(244, 120) };
            this.lvDevices.Columns.Add(GetTranslation("deviceNameHeader"), 90);
            this.lvDevices.Columns.Add(GetTranslation("HTSSerialNumberHeader"), 80);
            this.lvDevices.Columns.Add(GetTranslation("ipHeader"), 70);
            this.lvDevices.DoubleClick += btnConnect_Click;
            this.btnConnect = new Button { Text = GetTranslation("keyConnect"), Location = new Point(3, 127), Size = new Size(70, 23) };
            this.btnConnect.Click += btnConnect_Click;
            this.btnConnectIP = new Button { Text = GetTranslation("keyConnectIP"), Location = new Point(76, 127), Size = new Size(90, 23) };
            this.btnConnectIP.Click += btnConnectIP_Click;
            this.btnDisconnect = new Button { Text = GetTranslation("keyDisconnect"), Location = new Point(169, 127), Size = new Size(78, 23) };
            this.btnDisconnect.Click += (sender, e) => Disconnect();
            this.statusConnection = new StatusUserControl { Location = new Point(3, 155) };
            this.connectedInfo = new ConnectedHTSInfo { Location = new Point(3, 208) };
            this.connectedInfo.TranslateHeaderFields();
            Panel devicePanel = new Panel { Dock = DockStyle.Left, Width = 252, AutoScroll = true };
            devicePanel.Controls.AddRange(new Control[] { this.lvDevices, this.btnConnect, this.btnConnectIP, this.btnDisconnect, this.statusConnection, this.connectedInfo });

            this.progressBar = new ToolStripProgressBar();
            this.lblProgress = new ToolStripStatusLabel();
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { this.progressBar, this.lblProgress });

            this.tabParameters = new TabControl { Dock = DockStyle.Fill };
            this.Controls.Add(this.tabParameters);
            this.Controls.Add(devicePanel);
            this.Controls.Add(statusStrip);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.ClientSize = new Size(1050, 640);
            this.Icon = Properties.Resources.logo;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Tag holds the capability that EnableDeviceMenu checks, or null for items that need only
        /// a known version.
        /// </summary>
        private void AddDeviceItem(string key, CapabilitiesHelper.ItemMenuEnum? item, EventHandler onClick)
        {
            this.mnuDevice.DropDownItems.Add(new ToolStripMenuItem(GetTranslation(key), null, onClick) { Tag = item });
        }
    }
}
