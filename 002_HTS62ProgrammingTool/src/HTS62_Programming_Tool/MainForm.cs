using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ConfigurationManager.Properties;
using HTS62_Programming_Tool.controls;
using HTS62_Programming_Tool.Print;
using HTS62_Programming_Tool.UiTransformers;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// Main window: the parameters of the chosen carephone, kept in .hts files, printed and exported.
    /// </summary>
    public class MainForm : Form
    {
        private static readonly ResourceManager s_strings = new ResourceManager("HTS62_Programming_Tool.Strings", typeof(MainForm).Assembly);

        private HTSCarephoneManager m_manager;
        private string m_currentFile = string.Empty;
        private readonly List<HTSProgrammingField> m_fields = new List<HTSProgrammingField>();

        private MenuStrip menu;
        private ToolStripMenuItem mnuCarephone;
        private ToolStripMenuItem mnuLanguage;
        private ToolStripMenuItem mnuDisplayStepNumbers;
        private TabControl tabParameters;

        public MainForm()
        {
            InitializeComponent();

            List<HTSCarephone> carephones = HTSCarephoneManager.GetAvailableCarephones();
            HTSCarephone carephone = carephones.Find(c => c.Version.CMI == Settings.Default.CarephoneType)
                ?? new HTSCarephone(CarephoneRepository.GetMoreRecentCMI());
            foreach (HTSCarephone each in carephones)
            {
                HTSCarephone type = each;
                mnuCarephone.DropDownItems.Add(new ToolStripMenuItem(each.Name, null, (sender, e) => SelectCarephone(type)));
            }
            SelectCarephone(carephone);
        }

        /// <summary>
        /// Text of a key in the current UI culture, string.Empty for an unknown key.
        /// </summary>
        public static string GetTranslation(string key)
        {
            return s_strings.GetString(key, CultureInfo.CurrentUICulture) ?? string.Empty;
        }

        private string ParametersLanguage
        {
            get { return Settings.Default.Language != 0 ? Settings.Default.Language.ToString() : Tools.GetLCIDFromCurrentCulture(); }
        }

        public void LoadFile(string path)
        {
            try
            {
                m_manager.OpenFile(path);
                m_manager.ChangeRepositoryLanugage(ParametersLanguage);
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
            tabParameters.TabPages.Clear();
            m_fields.Clear();
            foreach (KeyValuePair<int, string> tab in m_manager.GetTabs())
            {
                FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
                foreach (StepSubStepDefinition step in m_manager.GetStepsForTab(tab.Key))
                {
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

            mnuLanguage.DropDownItems.Clear();
            foreach (int lcid in m_manager.GetAvilablesLanguages())
            {
                int language = lcid;
                mnuLanguage.DropDownItems.Add(new ToolStripMenuItem(new CultureInfo(lcid).NativeName, null, (sender, e) => ChangeLanguage(language)));
            }
            Text = GetTranslation("keyTitle") + " - " + m_manager.GenericCarephoneName + (m_currentFile != string.Empty ? " - " + Path.GetFileName(m_currentFile) : string.Empty);
        }

        // the values of the editor become the current settings
        private void StoreValues()
        {
            m_manager.ClearSettings();
            foreach (HTSProgrammingField field in m_fields)
            {
                m_manager.AddSetting(field.Step, field.Value);
            }
        }

        private void ChangeLanguage(int lcid)
        {
            StoreValues();
            Settings.Default.Language = lcid;
            Settings.Default.Save();
            m_manager.ChangeRepositoryLanugage(lcid.ToString());
            ShowParameters();
        }

        private void mnuDisplayStepNumbers_Click(object sender, EventArgs e)
        {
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
            Dictionary<StepSubStepDefinition, string> duplicates = m_manager.Settings.IsDuplicatedWirelessTransmitters();
            if (duplicates == null)
            {
                return true;
            }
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
            this.menu.Items.AddRange(new ToolStripItem[] { mnuFile, this.mnuCarephone, mnuView });

            this.tabParameters = new TabControl { Dock = DockStyle.Fill };
            this.Controls.Add(this.tabParameters);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.ClientSize = new Size(800, 600);
            this.Icon = Properties.Resources.logo;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
