/*
 * Runs MainForm as a single-instance Windows Forms application through the Visual Basic
 * application framework. A file path given as the first command-line argument is passed to
 * MainForm.LoadFile, whether it comes with the first launch or with a later one.
 */
using Microsoft.VisualBasic;

namespace HTS62_Programming_Tool
{
    public class SingleInstanceController : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {

        public SingleInstanceController()
        {
            this.IsSingleInstance = true;

            this.StartupNextInstance += this_StartupNextInstance;

            this.MainForm = new MainForm();
        }

        /// <summary>
        /// Raised in the already running instance when the program is launched again; only a
        /// non-empty first argument is used.
        /// </summary>
        void this_StartupNextInstance(object sender, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
        {
            if (e.CommandLine.Count >= 1 && !string.IsNullOrEmpty(e.CommandLine[0]))
            {
                LoadFile(e.CommandLine[0]);
            }
        }
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            // Base startup runs first; MainForm already exists because the constructor creates it.
            bool result = base.OnStartup(e);


            if (e.CommandLine.Count >= 1 && !string.IsNullOrEmpty(e.CommandLine[0]))
            {
                LoadFile(e.CommandLine[0]);
            }

            return result;
        }

        private void LoadFile(string file)
        {
            MainForm mainForm = this.MainForm as MainForm;

            if (mainForm != null)
            {
                mainForm.LoadFile(file);
            }
        }
    }
}
