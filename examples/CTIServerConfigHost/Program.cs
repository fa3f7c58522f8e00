/*
 * A minimal host that checks the database connection, then hands fake scheduler and SMS objects to
 * the configuration singleton's setup editor. The fakes only keep a status string, report fixed
 * signal and connection values, and print to the console when the setup calls them.
 */
using System;
using System.Windows.Forms;
using CTIServerConfig;

namespace CTIServerConfigHost
{
    // The CTI server's part: it hands its scheduler and SMS manager to the Setup dialog.
    class Scheduler : ISchedulerSetup
    {
        public string Status { get; private set; } = "Unstarted";
        public bool IsDeleteHistoryRunning { get { return false; } }
        /// <summary>
        /// The setter discards the path.
        /// </summary>
        public string RecordingPath { set { } }
        public void SetLogLevel(int loglevel) { Console.WriteLine("scheduler log level: " + loglevel); }
        public void Start() { Status = "Running"; }
        public void Stop() { Status = "Stopped"; }
    }

    class SMSManager : ISMSSetup
    {
        public int SignalLevel { get { return 20; } }
        public ConnectionStatus ConnectionStatus { get { return ConnectionStatus.Connected; } }
        public string GetLastError() { return string.Empty; }
        /// <summary>
        /// Reads the address and port from the configuration singleton at the moment it is called,
        /// not from values kept here.
        /// </summary>
        public void ApplyConfig() { Console.WriteLine("SMS modem settings applied: " + CTIConfiguration.Instance.SMSModemIPAddress + ":" + CTIConfiguration.Instance.SMSModemIPPort); }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Console.WriteLine("database connection ok: " + CTIConfiguration.Instance.CheckDBConnection());
            CTIConfiguration.Instance.EditSetup(new Scheduler(), new SMSManager());
        }
    }
}
