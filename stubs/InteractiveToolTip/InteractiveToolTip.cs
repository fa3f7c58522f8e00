// Stand-in for Digitalis.GUI.Controls.InteractiveToolTip (third-party, not to be had here): shows a control as a
// tooltip beside another control, and hides it. Only the members the HTS62 tool calls.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Digitalis.GUI.Controls
{
    public class InteractiveToolTip : Component
    {
        private ToolStripDropDown m_dropDown;

        public InteractiveToolTip(IContainer container)
        {
            container.Add(this);
        }

        public bool UseAnimation { get; set; }
        public bool UseFading { get; set; }

        // shows content at (x, y) in the coordinates of window
        public void Show(Control content, Control window, int x, int y)
        {
            Hide();
            m_dropDown = new ToolStripDropDown { AutoClose = false, Padding = Padding.Empty };
            m_dropDown.Items.Add(new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size });
            m_dropDown.Show(window, new Point(x, y));
        }

        public void Hide()
        {
            if (m_dropDown != null)
            {
                m_dropDown.Close();
                m_dropDown.Items.Clear();
                m_dropDown.Dispose();
                m_dropDown = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Hide();
            }
            base.Dispose(disposing);
        }
    }
}
