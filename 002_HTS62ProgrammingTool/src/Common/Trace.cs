using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Common
{
    /// <summary>
    /// Process-wide logging singleton. The default trace is stored under Dflt, named traces are
    /// created on first lookup, and tagged loggers are cached by "logName_tag".
    /// </summary>
    public sealed class Trace : ILogger
    {
        public static readonly string Dflt = "DFLT";

        /// <summary>
        /// TraceClass.UpdateLogDirectory reads these statics. Assigning them directly leaves
        /// existing traces on their old directory; the Set methods refresh every trace.
        /// </summary>
        internal static string CompanyName_DirPrefix = "NorreNix";
        internal static string ApplicationName_DirSuffix = "Console";
        /// <summary>
        /// Used only when the Personal folder path comes back empty.
        /// </summary>
        internal static string Log_Drive = "C:";

        /// <summary>
        /// Multiplied by 1000, not 1024, so 4000 archives a file once it exceeds 4,000,000 bytes.
        /// </summary>
        public static uint MAX_FILE_SIZE_KB = 4000;

        private class LoggerInfo
        {
            public TraceClass trace { get; set; }
            public Logger logger { get; set; }
        }

        /// <summary>
        /// Lazy in its default thread-safe mode runs the private constructor at most once.
        /// </summary>
        private static readonly Lazy<Trace> lazy = new Lazy<Trace>(() => new Trace());

        private string m_logName = "Console";
        private Dictionary<string, TraceClass> m_traces = new Dictionary<string, TraceClass>();
        private Dictionary<string, LoggerInfo> m_loggers = new Dictionary<string, LoggerInfo>();

        private Trace()
        {
            // The log name is taken from the executable, for example "Tool.vshost.exe" gives
            // "Tool.vshost", and the next line reduces that to "Tool".
            LogName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            if (LogName.Contains("."))
                LogName = Path.GetFileNameWithoutExtension(LogName);
            // This must happen before the default TraceClass is built below, because its
            // constructor computes the directory from this suffix.
            ApplicationName_DirSuffix = LogName;

            TraceClass t = new TraceClass();
            t.LogName = LogName;
            // m_traces was still empty when LogName was set above, so the name is copied onto the
            // default trace here.
            m_traces[Dflt] = t;
        }

        /// <summary>
        /// Application singelton
        /// </summary>
        public static Trace Instance
        {
            get { return lazy.Value; }
        }

        /// <summary>
        /// Log file name
        /// </summary>
        public string LogName
        {
            get
            {
                return m_logName;
            }
            set
            {
                m_logName = value;
                // The default trace keeps the bare name and every other trace appends its key:
                // with "Tool" and key "ORG5" the file is "ToolORG5.log".
                foreach (string trace in m_traces.Keys)
                {
                    if (trace == Dflt)
                        m_traces[trace].LogName = value;
                    else
                        m_traces[trace].LogName = value + trace;
                }
            }
        }

        /// <summary>
        /// Traces created later pick up the new prefix in their constructor.
        /// </summary>
        public void SetCompanyName_DirPrefix(string dirPrefix)
        {
            CompanyName_DirPrefix = dirPrefix;
            foreach (string trace in m_traces.Keys)
            {
                m_traces[trace].UpdateLogDirectory();
            }
        }

        public void SetApplicationName_DirSuffix(string DirSuffix)
        {
            ApplicationName_DirSuffix = DirSuffix;
            foreach (string trace in m_traces.Keys)
            {
                m_traces[trace].UpdateLogDirectory();
            }
        }

        /// <summary>
        /// Get log manipulation object
        /// </summary>
        /// <param name="logName">log name</param>
        /// <returns>ILogger instance</returns>
        public ILogger this[string logName]
        {
            get
            {
                // Never returns null, because an unknown name creates a new trace. A null key
                // throws from the dictionary.
                if (!m_traces.ContainsKey(logName))
                {
                    TraceClass t = new TraceClass();
                    // Named from the current LogName. A later change to LogName renames it through
                    // the setter.
                    t.LogName = LogName + logName;
                    m_traces[logName] = t;
                }
                return m_traces[logName];
            }
        }

        /// <summary>
        /// Get tag related logging object
        /// </summary>
        /// <param name="tag">Name of the tag</param>
        /// <returns>ILogger instance</returns>
        public ILogger Tag(string tag)
        {
            // An empty tag logs straight to the default trace with no prefix.
            if (string.IsNullOrEmpty(tag))
                return this;

            // Uses the same "name_tag" key scheme as TraceTag, with Dflt as the name.
            string key = Dflt + "_" + tag;
            if (!m_loggers.ContainsKey(key))
            {
                // Looking the trace up here creates it if needed. Logger itself resolves the trace
                // by name again on every call.
                TraceClass trace = (TraceClass)Instance[Dflt];
                LoggerInfo logger = new LoggerInfo()
                {
                    trace = trace,
                    logger = new Logger(Dflt, tag)
                };

                m_loggers[key] = logger;
            }
            return m_loggers[key].logger;
        }

        /// <summary>
        /// Returns the trace extension associated with both parameters
        /// logName is a filename
        /// tag is a register information in logname file
        /// </summary>
        /// <param name="logName"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public ILogger TraceTag(string logName, string tag)
        {
            // With no log name this falls back to a tag on the default trace. With no tag it
            // returns the plain named trace.
            if (string.IsNullOrEmpty(logName))
                return Tag(tag);

            if (string.IsNullOrEmpty(tag))
                return this[logName];

            string key = logName + "_" + tag;
            if (!m_loggers.ContainsKey(key))
            {
                TraceClass trace = (TraceClass)(this[logName]);
                LoggerInfo logger = new LoggerInfo()
                {
                    trace = trace,
                    logger = new Logger(logName, tag)
                };

                m_loggers[key] = logger;
            }
            return m_loggers[key].logger;
        }

        public ILogger OrgTag(int orgId, string tag)
        {
            // For example, orgId 12 logs to "<LogName>ORG12.log".
            string logName = "ORG" + orgId;
            return TraceTag(logName, tag);
        }

        /// <summary>
        /// Get log file for the specified trace
        /// </summary>
        /// <param name="name">null for default trace</param>
        /// <returns>Full path to the log file</returns>
        public string GetLogFile(string name)
        {
            // Always returns the main log path, never the Error file.
            return ((TraceClass)(Instance[name])).GetLogFileName(TraceClass.Kind.Info);
        }

        /// <summary>
        /// Log directory
        /// </summary>
        public string LogDirectory
        {
            get
            {
                return (((TraceClass)Instance[Dflt]).LogDirectory);
            }
        }

        /// <summary>
        /// Log drive
        /// </summary>
        /// <remarks>Typically "C:" will be used, but in some applications like sound playing, there is no enough space and it should be changed to a bigger drive</remarks>
        public static string LogDrive
        {
            get
            {
                return Log_Drive;
            }
            // Takes effect only the next time a trace's directory is recomputed.
            set
            {
                Log_Drive = value;
            }
        }

        #region Dflt Trace interface
        /// <summary>
        /// Logger visibility level
        /// </summary>
        public int LogLevel
        {
            get
            {
                return m_traces[Dflt].LogLevel;
            }
            set
            {
                m_traces[Dflt].LogLevel = value;
            }
        }

        /// <summary>
        /// Debug information enanbled/disabled
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return m_traces[Dflt].DebugMode;
            }
            set
            {
                m_traces[Dflt].DebugMode = value;
            }
        }

        /// <summary>
        /// Logs error from C# exception
        /// </summary>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">true if the exception StackTrace to be logged as well</param>
        public void
        Error(Exception ex, bool logStackTrace = true)
        {
            // The stack-trace default is true here, but false on TraceClass and Logger.
            m_traces[Dflt].Error(ex, logStackTrace);
        }

        /// <summary>
        /// Logs error with additional message from C# exception
        /// </summary>
        /// <param name="message">Additional message</param>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">True if the exception StackTrace to be logged as well</param>
        public void
        Error(string message, Exception ex, bool logStackTrace = true)
        {
            m_traces[Dflt].Error(message, ex, logStackTrace);
        }

        /// <summary>
        /// Logs error type message
        /// </summary>
        /// <param name="message">The error</param>
        public void Error(string message)
        {
            m_traces[Dflt].Error(message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void Info(string message)
        {
            m_traces[Dflt].Info(message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void InfoDebug(string message)
        {
            m_traces[Dflt].InfoDebug(message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        /// <param name="level">Log level of the message</param>
        public void Info(string message, int level)
        {
            m_traces[Dflt].Info(message, level);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="format">Information message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Info(string format, params object[] args)
        {
            m_traces[Dflt].Info(format, args);
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="message">A warning message</param>
        public void Warn(string message)
        {
            m_traces[Dflt].Warn(message);
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="format">Warning message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Warn(string format, params object[] args)
        {
            m_traces[Dflt].Warn(format, args);
        }
        #endregion
    }

    /// <summary>
    /// Each trace writes two files in LogDirectory: &lt;LogName&gt;.log and
    /// &lt;LogName&gt;Error.log.
    /// </summary>
    internal class TraceClass : ILogger
    {
        /// <summary>
        /// Defaults to 0. Only Info(message, level) consults it.
        /// </summary>
        public int LogLevel { get; set; }
        public bool DebugMode { get; set; }

        private object m_syncro = new object();

        private string m_logName = "Console";
        private bool m_enabled = true;
        /// <summary>
        /// Applied to DateTime.UtcNow, so every timestamp in the files is UTC.
        /// </summary>
        readonly string DATETIME_PATTERN = "dd.MM.yyyy HH:mm:ss.fff";

        /// <summary>
        /// Log kind
        /// </summary>
        public enum Kind { Error, Info, Warn };

        /// <summary>
        /// Class constructor
        /// </summary>
        public TraceClass()
        {
            UpdateLogDirectory();
        }

        /// <summary>
        /// Typically gives &lt;Personal&gt;\&lt;prefix&gt;&lt;suffix&gt;Logs. Prefix and suffix are
        /// joined without a separator. If Personal is empty it gives
        /// &lt;LogDrive&gt;\&lt;prefix&gt;&lt;suffix&gt;Logs.
        /// </summary>
        internal void UpdateLogDirectory()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (string.IsNullOrEmpty(folder))
                folder = Trace.LogDrive;

            LogDirectory = folder + System.IO.Path.DirectorySeparatorChar + Trace.CompanyName_DirPrefix + Trace.ApplicationName_DirSuffix + "Logs";
        }

        /// <summary>
        /// Log file name
        /// </summary>
        public string LogName
        {
            get
            {
                return m_logName;
            }
            set
            {
                // Any extension is dropped, so "App.txt" is stored as "App".
                m_logName = Path.GetFileNameWithoutExtension(value);
            }
        }

        /// <summary>
        /// Log directory
        /// </summary>
        public string LogDirectory
        {
            get;
            private set;
        }

        /// <summary>
        /// Archive directory
        /// </summary>
        public string ArchiveDirectory
        {
            get
            {
                string archiveDirectory = LogDirectory + Path.DirectorySeparatorChar + "Archive";
                return archiveDirectory;
            }
        }

        /// <summary>
        /// Log enable/disable flag
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled = value;
            }
        }

        /// <summary>
        /// Return the log file name
        /// </summary>
        /// <param name="logger">Log kind</param>
        /// <returns>Log file name</returns>
        public string GetLogFileName(Kind logger)
        {
            string fileName = LogDirectory + Path.DirectorySeparatorChar + LogName + ".log";
            if (logger == Kind.Error)
            {
                // "Tool.log" becomes "ToolError.log".
                fileName = LogDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName) + "Error.log";
            }
            return fileName;
        }



        /// <summary>
        /// Logs error from C# exception
        /// </summary>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">true if the exception StackTrace to be logged as well</param>
        public void
        Error(Exception ex, bool logStackTrace = false)
        {
            string strMsgStackTrace = "";
            for (Exception inEx = ex.InnerException; inEx != null; inEx = inEx.InnerException)
                strMsgStackTrace = "\r\n***** InnerEx:" + inEx.Message;

            if (logStackTrace)
                strMsgStackTrace += "\nStackTrace:" + ex.StackTrace;
            Log(Kind.Error, " - ex:" + ex.Message + "\r\nStackTrace" + ex.StackTrace + strMsgStackTrace);
        }

        /// <summary>
        /// Logs error with additional message from C# exception
        /// </summary>
        /// <param name="message">Additional message</param>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">True if the exception StackTrace to be logged as well</param>
        public void
        Error(string message, Exception ex, bool logStackTrace = false)
        {
            string strMsgStackTrace = "";
            for (Exception inEx = ex.InnerException; inEx != null; inEx = inEx.InnerException)
                strMsgStackTrace = "\r\n***** InnerEx:" + inEx.Message;

            if (logStackTrace)
                strMsgStackTrace += "\nStackTrace:" + ex.StackTrace;

            Log(Kind.Error, message + " - ex:" + ex.Message + "\r\n" + ex.StackTrace + strMsgStackTrace);
        }

        /// <summary>
        /// Logs error type message
        /// </summary>
        /// <param name="message">The error</param>
        public void Error(string message)
        {
            Log(Kind.Error, message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void Info(string message)
        {
            Log(Kind.Info, message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        /// <param name="level">Log level</param>
        public void Info(string message, int level)
        {
            // -1 disables the logging
            if (LogLevel == -1)
                return;

            // A message is written only when level <= LogLevel, so with the default of 0, only
            // levels 0 and below appear.
            if (level > LogLevel)
                return;

            Log(Kind.Info, message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void InfoDebug(string message)
        {
            if (DebugMode)
                Log(Kind.Info, message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="format">Information message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Info(string format, params object[] args)
        {
            // string.Format runs outside Log's try block, so a malformed format throws to the
            // caller.
            Log(Kind.Info, string.Format(format, args));
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="message">A warning message</param>
        public void Warn(string message)
        {
            Log(Kind.Warn, message);
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="format">Warning message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Warn(string format, params object[] args)
        {
            Log(Kind.Warn, string.Format(format, args));
        }

        #region Internals
        /// <summary>
        /// Errors are written even when the trace is disabled. All other kinds are dropped.
        /// </summary>
        private void Log(Kind logger, string message)
        {
            if (!m_enabled && logger != Kind.Error)
                return;

            try
            {
                // The lock is per TraceClass instance, so separate traces do not serialize against
                // each other.
                lock (m_syncro)
                {
                    // create log message
                    string msgToLog = DateTime.UtcNow.ToString(DATETIME_PATTERN);
                    // The debug output gets the message without its kind.
                    System.Diagnostics.Trace.WriteLine(string.Format("{0} {1}", msgToLog, message));

                    // Check the log for archive
                    CheckForArchive(logger);

                    // A failure here is ignored. If the directory really is missing, the
                    // StreamWriter throws and the outer catch reports it.
                    try
                    {
                        // Create the folder it if its needed
                        Directory.CreateDirectory(LogDirectory);
                    }
                    catch
                    {
                    }

                    // Opened in append mode and closed after every line, so the file is not held
                    // open between messages and CheckForArchive can move it.
                    using (StreamWriter sw =
                        new StreamWriter(GetLogFileName(logger), true))
                    {
                        sw.WriteLine(String.Format("{0} {1} : {2}", msgToLog, logger, message));
                        sw.Close();
                    }
                    
                    // An error is also copied into the main log, tagged Error, so the main log
                    // keeps the full sequence. A disabled trace writes errors only to the Error
                    // file.
                    if (m_enabled && logger == Kind.Error)
                    {
                        CheckForArchive(Kind.Info);

                        try
                        {
                            // Create the folder it in its needed
                            Directory.CreateDirectory(LogDirectory);
                        }
                        catch
                        {
                        }

                        using (StreamWriter sw =
                            new StreamWriter(GetLogFileName(Kind.Info), true))
                        {
                            sw.WriteLine(String.Format("{0} {1} : {2}", msgToLog, Kind.Error, message));
                            sw.Close();
                        }
                    }

                }

            }
            catch
            {
                // Logging failures never reach the caller. The message goes only to the debug
                // output.
                System.Diagnostics.Trace.WriteLine("log crashed " + message);
            }
        }

        private string GetProcessIDInfo()
        {
            string moreDiagMsg = "";

            try
            {
                moreDiagMsg = "["
                    + "PID = "
                    + System.Diagnostics.Process.GetCurrentProcess().Id.ToString()
                    + "]";
            }
            catch
            {
            }

            return moreDiagMsg;
        }

        /// <summary>
        /// Moves a log that has grown past the size limit into LogDirectory\Archive, as
        /// &lt;name&gt;_yyyyMMdd_HHmmss.log in UTC.
        /// </summary>
        private void CheckForArchive(Kind logger)
        {
            try
            {
                string logFileName = GetLogFileName(logger);

                if (!File.Exists(logFileName))
                    return;

                FileInfo fi = new FileInfo(logFileName);
                // The comparison is strictly greater, so a file of exactly the limit stays in
                // place.
                if (fi.Length > Trace.MAX_FILE_SIZE_KB * 1000u)
                {
                    try
                    {
                        // Create the folder it in its needed
                        Directory.CreateDirectory(ArchiveDirectory);
                    }
                    catch
                    {
                    }
                    string archiveFile;
                    // The name has one-second resolution. A second archive within the same second
                    // keeps looping until the clock moves on.
                    do
                        archiveFile = ArchiveDirectory + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(logFileName) + DateTime.UtcNow.ToString("_yyyyMMdd_HHmmss") + ".log";
                    while (File.Exists(archiveFile));
                    // Directory.Move also moves a single file.
                    Directory.Move(logFileName, archiveFile);
                    FileInfo fiArchive = new FileInfo(archiveFile);
                    // This re-enters Log on the same thread. The lock is reentrant, and because
                    // the old file is gone, this note becomes the first line of the new main log.
                    Info("Log archive " + fiArchive.Name + " -------------");
                }
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("log archiving crashed");
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds a tag prefix and forwards to the named trace. The trace is looked up on each call, so
    /// it is created on demand.
    /// </summary>
    internal class Logger : ILogger
    {
        string m_logger;
        string m_tag;

        public Logger(string logName, string tag)
        {
            m_logger = logName;
            // A tag "Net" gives messages starting "Net - ".
            m_tag = tag + " - ";
        }
        /// <summary>
        /// Logger visibility level
        /// </summary>
        public int LogLevel
        {
            get
            {
                // The level belongs to the whole trace, so setting it through one tag affects
                // every tag on that log.
                return Trace.Instance[m_logger].LogLevel;
            }
            set
            {
                Trace.Instance[m_logger].LogLevel = value;
            }
        }

        /// <summary>
        /// Debug information enanbled/disabled
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return Trace.Instance[m_logger].DebugMode;
            }
            set
            {
                Trace.Instance[m_logger].DebugMode = value;
            }
        }

        /// <summary>
        /// Logs error from C# exception
        /// </summary>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">true if the exception StackTrace to be logged as well</param>
        public void
        Error(Exception ex, bool logStackTrace = false)
        {
            // The tag text itself is passed as the message part of the error line.
            Trace.Instance[m_logger].Error(m_tag, ex, logStackTrace);
        }

        /// <summary>
        /// Logs error with additional message from C# exception
        /// </summary>
        /// <param name="message">Additional message</param>
        /// <param name="ex">C# exception</param>
        /// <param name="logStackTrace">True if the exception StackTrace to be logged as well</param>
        public void
        Error(string message, Exception ex, bool logStackTrace = false)
        {
            Trace.Instance[m_logger].Error(m_tag + message, ex, logStackTrace);
        }

        /// <summary>
        /// Logs error type message
        /// </summary>
        /// <param name="message">The error</param>
        public void Error(string message)
        {
            Trace.Instance[m_logger].Error(m_tag + message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void Info(string message)
        {
            Trace.Instance[m_logger].Info(m_tag + message);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        /// <param name="level">Log level</param>
        public void Info(string message, int level)
        {
            Trace.Instance[m_logger].Info(m_tag + message, level);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="format">Information message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Info(string format, params object[] args)
        {
            // The tag becomes part of the format string, so braces in a tag are parsed as
            // placeholders.
            Trace.Instance[m_logger].Info(m_tag + format, args);
        }

        /// <summary>
        /// Logs an information message
        /// </summary>
        /// <param name="message">An information message</param>
        public void InfoDebug(string message)
        {
            Trace.Instance[m_logger].InfoDebug(m_tag + message);
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="message">A warning message</param>
        public void Warn(string message)
        {
            Trace.Instance[m_logger].Warn(m_tag + message);
        }

        /// <summary>
        /// Logs warning message
        /// </summary>
        /// <param name="format">Warning message format</param>
        /// <param name="args">Formatter arguments</param>
        /// <example>Info("Hello {0}!", "world");</example>
        public void Warn(string format, params object[] args)
        {
            Trace.Instance[m_logger].Warn(m_tag + format, args);
        }
    }
}
