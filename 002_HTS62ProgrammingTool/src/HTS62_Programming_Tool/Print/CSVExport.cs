/*
 * Writes programming steps to a delimited text file and turns bit-field values into readable
 * number lists. The export writes a header row, then one row per step. Each row holds the step
 * number followed by a type cell and a value cell for each entry. Every cell is wrapped in the
 * frame string and followed by the separator, and the last separator is stripped. Values of type
 * EXP become the positions of their set bits, and other types pass through unchanged.
 */
using HTS62_Programming_Tool.controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace HTS62_Programming_Tool.Print
{
    public static class CSVExport
    {
        /// <summary>
        /// Overwrites dstFile. Returns true only when every row was written. Any exception is
        /// traced and gives false, and whatever was already written stays in the file.
        /// </summary>
        public static bool ExportSettingsToCSV(string dstFile, List<string> headers,
            StepPrintDetailList settings, string separator = ";", string dataFrameSeparator = "")
        {
            bool result = false;

            try
            {                    
                using (StreamWriter fileWriter = new StreamWriter(dstFile))
                {
                    // Builds the file header
                    StringBuilder strBuilder = new StringBuilder();
                    foreach (string headerText in headers)
                    {
                        strBuilder.Append(dataFrameSeparator);
                        strBuilder.Append(headerText);
                        strBuilder.Append(dataFrameSeparator);
                        strBuilder.Append(separator);
                    }
                    // Drops the separator after the last header. With headers A and B, separator ;
                    // and frame ", the line is "A";"B". An empty headers list makes Remove get a
                    // negative index, so the export returns false.
                    strBuilder.Remove(strBuilder.Length - separator.Length, separator.Length);
                    fileWriter.WriteLine(strBuilder);

                    // Builds the file content
                    StringBuilder lineBuilder = new StringBuilder();
                    foreach (StepPrintDetail step in settings.Steps)
                    {
                        lineBuilder.Append(dataFrameSeparator);
                        lineBuilder.Append(step.Number);
                        lineBuilder.Append(dataFrameSeparator);
                        lineBuilder.Append(separator);

                        if (step.Values != null)
                        {
                            for (int i = 0; i < step.Values.Length; i++)
                            {
                                lineBuilder.Append(dataFrameSeparator);
                                // A null entry still writes two empty framed cells, so the columns
                                // after it stay aligned with the header.
                                if (step.Values[i] != null)
                                {
                                    lineBuilder.Append(step.Values[i].Type);
                                }
                                lineBuilder.Append(dataFrameSeparator);
                                lineBuilder.Append(separator);

                                lineBuilder.Append(dataFrameSeparator);
                                if (step.Values[i] != null)
                                {
                                    lineBuilder.Append(step.Values[i].Value);
                                }
                                lineBuilder.Append(dataFrameSeparator);
                                lineBuilder.Append(separator);
                            }
                        }

                        // Strips the final separator. A step with null Values becomes just its
                        // framed number.
                        lineBuilder.Remove(lineBuilder.Length - separator.Length, separator.Length);
                        fileWriter.WriteLine(lineBuilder);
                        // The builder is reused for each step, so it must be emptied after each
                        // row is written.
                        lineBuilder.Clear();
                    }

                    result = true;
                }
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
            }

            return result;
        }
        /// <summary>
        /// For EXP, each set bit among the lowest ten becomes its 1-based position, separated by
        /// spaces. For example, 5 (binary 101) gives "1 3". Zero, non-numeric text, or bits only
        /// above the tenth give an empty string.
        /// </summary>
        public static string GetCSVExportValue(string val, string type)
        {
            string retVal = "";

            if (type == "EXP")
            {
                int val32 = 0;
                if (int.TryParse(val, out val32) && (val32 != 0))
                {
                    long flag = 1;
                    for (int i = 1; i <= 10; i++)
                    {
                        retVal += ((val32 & flag) == flag) ? i+" " : string.Empty;
                        flag <<= 1;
                    }
                    retVal = retVal.Trim();
                }
            }
            else
            {
                retVal = val;
            }

            return retVal;
        }
    }
}
