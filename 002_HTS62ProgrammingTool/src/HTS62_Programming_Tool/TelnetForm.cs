/*
 * Shows a console window that mirrors raw text exchanged with a device through a TCPController and
 * lets the user type text to send. Sent and received bytes arrive as controller events, are
 * decoded as ASCII, posted to the UI thread, appended to the console, and queued in a shared
 * buffer. A one-second timer appends that buffer to the file chosen with the toolbar button. Text
 * queued before a file is chosen stays in the buffer and goes out in the first flush afterwards.
 * Closing the form unsubscribes from the controller and stops the timer.
 */
using HTS62_Programming_Tool.Network;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// Command line window exchanging raw data with the device over TCP
    /// </summary>
    
    public class TelnetForm : Form
    {
        private delegate void DataHandler(string data);
       /// <summary>
       /// Once the console holds more than this many characters, each append first drops that many
       /// leading characters as the new chunk has.
       /// </summary>
       private int MAX_BUFFER_SIZE = 30 * 1024;

        private TCPController m_tcpController;
        private string m_destinationFile = string.Empty;
        /// <summary>
        /// Filled on the UI thread and emptied on the timer thread. Both sides lock the builder
        /// itself.
        /// </summary>
        private StringBuilder m_fileSB = new StringBuilder();
        private System.Timers.Timer m_saveTimer = new System.Timers.Timer();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox rtbConsole;
        private System.Windows.Forms.TextBox tbxDataToSend;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;

        /// <summary>
        /// The controller is passed in and keeps its own lifetime. TelnetForm_FormClosing must
        /// unsubscribe from it, or it would keep calling into a closed form.
        /// </summary>
        public TelnetForm(TCPController tcpController)
        {   
            m_tcpController = tcpController;
            m_tcpController.OnDataReceived += M_tcpController_OnDataReceived;
            m_tcpController.OnDataSent += M_tcpController_OnDataSent;

            InitializeComponent();

            m_saveTimer.Elapsed += M_saveTimer_Elapsed;
            m_saveTimer.Interval = 1000;
            m_saveTimer.Start();
        }

        private void M_tcpController_OnDataSent(byte[] data)
        {
            AppendData(Encoding.ASCII.GetString(data));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It takes and clears the buffer under the lock, then writes
        /// outside the lock so that file I/O does not hold up appends. A failed write is traced,
        /// and that chunk is not retried.
        /// </summary>
        private void M_saveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_destinationFile == string.Empty)
                return;

            string sb= string.Empty;
            lock (m_fileSB)
            {
                if (m_fileSB.Length == 0)
                    return;
                sb = m_fileSB.ToString();
                m_fileSB.Clear();
            }

            try
            {
                File.AppendAllText(m_destinationFile, sb);
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
            }

        }

        private void M_tcpController_OnDataReceived(byte[] data)
        {
            AppendData(Encoding.ASCII.GetString(data));
        }

        /// <summary>
        /// Controller events can arrive on other threads. BeginInvoke reposts the call to the UI
        /// thread without waiting for it.
        /// </summary>
        private void AppendData(string data)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DataHandler(AppendData), new object[] { data });
                return;
            }

            if (rtbConsole.Text.Length > MAX_BUFFER_SIZE)
            {
                // Keeps the console near the limit by removing only as much old text as is about
                // to be added, rather than clearing it.
                rtbConsole.Text = rtbConsole.Text.Substring(data.Length);
            }
            rtbConsole.AppendText(data);
            rtbConsole.SelectionStart = rtbConsole.Text.Length;
            rtbConsole.ScrollToCaret();

            SaveToFile(data);
        }

        private void TelnetForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_tcpController.OnDataReceived -= M_tcpController_OnDataReceived;
            m_tcpController.OnDataSent -= M_tcpController_OnDataSent;
            m_saveTimer.Stop();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            SendData();
        }

        /// <summary>
        /// Echoes and logs the text only after SendRawData returns. On an exception the text box
        /// keeps its contents so the user can resend.
        /// </summary>
        private void SendData()
        {
            string data = tbxDataToSend.Text;
            try
            {
                m_tcpController.SendRawData(Encoding.ASCII.GetBytes(data));
                rtbConsole.AppendText(data.ToString());
                tbxDataToSend.Text = string.Empty;
                SaveToFile(data);
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void SaveToFile(string dataToSave)
        {
            lock(m_fileSB) 
            { 
                m_fileSB.Append(dataToSave);
            }
        }

        private void tbxDataToSend_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Char 13 is the Enter key, so pressing Enter sends the same as the Send button.
            if (e.KeyChar == Convert.ToChar(13))
                SendData();
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                m_destinationFile = saveFileDialog1.FileName;
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelnetForm));
            this.rtbConsole = new System.Windows.Forms.RichTextBox();
            this.tbxDataToSend = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtbConsole
            // 
            this.rtbConsole.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbConsole.Location = new System.Drawing.Point(7, 28);
            this.rtbConsole.Name = "rtbConsole";
            this.rtbConsole.Size = new System.Drawing.Size(576, 283);
            this.rtbConsole.TabIndex = 0;
            this.rtbConsole.Text = "";
            // 
            // tbxDataToSend
            // 
            this.tbxDataToSend.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxDataToSend.Location = new System.Drawing.Point(7, 319);
            this.tbxDataToSend.Name = "tbxDataToSend";
            this.tbxDataToSend.Size = new System.Drawing.Size(495, 20);
            this.tbxDataToSend.TabIndex = 1;
            this.tbxDataToSend.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbxDataToSend_KeyPress);
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.Location = new System.Drawing.Point(508, 317);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 2;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(589, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileName = "NGSLogs.txt";
            // 
            // TelnetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 344);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.tbxDataToSend);
            this.Controls.Add(this.rtbConsole);
            this.Name = "TelnetForm";
            this.Text = "NGS Command Line";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TelnetForm_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
