// Stand-in for Microsoft.VisualBasic.ApplicationServices (Debian's Mono has no Microsoft.VisualBasic.dll):
// the application base of a Windows Forms program. A single-instance program listens on a loopback port named after
// it; a second start hands its command line to the running instance there and ends.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.ApplicationServices
{
    public class StartupEventArgs : EventArgs
    {
        public StartupEventArgs(ReadOnlyCollection<string> args) { CommandLine = args; }
        public ReadOnlyCollection<string> CommandLine { get; private set; }
    }

    public class StartupNextInstanceEventArgs : EventArgs
    {
        public StartupNextInstanceEventArgs(ReadOnlyCollection<string> args, bool bringToForegroundFlag)
        {
            CommandLine = args;
            BringToForeground = bringToForegroundFlag;
        }
        public ReadOnlyCollection<string> CommandLine { get; private set; }
        public bool BringToForeground { get; set; }
    }

    public delegate void StartupNextInstanceEventHandler(object sender, StartupNextInstanceEventArgs e);

    public class WindowsFormsApplicationBase
    {
        private TcpListener m_instanceListener;

        public bool IsSingleInstance { get; set; }
        public Form MainForm { get; set; }
        public event StartupNextInstanceEventHandler StartupNextInstance;

        // the loopback port on which the first instance of this program waits for the next ones
        private int InstancePort
        {
            get
            {
                int hash = 0;
                foreach (char c in GetType().Assembly.GetName().Name) hash = unchecked(hash * 31 + c);
                return 40000 + (hash & 0x7FFFFFFF) % 20000;
            }
        }

        public void Run(string[] commandLine)
        {
            if (IsSingleInstance)
            {
                try
                {
                    m_instanceListener = new TcpListener(IPAddress.Loopback, InstancePort);
                    m_instanceListener.Start();
                }
                catch (SocketException)
                {
                    // another instance runs: it gets the command line
                    using (TcpClient client = new TcpClient(IPAddress.Loopback.ToString(), InstancePort))
                    using (StreamWriter writer = new StreamWriter(client.GetStream()))
                    {
                        writer.Write(string.Join("\n", commandLine));
                    }
                    return;
                }
                new Thread(WaitForNextInstances) { IsBackground = true }.Start();
            }

            try
            {
                if (OnStartup(new StartupEventArgs(new ReadOnlyCollection<string>(commandLine))))
                {
                    Application.Run(MainForm);
                }
            }
            finally
            {
                if (m_instanceListener != null)
                {
                    m_instanceListener.Stop();
                }
            }
        }

        /// <summary>
        /// Always returns true and raises no Startup event here, unlike the library's OnStartup,
        /// which raises Startup and returns false when a handler sets Cancel; this stub's
        /// StartupEventArgs has no Cancel.
        /// </summary>
        protected virtual bool OnStartup(StartupEventArgs eventArgs)
        {
            return true;
        }

        private void WaitForNextInstances()
        {
            try
            {
                while (true)
                {
                    string received;
                    using (TcpClient client = m_instanceListener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream()))
                    {
                        received = reader.ReadToEnd();
                    }
                    ReadOnlyCollection<string> args = new ReadOnlyCollection<string>(received.Length == 0 ? new string[0] : received.Split('\n'));
                    MainForm.BeginInvoke(new MethodInvoker(() =>
                    {
                        StartupNextInstanceEventHandler handler = StartupNextInstance;
                        if (handler != null)
                        {
                            handler(this, new StartupNextInstanceEventArgs(args, true));
                        }
                        // Activates the form whatever BringToForeground holds, unlike the library,
                        // which brings the main form forward only when BringToForeground is still
                        // true after the handlers.
                        MainForm.Activate();
                    }));
                }
            }
            catch (Exception)
            {
                // the listener is stopped at the end of the program
            }
        }
    }
}
