/*
 * Shows a device's connection state as one stretched image, and while a connection is pending pops
 * up a hint tooltip after a delay. SetConnectingStatus sets the connecting flag, picks the hint
 * from the device serial, shows the connecting image and starts a one-shot timer. The connected
 * and disconnected setters clear the flag, stop the timer and hide the hint, which cancels any
 * pending hint.
 */
using System.Drawing;
using System.Windows.Forms;
using HTS62_Programming_Tool.Properties;
using Common;
using System.Timers;
using HTS62_Programming_Tool.Helpers;
using HTS62_Programming_Tool.controls;
using Digitalis.GUI.Controls;

namespace HTS62_Programming_Tool.Network
{
    public class StatusUserControl : UserControl
    {
        /// <summary>
        /// Wait between entering the connecting state and showing the hint.
        /// </summary>
        private static readonly int DELAY_BEFORE_TOOLTIP_MS = 2000;
        private TooltipContent m_tooltipContent = new TooltipContent();
        private System.Timers.Timer m_timer = new System.Timers.Timer();
        /// <summary>
        /// True only between SetConnectingStatus and the next connected or disconnected call. The
        /// timer callback checks it, so a tick that arrives after a status change shows nothing.
        /// </summary>
        private bool _isConnecting;
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBoxDisconnected;
        private InteractiveToolTip interactiveToolTipOpenTCPConnection;
        /// <summary>
        ///  Constructor
        /// </summary>
        public StatusUserControl() : base()
        {
            InitializeComponent();

            m_tooltipContent.InfoText = MainForm.GetTranslation("Press3xBlueButton");
            
            m_timer.Interval = DELAY_BEFORE_TOOLTIP_MS;
            // With AutoReset off, each Start gives at most one tick, so the hint appears once per
            // connecting attempt.
            m_timer.AutoReset = false;
            m_timer.Elapsed += new ElapsedEventHandler(tooltip_timer_Elapsed);

        }
        #region delayed timer

        /// <summary>
        /// Delayed timer elasped
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tooltip_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With no SynchronizingObject set, Elapsed is raised on a thread-pool thread, so the
            // handler re-enters itself on the UI thread before touching controls.
            if( InvokeRequired)
            {
                Invoke(new ElapsedEventHandler(tooltip_timer_Elapsed), sender, e);
                return;
            }
            if (pictureBoxDisconnected.Visible && _isConnecting)
            {
                // Sizes the content to the area it reports as used before it is shown.
                m_tooltipContent.Size = new Size(m_tooltipContent.UsedWidth, m_tooltipContent.UsedHeight);
                interactiveToolTipOpenTCPConnection.Show(m_tooltipContent, pictureBoxDisconnected, pictureBoxDisconnected.Width, 0);
            }
        }

        #endregion
        /// <summary>
        ///  Set TCP status to connected, and reset tooltip message
        /// </summary>
        public void SetConnectedEnabledStatus(IPDeviceInfo iPDeviceInfo)
        {
            SetConnectedStatus(Resources.Status_20px);
        }

        /// <summary>
        ///  Set TCP status to connected, red lamp, and reset tooltip message
        /// </summary>
        public void SetConnectedDisabledStatus(IPDeviceInfo iPDeviceInfo)
        {
            SetConnectedStatus(Resources.Status_20px_red);
        }

        /// <summary>
        ///  Set TCP status to connecting, show tooltip after a delay
        /// </summary>
        public void SetConnectingStatus(bool visibleViaUDP, IPDeviceInfo iPDeviceInfo)
        {
            _isConnecting = true;
            // Restores the default text first, and SetWaitingImage then overrides it for the
            // device type.
            ResetTooltip();
            SetWaitingImage(iPDeviceInfo);
            pictureBoxDisconnected.Image = Resources.connecting;
            m_timer.Start();
        }

        /// <summary>
        ///  Set TCP status to disconnected, grey lamp, and reset tooltip message
        /// </summary>
        public void SetDisconnectedStatus()
        {
            _isConnecting = false;
            m_timer.Stop();
            ResetTooltip();
            pictureBoxDisconnected.Image = Resources.Status_20px_grey;
            interactiveToolTipOpenTCPConnection.Hide();
        }

        private void ResetTooltip()
        {
            interactiveToolTipOpenTCPConnection.Hide();
            m_tooltipContent.InfoText = MainForm.GetTranslation("Press3xBlueButton");
        }

        private void SetConnectedStatus(Image image)
        {
            _isConnecting = false;
            m_timer.Stop();
            ResetTooltip();
            pictureBoxDisconnected.Image = image;
            interactiveToolTipOpenTCPConnection.Hide();
        }

        private void SetWaitingImage(IPDeviceInfo iPDeviceInfo)
        {
            // Reads the first two serial characters as hex and casts the result to the device
            // enum. A serial starting "05" gives 5, which is TA70; any other value, defined or
            // not, takes the default branch. A serial shorter than two characters, or one with
            // non-hex leading characters, throws.
            switch ((CapabilitiesHelper.DeviceTypeEnum)int.Parse(iPDeviceInfo.Serial.Substring(0, 2),System.Globalization.NumberStyles.HexNumber))
            {
                case CapabilitiesHelper.DeviceTypeEnum.TA70:
                    m_tooltipContent.ContentImage = Resources.TA70pressMaintenanceButton;
                    m_tooltipContent.InfoText = MainForm.GetTranslation("PressMaintenanceButton");
                    break;
                default:
                    m_tooltipContent.ContentImage = Resources.TA72press3xBlue;
                    m_tooltipContent.InfoText = MainForm.GetTranslation("Press3xBlueButton");
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is the container handed to the tooltip's constructor, and it is disposed
            // only on explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The 48x48 picture box sits at (1,1) inside the 50x50 control. It is anchored on all
        /// sides and stretches its image, so it resizes with the control, and it starts on the grey
        /// image.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBoxDisconnected = new PictureBox();
            this.interactiveToolTipOpenTCPConnection = new InteractiveToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDisconnected)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxDisconnected
            // 
            this.pictureBoxDisconnected.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.pictureBoxDisconnected.Image = Resources.Status_20px_grey;
            this.pictureBoxDisconnected.Location = new Point(1, 1);
            this.pictureBoxDisconnected.Name = "pictureBoxDisconnected";
            this.pictureBoxDisconnected.Size = new Size(48, 48);
            this.pictureBoxDisconnected.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBoxDisconnected.TabIndex = 0;
            this.pictureBoxDisconnected.TabStop = false;
            // 
            // interactiveToolTipOpenTCPConnection
            // 
            this.interactiveToolTipOpenTCPConnection.UseAnimation = true;
            this.interactiveToolTipOpenTCPConnection.UseFading = true;
            // 
            // StatusUserControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pictureBoxDisconnected);
            this.Name = "StatusUserControl";
            this.Size = new Size(50, 50);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDisconnected)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
