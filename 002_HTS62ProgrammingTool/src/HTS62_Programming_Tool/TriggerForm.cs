/*
 * Dialog that lists the trigger events valid for the connected device and sends the chosen one
 * through the TCP controller as a ForceTriggerCommand, reporting the result in a message box. The
 * constructor filters the trigger enum by the device's cover type. Each control's Tag holds a
 * translation key whose text replaces the designer text when a translation exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using HTS62_Programming_Tool.Network;
using static HTS62_Programming_Tool.CarephoneRepository;
using HTS62_Programming_Tool.HTSCommands;

namespace HTS62_Programming_Tool
{
    public class TriggerForm : Form
	{
        #region Initialization

        private TCPController m_tcpController;
        private IContainer components;
        private Label label1;
        private ComboBox cbxTriggers;
        private Button btnFireTrigger;
        private Button btnClose;

        public TriggerForm(TCPController tcpController, CarephoneRepository.DevInfo devInfo)
        {
            this.m_tcpController = tcpController;
            this.InitializeComponent();
            this.LoadTranslationsTextToControls(this);

            List<ForceTriggerCommand.Triggers> triggersList = new List<ForceTriggerCommand.Triggers>();

            // A zero-button device gets an empty list. A two-button device gets every trigger not
            // listed in EventNotApplicableForTwoButtonsCarephone. Any other cover type gets all
            // triggers.
            foreach (ForceTriggerCommand.Triggers trigger in Enum.GetValues(typeof(ForceTriggerCommand.Triggers)))
            {
                if (devInfo.Button != CoverType.ZeroButtons)
                {
                    if (devInfo.Button == CoverType.TwoButtons)
                    {
                        if (ForceTriggerCommand.EventNotApplicableForTwoButtonsCarephone.FindIndex(x => x == (int)trigger) == -1)
                        {
                            triggersList.Add(trigger);
                        }
                    }
                    else
                    {
                        triggersList.Add(trigger);
                    }
                }
            }

            this.cbxTriggers.DataSource = triggersList;
        }

        /// <summary>
        /// Recurses through the whole control tree; a control keeps its designer text when it has
        /// no string Tag or the translation is empty.
        /// </summary>
        private void LoadTranslationsTextToControls(Control parentControl)
        {
            string tag = parentControl.Tag as string;
            if (tag != null && MainForm.GetTranslation(tag) != string.Empty)
            {
                parentControl.Text = MainForm.GetTranslation(tag);
            }

            foreach (Control ctrl in parentControl.Controls)
            {
                this.LoadTranslationsTextToControls(ctrl);
            }
        }
        #endregion

        #region Events

        private void btnFireTrigger_Click(object sender, EventArgs e)
        {
           
            ForceTriggerCommand.Triggers chosenEvent;
            // Converts the selected enum value to its name and parses it back into the enum; the
            // TryParse result is not checked.
            Enum.TryParse(cbxTriggers.SelectedValue.ToString(), out chosenEvent);

            try
            {
                ForceTriggerCommand cmd = new ForceTriggerCommand(chosenEvent);

                // A true result shows the success message and false shows the failure message;
                // both use the trigger title key.
                if (m_tcpController.ExecuteAndWaitForResult(cmd, false))
                {
                    MessageBox.Show(MainForm.GetTranslation("TriggerSuccessful"), MainForm.GetTranslation("keyTrigger"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(MainForm.GetTranslation("TriggerFailed"), MainForm.GetTranslation("keyTrigger"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (HTSCommands.Exceptions.EventHandlerRunningException ex)
            {
                // Raised when the device is busy handling an alarm; it is logged and reported as
                // busy, while any other exception propagates to the caller.
                Common.Trace.Instance.Error(ex, true);
                MessageBox.Show(MainForm.GetTranslation("TheOperationCannotBePerformedTheDeviceIsProcessingAnAlarm"), MainForm.GetTranslation("DeviceBusy"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion 

        #region Designer Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. The Tag values are translation keys and the Text values are the English
        /// fallbacks used when no translation exists.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerForm));
            this.label1 = new System.Windows.Forms.Label();
            this.cbxTriggers = new System.Windows.Forms.ComboBox();
            this.btnFireTrigger = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 0;
            this.label1.Tag = "keyTrigger";
            this.label1.Text = "Trigger";
            // 
            // cbxTriggers
            // 
            this.cbxTriggers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxTriggers.FormattingEnabled = true;
            this.cbxTriggers.Location = new System.Drawing.Point(15, 42);
            this.cbxTriggers.Name = "cbxTriggers";
            this.cbxTriggers.Size = new System.Drawing.Size(360, 21);
            this.cbxTriggers.TabIndex = 2;
            // 
            // btnFireTrigger
            // 
            this.btnFireTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFireTrigger.Location = new System.Drawing.Point(168, 79);
            this.btnFireTrigger.Name = "btnFireTrigger";
            this.btnFireTrigger.Size = new System.Drawing.Size(121, 23);
            this.btnFireTrigger.TabIndex = 3;
            this.btnFireTrigger.Tag = "keyFireTrigger";
            this.btnFireTrigger.Text = "Fire trigger on device";
            this.btnFireTrigger.UseVisualStyleBackColor = true;
            this.btnFireTrigger.Click += new System.EventHandler(this.btnFireTrigger_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(295, 79);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 23);
            this.btnClose.TabIndex = 4;
            this.btnClose.Tag = "keyClose";
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // TriggerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 114);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnFireTrigger);
            this.Controls.Add(this.cbxTriggers);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TriggerForm";
            this.Tag = "keySelectATrigger";
            this.Text = "Select a trigger";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
