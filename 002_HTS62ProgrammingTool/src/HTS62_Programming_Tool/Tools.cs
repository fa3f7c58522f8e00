/*
 * Static helpers for localisation resources and application paths. Each method works alone and no
 * state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace HTS62_Programming_Tool
{
    class Tools
    {
        /// <summary>
        /// Treats each subdirectory name as a culture name, so a folder named fr yields the fr
        /// culture. Names the CultureInfo constructor rejects are skipped silently, and a missing
        /// root directory throws to the caller.
        /// </summary>
        public static List<CultureInfo> GetAvailableCulturesFromResxFiles(string traductionsDirectory)
        {
            List<CultureInfo> cultures = new List<CultureInfo>();
            DirectoryInfo root = new DirectoryInfo(traductionsDirectory);
            foreach (DirectoryInfo di in root.GetDirectories())
            {
                try
                {
                    CultureInfo ci = new CultureInfo(di.ToString());
                    cultures.Add(ci);
                }
                catch 
                {
                }
            }
            return cultures;
        }

        /// <summary>
        /// Creates fileName.csv with a header line and one Key;"Value" line per string entry,
        /// skipping non-string resources. The writer is opened before the try, so a failure to
        /// create the file reaches the caller instead of the error box. Later failures are traced
        /// and shown.
        /// </summary>
        public static void ExtractStringResourcesToCSVFile(string fileName, ResourceSet resourceSet, string strError)
        {
            StreamWriter myStreamWriter = new StreamWriter(fileName + ".csv");

            try
            {
                myStreamWriter.WriteLine("Keys,Values");

                foreach (System.Collections.DictionaryEntry ResourceEntry in resourceSet)
                {
                    if (ResourceEntry.Value.GetType() == typeof(string))
                    {
                        myStreamWriter.WriteLine(ResourceEntry.Key.ToString() + ";\"" + ResourceEntry.Value.ToString() + "\"");
                    }
                }

                MessageBox.Show("All the string resources have been writen to :\n" + fileName + ".csv");
            }
            catch (Exception e)
            {
                Common.Trace.Instance.Error(e, true);
                MessageBox.Show(e.Message, strError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                myStreamWriter.Close();
            }

        }

        public static string GetLCIDFromCurrentCulture()
        {
            // Returns the decimal LCID of the current thread's UI culture, for example 1033 for
            // en-US.
            return Thread.CurrentThread.CurrentUICulture.LCID.ToString();
        }

        public static string GetDataDirectory()
        {
            // Ends with a separator so callers can append file names directly.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data") + Path.DirectorySeparatorChar;
        }
    }
}
