using System;
using System.Diagnostics;
using System.IO;

//********************************************************************
/// <summary>
/// Wrapper class for .NET-Tracing
/// </summary>
/// <remarks></remarks>
//********************************************************************
public sealed class Trace : ILogger
{
    /// <summary>
    /// Single instance; the private constructor fixes the log folder once, when the type is first
    /// used.
    /// </summary>
    static readonly Trace g_instance = new Trace();

    public enum Kind
    {
        Error = 0,
        Info,
        Warn
    };

    string m_logFolder;
    string m_logFileName = "Application.log";
    DateTime m_time;
    object m_syncro = new object();
    bool m_enabled = true;

    //--------------------------------------//
    /// <summary>CTor</summary>      
    //--------------------------------------//
    private Trace()
    {
        // Logs go next to the main module's executable, not into the AppDomain base directory that
        // Configuration uses.
        DirectoryInfo dir = Directory.GetParent(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
        m_logFolder = dir.FullName + @"\Logs";
    }

    public ITimeProvider CurrentTimeTimeProvider { get; set; } = new UtcTimeProvider();

    // constant may be used as parameter only
    readonly string DATETIME_PATTERN = "dd.MM.yyyy HH:mm:ss.fff";


    #region Properties
    //--------------------------------------//
    /// <summary>Trace.Instance</summary>
    /// <value>
    /// Lifecycle Kontrolle fuer die Trace Klasse	    
    /// </value>
    /// <returns>private static Trace g_instance</returns>         
    //--------------------------------------//
    public static Trace Instance
    {
        get { return g_instance; }
    }
    
    //--------------------------------------//
    /// <summary>Trace.LogFileName</summary>
    /// <value>
    /// Fuer das Setzen des Log-Filenames
    /// </value>
    //--------------------------------------//
    public string LogFileName
    {
        get
        {
            return m_logFileName;
        }
        set
        {
            m_logFileName = value;
            // A name without an extension gets ".log" appended, e.g. "Monitor" becomes
            // "Monitor.log", while "Monitor.txt" is kept as is.
            FileInfo fi = new FileInfo(m_logFileName);
            if (fi.Extension == "")
                m_logFileName += ".log";
        }
    }

    //--------------------------------------//
    /// <summary>Trace.IsEnabled</summary>
    /// <value>
    /// Fuer das Setzen, Errors werden immer ausgegeben
    /// </value>
    //--------------------------------------//
    public bool IsEnabled
    {
        get { return m_enabled; }
        set { m_enabled = value; }
    }


    public string GetLogFileName(Kind logger)
    {
        // Errors get a separate file named after the main log, e.g. Application.log becomes
        // Logs\ApplicationError.log. Info and Warn share the main file.
        string filename = m_logFolder + @"\" + m_logFileName;
        if (logger == Kind.Error)
            filename = m_logFolder + @"\" + Path.GetFileNameWithoutExtension(filename)+"Error.log";
        return filename;
    }      
    #endregion


    //--------------------------------------//
    /// <summary>Trace.Log</summary>
    /// <value>
    /// Sammelfunktion fuer das Ausschreiben nach File und Debugwindow
    /// Methode ist multithreaded-save
    /// </value>
    /// <returns>Void</returns>
    /// <param name="logger">Ausgabemedium</param>
    /// <param name="message">auszugebender String</param>
    //--------------------------------------//
    private void Log(Kind logger, string message)
    {

        // Errors will always be written

        if (m_enabled == false && logger != Kind.Error)
            return;

        // No exception leaves Log. Any failure below, such as a file held by another process, ends
        // in the catch, which reports only to the debug listeners.
        try
        {
            // One lock serialises all writers in this process, including the nested Info from
            // archiving. It does not coordinate with other processes writing the same files.
            lock (m_syncro)
            {
                // Erstelle den Datetime-String
                string timeText = GetTime().ToString(DATETIME_PATTERN);

                // Aussspeiben in das Debugwindow
                System.Diagnostics.Trace.WriteLine(String.Format("{0} {1}", timeText, message));

                // Pruefe ob das Archiv noetig ist
                CheckForArchive(logger);

                // A failure to create the folder is ignored here; the StreamWriter below then
                // throws into the outer catch.
                try
                {
                    // sicher stellen dass es existiert
                    Directory.CreateDirectory(m_logFolder);
                }
                catch
                {
                }
                // Schreibe in die Datei
                using (StreamWriter sw = new StreamWriter(GetLogFileName(logger), true))
                {
                    // Kind is written by name, giving lines such as "<time> Warn : <message>".
                    sw.WriteLine(String.Format("{0} {1} : {2}", timeText, logger, message));
                    sw.Close();
                }
                // error and info should use different loggers
                if (m_enabled && logger == Kind.Error)
                {
                    // Pruefe ob das Archiv noetig ist
                    CheckForArchive(Kind.Info);

                    // Reached only for errors while enabled: the error is copied into the main log
                    // as well. With tracing disabled, errors go only to the error file.
                    try
                    {
                        // sicher stellen dass es existiert
                        Directory.CreateDirectory(m_logFolder);
                    }
                    catch
                    {
                    }
                    // Schreibe Fehler auch in Log
                    using (StreamWriter sw = new StreamWriter(GetLogFileName(Kind.Info), true))
                    {
                        sw.WriteLine(String.Format("{0} {1} : {2}", timeText, Kind.Error, message));
                        sw.Close();
                    }
                }


            }
        }
        catch
        {
            // irgendein Fehler
            // 1) Archivierungsprobleme da gleichzeitig Zugriff von verschiedenen Prozessen. LOS
            // 2) Schreibfehler aufgrund nicht vorhandener Verzeichnisse LOS
            System.Diagnostics.Trace.WriteLine("log crashed " + message);
        }
    }

    //--------------------------------------//
    /// <summary>
    /// Return the process ID as a string of the Current .Net Process. Can be used to show which process is actually logging
    /// if there is more than one Process logging into a file
    /// </summary>
    //--------------------------------------//
    private string GetProcessIDInfo()
    {
        string sRet = "";
        try
        {
            sRet = "[PID = " + Process.GetCurrentProcess().Id.ToString() + "]";
        }
        catch
        {
        }
        return sRet;
    }

    //--------------------------------------//
    /// <summary>Trace.CheckForArchive</summary>
    /// <value>
    /// Erstellung eines Logarchives ca jede Stunde
    /// </value>
    /// <returns>Void</returns>
    //--------------------------------------//
    private void CheckForArchive(Kind logger)
    {
        try
        {
            // Erstes Mal, Zeitpnkt setzen
            if (m_time.Ticks == 0)
            {
                m_time = GetTime();
            }
            else if ((GetTime() - m_time).TotalHours >= 1)
            {
                string filename = GetLogFileName(logger);
                // With no file to roll over, this returns without restarting the hour, so the next
                // call checks again.
                if (File.Exists(filename) == false)
                    return;

                // Archiv erstellen
                string newFilename;
                // The stamp has one-second resolution. If that archive name already exists, the
                // loop regenerates it until the clock reaches a new second.
                do
                {
                    newFilename = m_logFolder + @"\" + Path.GetFileNameWithoutExtension(filename) + GetTime().ToString("_yyyyMMdd_HHmmss") + @".log";
                }
                while (File.Exists(newFilename));

                // Directory.Move also moves a single file; here it renames the current log to its
                // archive name.
                Directory.Move(filename, newFilename);

                // neuen Zeitpunkt setzen
                m_time = GetTime();

                // erste Info setzen
                FileInfo archivFi = new FileInfo(newFilename);
                // This Info call re-enters Log on the same thread while m_syncro is still held;
                // the lock is reentrant, so it does not block. Keep the m_time reset before this
                // call, or the nested CheckForArchive would still see the old time. With tracing
                // disabled this note is dropped.
                Info("Log archive " + archivFi.Name + " -------------");
            }
        }
        catch
        {
            System.Diagnostics.Trace.WriteLine("log archiving crashed");
        }
    }

    //--------------------------------------//
    /// <summary>Trace.GetTime</summary>
    /// <value>
    /// Liefert die aktuelle Zeit vom eingestellten Time-Provider zurueck 
    /// </value>
    /// <returns>DateTime</returns>
    //--------------------------------------//
    private DateTime GetTime()
    {
        // All timestamps and the hourly archive timing come from this provider, so replacing
        // CurrentTimeTimeProvider changes both.
        return CurrentTimeTimeProvider.GetCurrentTime();
    }


    //-------------------------- old logger --------------------

    //--------------------------------------//
    /// <summary>trace and archive exception</summary>
    //--------------------------------------//
    public void Error(Exception ex)
    {
        // Message and stack trace are joined with CRLF, so one entry spans several lines in the
        // file.
        Log(Kind.Error, " - ex:" + ex.Message + "\r\n" + ex.StackTrace);
    }

    //--------------------------------------//
    /// <summary>trace and archive exception with message</summary>
    //--------------------------------------//
    public void Error(string message, Exception ex)
    {
      Log(Kind.Error, message + " - ex:" + ex.Message + "\r\n" + ex.StackTrace);
    }

    //--------------------------------------//
    /// <summary>trace and archive message</summary>
    //--------------------------------------//
    public void Error(string message)
    {
        Log(Kind.Error, message);
    }

    //--------------------------------------//
    /// <summary>trace and archive message with format patter</summary>
    //--------------------------------------//
    public void Error(string format, params object[] args)
    {
        // String.Format runs before Log, so a malformed format or too few arguments throws to the
        // caller instead of being caught in Log.
        Log(Kind.Error, String.Format(format, args));
    }

    //--------------------------------------//
    /// <summary>trace message</summary>
    //--------------------------------------//
    public void Info(string message)
    {
       Log(Kind.Info,message);
    }

    //--------------------------------------//
    /// <summary>trace message with format patter</summary>
    //--------------------------------------//
    public void Info(string format, params object[] args)
    {
        Log(Kind.Info, String.Format(format, args));
    }

    //--------------------------------------//
    /// <summary>trace and archive warning</summary>
    //--------------------------------------//
    public void Warn(string message)
    {
        Log(Kind.Warn, message);
    }

    //--------------------------------------//
    /// <summary>trace and archive warning with format patter</summary>
    //--------------------------------------//
    public void Warn(string format, params object[] args)
    {
       Log(Kind.Warn, String.Format(format, args));
    }
}
