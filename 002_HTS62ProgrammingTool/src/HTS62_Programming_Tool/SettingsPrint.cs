/*
 * Prints a table of step settings through a PrintDocument. The constructor keeps the non-empty
 * device details and the headers and hooks doc_PrintPage, which Print triggers once per page. The
 * first page draws the device details and sizes the columns from all steps; every page then draws
 * the footer, the header row and as many step rows as fit. m_dataIndex carries the next row across
 * pages, and HasMorePages is set while rows remain. PrintStep draws one row, using SplitText to
 * wrap each value to the column width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Common;
using System.Drawing.Text;
using System.Linq;

namespace HTS62_Programming_Tool
{
    internal class SettingsPrint
    {
        private static readonly string m_version = "1.00";
        /// <summary>
        /// Added to the y position of each label and value drawn in a row.
        /// </summary>
        private static readonly float SHIFT_Y = 1.2f;

        #region Attributes
        private PrintDocument m_doc;
        private StepPrintDetailList m_parameters;
        private Dictionary<string, string> m_deviceInfo;

        /// <summary>
        /// The page counter and next-row index change on each PrintPage call and are not reset in
        /// this class, so they carry state from page to page within a job.
        /// </summary>
        private int m_pageNumber = 0;
        private int m_dataIndex = 0;
        private float m_lineHeight = 0;

        private int m_maxPageY;
        private int m_maxPageX;
        /// <summary>
        /// Column sizes are set only while printing page 1 and are reused afterwards, so every page
        /// shares the same columns.
        /// </summary>
        private float m_labelColumnWidth;
        private float m_stepColumnWidth;
        private float m_stepLastColumnExtraWidth;
        private int m_stepColumnCount;
        private string[] m_headers;
        private float m_printZoneWidth;
        #endregion

        #region Private Methods
        private void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;

                m_pageNumber++;
                // If any of the three print fonts is unset, all three are replaced by defaults and
                // saved in the user settings.
                if (ConfigurationManager.Properties.Settings.Default.PrintTitle == null || ConfigurationManager.Properties.Settings.Default.PrintHeader == null || ConfigurationManager.Properties.Settings.Default.PrintText == null)
                {
                    ConfigurationManager.Properties.Settings.Default.PrintTitle = new Font("Arial", 8, FontStyle.Bold);
                    ConfigurationManager.Properties.Settings.Default.PrintHeader = new Font("Courier New", 8, FontStyle.Bold);
                    ConfigurationManager.Properties.Settings.Default.PrintText = new Font("Courier New", 6, FontStyle.Bold);
                    ConfigurationManager.Properties.Settings.Default.Save();
                }

                Font fontTitle = ConfigurationManager.Properties.Settings.Default.PrintTitle;
                Font fontHeader = ConfigurationManager.Properties.Settings.Default.PrintHeader;
                Font fontText = ConfigurationManager.Properties.Settings.Default.PrintText;

                // Each row line is the text font height plus 5 units. Wrapped values and page
                // breaks are measured in these lines.
                m_lineHeight = fontText.GetHeight(g) + 5;

                float _x = e.MarginBounds.Left + 15;
                float _y = e.MarginBounds.Top + 15;

                _y += 20;
                // Rows must end 40 units above the bottom margin, which leaves room for the footer
                // band drawn 32 units above it.
                m_maxPageY = e.MarginBounds.Bottom - 40;
                m_maxPageX = e.MarginBounds.Width - e.MarginBounds.Left;
                m_printZoneWidth = e.MarginBounds.Width - 15;

                StringFormat format = new StringFormat();
                if (m_pageNumber == 1)
                {
                    //Draw Device Driver information
                    List<string> keyList = new List<string>();
                    // Each key gets a trailing space before measuring, so the colon column sits
                    // one space past the widest key. Values start 10 units after the colon.
                    foreach (string key in m_deviceInfo.Keys.ToArray<string>())
                    {
                        keyList.Add(key + " ");
                    }
                    float keysSize = GetMaxWidth(keyList.ToArray<string>(), g, fontTitle);
                    format.Alignment = StringAlignment.Near;
                    SizeF size = g.MeasureString("TEXT", fontTitle);
                    for (int i = 0; i < m_deviceInfo.Keys.ToArray<string>().Length; i++)
                    {
                        g.DrawString(m_deviceInfo.Keys.ToArray<string>()[i], fontTitle, Brushes.Black, _x, _y, format);
                        g.DrawString(":", fontTitle, Brushes.Black, _x + keysSize, _y, format);
                        g.DrawString(m_deviceInfo[m_deviceInfo.Keys.ToArray<string>()[i]], fontTitle, Brushes.Black, _x + keysSize + 10, _y, format);
                        _y += size.Height;
                    }
                    _y += size.Height + 5;
                }
                //Draw page number and version
                g.FillRectangle(new SolidBrush(ColorTranslator.FromHtml("#DFE9F4")), _x, e.MarginBounds.Bottom - 32, e.MarginBounds.Width - 15, fontText.GetHeight(g) + 4);
                format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                string text = MainForm.GetTranslation("PrintPage") + " " + m_pageNumber;
                // The page label is centred in the print zone, the date sits at the left, and the
                // version is right-aligned against the margin.
                g.DrawString(text, fontText, Brushes.Black, _x - 5 + (m_printZoneWidth - g.MeasureString(text, fontText).Width) / 2, e.MarginBounds.Bottom - 30, format);
                g.DrawString(DateTime.Now.ToShortDateString(), fontText, Brushes.Black, _x + 5, e.MarginBounds.Bottom - 30, format);
                format.Alignment = StringAlignment.Far;
                g.DrawString(MainForm.GetTranslation("PrintVersion") + " " + m_version, fontText, Brushes.Black, e.MarginBounds.Right - 5, e.MarginBounds.Bottom - 30, format);

                //Draw Table
                float _ystart = _y;
                //Get the stepColumnCount
                if (m_pageNumber == 1)
                {
                    m_stepColumnCount = 0;
                    List<string> labelList = new List<string>();
                    foreach (StepPrintDetail step in m_parameters.Steps)
                    {
                        // The column count is the largest number of values any step has, and the
                        // label column is as wide as the widest "number. label" text. Example: a
                        // 700-wide zone, a 100-wide label column and 4 columns give 150 per
                        // column, with 0 left for m_stepLastColumnExtraWidth.
                        int valueCount = step.ValuesToStringArray().Length;
                        if (valueCount > m_stepColumnCount)
                        {
                            m_stepColumnCount = valueCount;
                        }
                        labelList.Add(step.Number + ". " + step.Label);
                    }
                    m_labelColumnWidth = GetMaxWidth(labelList.ToArray<string>(), g, fontText);
                    m_stepColumnWidth = (m_printZoneWidth - m_labelColumnWidth) / m_stepColumnCount;
                    m_stepLastColumnExtraWidth = m_printZoneWidth - m_labelColumnWidth - (m_stepColumnWidth * m_stepColumnCount);
                }
                float valueHeight = 0;
                float x = _x;
                //Draw Table Header
                for (int i = 0; i < m_stepColumnCount + 1 && i < m_headers.Count(); i++)
                {
                    g.DrawString(m_headers[i], fontHeader, Brushes.Black, x, _y);
                    float height = g.MeasureString(m_headers[i], fontHeader).Height;
                    if (height > valueHeight)
                    {
                        valueHeight = height;
                    }

                    // After header i is drawn, x moves to where header i+1 goes. Header 0 sits
                    // over the labels, header 1 at the first value column, and header 2 one column
                    // width further. At most the column count plus one headers are drawn.
                    x = _x + m_labelColumnWidth + (i * m_stepColumnWidth);
                }

                _y += valueHeight + 2;
                DrawLine(g, _x, _y);
                //Draw table rows
                while (m_dataIndex < m_parameters.Steps.Count)
                {
                    StepPrintDetail step = m_parameters.Steps[m_dataIndex];
                    int neededLineCount = 1;
                    // The row height is the largest wrapped line count among its values, and the
                    // count stops at the first null value.
                    for (int i = 0; i < StepPrintDetail.MAX_SUB_STEP && step.Values[i] != null; i++)
                    {
                        neededLineCount = Math.Max(neededLineCount, SplitText(g, fontText, step.Values[i].ToString(), m_stepColumnWidth).Length);
                    }
                    // A row that would cross the footer limit is left for the next page:
                    // HasMorePages is set and m_dataIndex stays on that row.
                    if (_y + neededLineCount * m_lineHeight > m_maxPageY)
                    {
                        e.HasMorePages = true;
                        break;
                    }
                    int stepLineCount = PrintStep(g, fontText, fontText, step, _x, _y);
                    _y += stepLineCount * m_lineHeight;
                    DrawLine(g, _x, _y);
                    m_dataIndex++;
                }

                //Draw vertical lines
                g.DrawRectangle(new Pen(Color.Black), _x, _ystart, e.MarginBounds.Width - 15, _y - _ystart);
                // Separator x positions are relative to _x: the first is at the label column edge,
                // and each following one is one value column width further.
                x = m_labelColumnWidth;
                for (int i = 0; i < m_stepColumnCount; i++)
                {
                    g.DrawLine(new Pen(Brushes.Black), new System.Drawing.Point((int)(_x + x), (int)_ystart), new System.Drawing.Point((int)(_x + x), (int)_y));
                    x += m_stepColumnWidth;
                }
            }
            catch (Exception ex)
            {
                // A failure on a page is traced and shown in a message box instead of propagating
                // to the print system.
                Trace.Instance.Error(ex, true);
                MessageBox.Show(ex.Message, MainForm.GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private int PrintStep(Graphics g, Font fontLabel, Font fontValue, StepPrintDetail step, float x, float y)
        {
            // Numbers below 10 get a leading zero, so step 7 prints as "07. label".
            string sNum = step.Number.ToString();
            if (step.Number < 10)
            {
                sNum = "0" + sNum;
            }
            g.DrawString(sNum + ". " + step.Label, fontLabel, Brushes.Black, x, y + SHIFT_Y);
            x += m_labelColumnWidth;
            int lineCount = 1;

            int i = 0;
            // Values are drawn left to right, one per column, until the first null value or
            // MAX_SUB_STEP. A value that wraps to no lines (empty text) shows the translated empty
            // placeholder.
            while (i < StepPrintDetail.MAX_SUB_STEP && step.Values[i] != null)
            {
                string[] lines = SplitText(g, fontValue, step.Values[i].ToString(), m_stepColumnWidth);
                if (lines.Length > 0)
                {
                    if (lines.Length > lineCount)
                    {
                        lineCount = lines.Length;
                    }
                    for (int j = 0; j < lines.Length; j++)
                    {
                        g.DrawString(lines[j], fontValue, Brushes.Black, x, y + SHIFT_Y + (j * m_lineHeight));
                    }
                }
                else
                {
                    g.DrawString(MainForm.GetTranslation("PrintEmptyValue"), fontValue, Brushes.Black, x, y + SHIFT_Y);
                }

                x += m_stepColumnWidth;
                i++;
            }

            // Columns past this step's last value are shaded light gray up to the shared column
            // count. The last column also takes the leftover width, so the shading spans the full
            // print zone.
            while (i < m_stepColumnCount)
            {
                float w = m_stepColumnWidth;
                if (i + 1 == m_stepColumnCount)
                    w += m_stepLastColumnExtraWidth;
                g.FillRectangle(Brushes.LightGray, x - Pens.Black.Width / 4, y, w, lineCount * m_lineHeight - Pens.Black.Width / 4);
                x += m_stepColumnWidth;
                i++;
            }
            // The caller advances y by this many lines.
            return lineCount;
        }

        private void DrawLine(Graphics g, float x, float y)
        {
            g.DrawLine(Pens.Black, new System.Drawing.Point((int)x, (int)y), new System.Drawing.Point((int)(x + m_printZoneWidth), (int)y));
        }

        private float GetMaxWidth(string[] texts, Graphics g, Font font)
        {
            float width = 0;
            foreach (string label in texts)
            {
                // Returns 0 for an empty array.
                if (g.MeasureString(label, font).Width > width)
                {
                    width = g.MeasureString(label, font).Width;
                }
            }
            return width;
        }

        /// <summary>
        /// The width parameter shadows the field of the same name, so the argument decides the wrap
        /// width.
        /// </summary>
        private string[] SplitText(Graphics g, Font font, string txt, float m_stepColumnWidth)
        {
            List<string> list = new List<string>();
            // Text that fits becomes one line, and empty text gives no lines; PrintStep shows a
            // placeholder when there are no lines.
            if (g.MeasureString(txt, font).Width <= m_stepColumnWidth)
            {
                if (txt != null && txt != "")
                {
                    list.Add(txt);
                }
            }
            else
            {
                // Wider text wraps greedily on single spaces. Each word joins the current line
                // unless that would exceed the width, in which case it starts a new line.
                String[] splitTxt = txt.Split(' ');
                string val = "";
                foreach (String txt2 in splitTxt)
                {
                    string val2 = val;
                    if (val2 != "")
                    {
                        val2 += " ";
                    }
                    val2 += txt2;

                    if (g.MeasureString(val2, font).Width > m_stepColumnWidth)
                    {
                        list.Add(val);
                        val = txt2;
                    }
                    else
                    {
                        val = val2;
                    }
                }
                if (val != "")
                {
                    list.Add(val);
                }
                string checkForErrors = "";
                foreach (string str in list)
                {
                    if (checkForErrors != "")
                    {
                        checkForErrors += " ";
                    }
                    checkForErrors += str;
                }
                // Joining the lines with single spaces must rebuild the input. If it does not, the
                // failure is traced and the whole text is returned as one unwrapped line.
                if (checkForErrors != txt)
                {
                    Common.Trace.Instance.Error("splitting failed:" + txt);
                    list = new List<string>();
                    list.Add(txt);
                }
            }
            return list.ToArray();
        }
        #endregion

        #region Constructor
        public SettingsPrint(StepPrintDetailList list, PrinterSettings settings, string currentfileName, string[] header, Dictionary<string, string> deviceInfo)
        {
            m_parameters = list;
            // Only device details with a non-null, non-empty value are kept for the first-page
            // block.
            m_deviceInfo = new Dictionary<string, string>();

            foreach (string key in deviceInfo.Keys.ToArray<string>())
            {
                if (deviceInfo[key] != null && deviceInfo[key] != "")
                {
                    m_deviceInfo[key] = deviceInfo[key];
                }
            }

            m_doc = new PrintDocument();
            m_doc.PrinterSettings = settings;
            m_doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);
            // Margins are in hundredths of an inch, so 35 is 0.35 inch on each side.
            m_doc.DefaultPageSettings.Margins.Left = 35;
            m_doc.DefaultPageSettings.Margins.Right = 35;
            m_doc.DefaultPageSettings.Margins.Top = 35;
            m_doc.DefaultPageSettings.Margins.Bottom = 35;
            m_doc.DocumentName = currentfileName;

            m_headers = header;
        }
        #endregion

        public void Print()
        {
            try
            {
                // Print raises PrintPage once for each page, and any error is traced and shown to
                // the user.
                m_doc.Print();
            }
            catch (Exception e)
            {
                Trace.Instance.Error(e, true);
                MessageBox.Show(e.Message, MainForm.GetTranslation("DlgERROR"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }




    }
}
