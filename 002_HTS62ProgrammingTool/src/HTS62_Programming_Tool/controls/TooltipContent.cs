/*
 * A bordered, info-coloured panel with wrapped text at the top left and a picture below it. The
 * caller reads UsedWidth and UsedHeight to size the hint window. The picture is only repositioned
 * when InfoText is set, so its placement follows the latest text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace HTS62_Programming_Tool.controls
{
    /// <summary>
    /// Content of the hint shown while connecting: a text and a picture of what to do on the device.
    /// </summary>
    public class TooltipContent : UserControl
    {
        private const int MARGIN = 6;
        private const int TEXT_WIDTH = 220;
        /// <summary>
        /// Text wraps at 220 pixels; a maximum height of 0 means the label grows in height without
        /// limit.
        /// </summary>
        private Label lblInfo = new Label { Location = new Point(MARGIN, MARGIN), AutoSize = true, MaximumSize = new Size(TEXT_WIDTH, 0) };
        private PictureBox picture = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize };

        public TooltipContent()
        {
            BackColor = SystemColors.Info;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(lblInfo);
            Controls.Add(picture);
        }

        public string InfoText
        {
            get { return lblInfo.Text; }
            set
            {
                lblInfo.Text = value;
                picture.Location = new Point(MARGIN, lblInfo.Bottom + MARGIN);
            }
        }

        public Image ContentImage
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public int UsedWidth
        {
            // A 300-pixel-wide picture gives 6*2+300 = 312; any picture narrower than 220 still
            // gives 232.
            get { return MARGIN * 2 + System.Math.Max(TEXT_WIDTH, picture.Width); }
        }

        public int UsedHeight
        {
            get { return picture.Bottom + MARGIN; }
        }
    }
}
