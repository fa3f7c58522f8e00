/*
 * Modal dialog that asks for an IP address, prefilled with the last one used. Texts come from the
 * designer and are then replaced by translations looked up through each control's Tag. Connect
 * validates the text and, if it parses, stores it in SelectedIP and closes with DialogResult.OK.
 * Close ends the dialog with Cancel and leaves SelectedIP unset.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace HTS62_Programming_Tool
{
    public class ManualIPForm : Form
    {
        public ManualIPForm(String lastIP)
        {
            this.InitializeComponent();
            this.LoadTranslationsTextToControls(this);
            // Runs after InitializeComponent, so the caller's address replaces the designer
            // default 127.0.0.1.
            tbxIP.Text = lastIP;
        }

        #region Properties

        /// <summary>
        /// Set only when Connect succeeds, so it stays null when the dialog is cancelled.
        /// </summary>
        public String SelectedIP { get; private set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Walks the control tree depth-first, so controls nested inside the group box are
        /// translated too.
        /// </summary>
        private void LoadTranslationsTextToControls(System.Windows.Forms.Control parentControl)
        {
            var tagText = parentControl.Tag as string;
            // If the translation is empty, the designer text is kept.
            if (tagText != null && MainForm.GetTranslation(tagText) != string.Empty)
                parentControl.Text = MainForm.GetTranslation(tagText);
            foreach (System.Windows.Forms.Control component in parentControl.Controls)
                LoadTranslationsTextToControls(component);
        }

        /// <summary>
        /// ColumnHeader is not a Control, so the recursive walk cannot reach it; unlike that walk,
        /// this method assigns the translation even when it is empty.
        /// </summary>
        private void LoadTranslations(System.Windows.Forms.ColumnHeader component)
        {
            if (component != null)
            {
                var tagText = component.Tag as string;
                if (tagText != null)
                    component.Text = MainForm.GetTranslation(tagText);
            }
        }

        #endregion

        #region Event Handlers

        private void btnManualIPConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Parse is used only as a check: invalid text throws FormatException, which skips
                // the two assignments below.
                IPAddress.Parse(tbxIP.Text);
                SelectedIP = tbxIP.Text;
                // Setting DialogResult on a modal form closes it.
                this.DialogResult = DialogResult.OK;
            }
            catch (FormatException)
            {
                MessageBox.Show(MainForm.GetTranslation("InvalidIPAddressWarning"), MainForm.GetTranslation("DlgWarning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void tbxIP_KeyPress(object sender, KeyPressEventArgs e)
        {
            IPAddress ip;
            // Enter triggers Connect only when the text already parses, so an invalid address on
            // Enter does nothing and shows no warning.
            if (e.KeyChar == '\r' && IPAddress.TryParse(tbxIP.Text, out ip))
                btnManualIPConnect.PerformClick();
        }

        #endregion
        #region Windows Form Stuff        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManualIPForm));
            this.groupBoxManualIPConnection = new System.Windows.Forms.GroupBox();
            this.tbxIP = new System.Windows.Forms.TextBox();
            this.btnManualIPConnect = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBoxManualIPConnection.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxManualIPConnection
            // 
            this.groupBoxManualIPConnection.Controls.Add(this.tbxIP);
            this.groupBoxManualIPConnection.Controls.Add(this.btnManualIPConnect);
            this.groupBoxManualIPConnection.Location = new System.Drawing.Point(12, 12);
            this.groupBoxManualIPConnection.Name = "groupBoxManualIPConnection";
            this.groupBoxManualIPConnection.Size = new System.Drawing.Size(508, 59);
            this.groupBoxManualIPConnection.TabIndex = 4;
            this.groupBoxManualIPConnection.TabStop = false;
            // 
            // tbxIP
            // 
            this.tbxIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxIP.Location = new System.Drawing.Point(6, 22);
            this.tbxIP.Name = "tbxIP";
            this.tbxIP.Size = new System.Drawing.Size(396, 20);
            this.tbxIP.TabIndex = 0;
            this.tbxIP.Text = "127.0.0.1";
            this.tbxIP.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbxIP_KeyPress);
            // 
            // btnManualIPConnect
            // 
            this.btnManualIPConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnManualIPConnect.Location = new System.Drawing.Point(408, 20);
            this.btnManualIPConnect.Name = "btnManualIPConnect";
            this.btnManualIPConnect.Size = new System.Drawing.Size(90, 23);
            this.btnManualIPConnect.TabIndex = 1;
            this.btnManualIPConnect.Tag = "keyConnect";
            this.btnManualIPConnect.Text = "Connect";
            this.btnManualIPConnect.UseVisualStyleBackColor = true;
            this.btnManualIPConnect.Click += new System.EventHandler(this.btnManualIPConnect_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(435, 77);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 6;
            this.btnClose.Tag = "keyClose";
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // ManualIPForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 112);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBoxManualIPConnection);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ManualIPForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "tagManualIPForm";
            this.Text = "Manual IP";
            this.groupBoxManualIPConnection.ResumeLayout(false);
            this.groupBoxManualIPConnection.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxManualIPConnection;
        private System.Windows.Forms.TextBox tbxIP;
        private System.Windows.Forms.Button btnManualIPConnect;
        private System.Windows.Forms.Button btnClose;
        #endregion
    }
}
