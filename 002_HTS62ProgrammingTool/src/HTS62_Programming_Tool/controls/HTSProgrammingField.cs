/*
 * A fixed-size row that edits one step definition, made of three parts. A label shows the optional
 * step number and the label text. An editable combo box offers the option values read from the
 * definition's XML. A grey label shows the meaning of whatever text is in the box, and the
 * definition recomputes it on every text change. An optional line painted at the top marks the
 * start of a new block of steps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace HTS62_Programming_Tool.controls
{
    /// <summary>
    /// Editor of one step/sub-step: its label, its value and the meaning of the value from the step's options.
    /// </summary>
    public class HTSProgrammingField : UserControl
    {
        private Label lblStep;
        private ComboBox cbxValue;
        private Label lblMeaning;
        private bool m_showSeparator;

        public StepSubStepDefinition Step { get; private set; }

        // a line above the field opens a new block of steps
        public bool ShowSeparator
        {
            get { return m_showSeparator; }
            // Invalidate repaints at once, so the separator appears or disappears without waiting
            // for another paint.
            set { m_showSeparator = value; Invalidate(); }
        }

        public string Value
        {
            get { return cbxValue.Text; }
            // Null shows as an empty box.
            set { cbxValue.Text = value ?? string.Empty; }
        }

        public HTSProgrammingField(StepSubStepDefinition step, string value, bool displayStepNumber)
        {
            Step = step;
            Size = new Size(760, 30);
            lblStep = new Label { Location = new Point(3, 9), Size = new Size(330, 16), AutoEllipsis = true };
            // With displayStepNumber, step 3 sub-step 1 gets the prefix "03.01  " before its
            // label.
            lblStep.Text = (displayStepNumber ? string.Format("{0:00}.{1:00}  ", step.m_step, step.m_subStep) : string.Empty) + step.m_label;
            cbxValue = new ComboBox { Location = new Point(340, 5), Size = new Size(200, 21), DropDownStyle = ComboBoxStyle.DropDown };
            lblMeaning = new Label { Location = new Point(550, 9), Size = new Size(205, 16), AutoEllipsis = true, ForeColor = Color.DimGray };
            new ToolTip().SetToolTip(lblStep, step.m_tooltip);

            // Each parameter/option/value node becomes one drop-down entry. Because the style is
            // DropDown, the user can still type a value not in the list.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = step.m_xmlDefinition;
                foreach (XmlNode option in doc.SelectNodes("parameter/option/value"))
                {
                    cbxValue.Items.Add(option.InnerText);
                }
            }
            catch (XmlException)
            {
                // a step without options
            }

            // Subscribed before Value is set, so the assignment already refreshes the meaning. The
            // explicit call below sets the label even if that assignment changed no text.
            cbxValue.TextChanged += (sender, e) => ShowMeaning();
            Controls.AddRange(new Control[] { lblStep, cbxValue, lblMeaning });
            Value = value;
            ShowMeaning();
        }

        private void ShowMeaning()
        {
            string type, meaning;
            Step.GetValueSignification(Value, out type, out meaning);
            lblMeaning.Text = meaning;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_showSeparator)
            {
                // One-pixel grey line at y = 1 across the full width of the field.
                e.Graphics.DrawLine(Pens.Gray, 0, 1, Width, 1);
            }
        }
    }
}
