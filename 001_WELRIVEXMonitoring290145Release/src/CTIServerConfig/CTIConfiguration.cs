/*
 * Holds the CTI server's settings in one shared instance, each backed by an XmlValue registered
 * with a Configuration object created with the ".xml" extension. The private constructor registers
 * every key with its default value and then calls VerifyFileValues once, after all keys are
 * registered. Each public property reads or writes the matching XmlValue's Value, so callers never
 * touch the Configuration directly. ConnectionString assembles an ADO.NET string from four of
 * these properties. CheckDBConnection waits for the database, checks that the ADO.NET and ODBC
 * settings reach the same database, and falls back to a dialog when they do not.
 */
using System;
using System.Windows.Forms;
using Common;

namespace CTIServerConfig
{
    /// <summary>
    /// Configuration settings of the CTI-Server, stored in an XML file.
    /// </summary>
    public class CTIConfiguration
    {
        /// <summary>
        /// Built during type initialization; the constructor is private, so this field, exposed
        /// through Instance, is the only object of this class and every caller shares the same
        /// settings.
        /// </summary>
        static readonly CTIConfiguration m_instance = new  CTIConfiguration();

        /// <summary>
        /// Every XmlValue below is created through this one object, which is what ties the fields
        /// to the same settings store.
        /// </summary>
        Configuration m_configuration = new Configuration("CTI-Server", "Configuration", ".xml");
        XmlValue<string> m_SQLServerInstance;
        XmlValue<string> m_DBName;
        XmlValue<string> m_DBUser;
        XmlValue<string> m_DBPwd;
        XmlValue<string> m_DBDSN;
        XmlValue<int> m_SchedulerDBCommandTimeout_ms;
        XmlValue<int> m_DeleteHistoryEntiresPerSlice;
        XmlValue<bool> m_MigrateHistoryEnabled;
        XmlValue<int> m_MigrateHistorySlice;
        XmlValue<bool> m_SchedulerActivateAtStartup;
        XmlValue<int> m_SchedulerLogLevel;
        XmlValue<int> m_DBStartupWaitingTime;
        XmlValue<string> m_MobSecCallbackPhoneNumber;
        XmlValue<bool> m_MobSecLoggingEnabled;
        XmlValue<int> m_MobSecVoiceConnectionTimeout;
        XmlValue<bool> m_SMSIsIPModem;
        XmlValue<string> m_SMSRS232Port;
        XmlValue<string> m_SMSModemIPAddress;
        XmlValue<int> m_SMSModemIPPort;
        XmlValue<bool> m_SMSEnabled;
        XmlValue<bool> m_SMSLoggingEnabled;
        XmlValue<string> m_SMSCountryCode;
        
        //--------------------------------//
        /// <summary>CTor</summary>
        //--------------------------------//
        private CTIConfiguration()
        {
            // Each call passes the key under which the value is kept and the default it is
            // registered with; the default's type fixes the XmlValue's type argument, for example
            // 0 gives XmlValue<int> and true gives XmlValue<bool>.
            m_SQLServerInstance = m_configuration.AddXmlValue(m_configuration, "DB.SQLServerInstance", "");
            m_DBName = m_configuration.AddXmlValue(m_configuration, "DB.Name", "ISA_RALVONO_V5_E");
            m_DBUser = m_configuration.AddXmlValue(m_configuration, "DB.User", "ralvono1");
            m_DBPwd = m_configuration.AddXmlValue(m_configuration, "DB.Pwd", "<db-password>");
            m_DBDSN = m_configuration.AddXmlValue(m_configuration, "DB.DSN", "ISA-RALVONO-5xx");
            // CheckDBConnection multiplies this value by 1000 before sleeping, so it is in
            // seconds; the default of 0 means no wait.
            m_DBStartupWaitingTime  = m_configuration.AddXmlValue(m_configuration, "DB.StartupWaitingTime", 0);

            m_SchedulerActivateAtStartup = m_configuration.AddXmlValue(m_configuration, "Scheduler.ActivateAtStartup", true);
            m_SchedulerLogLevel = m_configuration.AddXmlValue(m_configuration, "Scheduler.LogLevel", 0);
            m_SchedulerDBCommandTimeout_ms = m_configuration.AddXmlValue(m_configuration, "Scheduler.DBCommandTimeout_ms", 1000);
            m_DeleteHistoryEntiresPerSlice = m_configuration.AddXmlValue(m_configuration, "Scheduler.DeleteHistoryEntriesPerSlice", 500);
            m_MigrateHistoryEnabled = m_configuration.AddXmlValue(m_configuration, "Scheduler.MigrateHistoryEnabled", false);
            m_MigrateHistorySlice = m_configuration.AddXmlValue(m_configuration, "Scheduler.MigrateHistorySlice", 1000);
            
            m_MobSecCallbackPhoneNumber = m_configuration.AddXmlValue(m_configuration, "MobSec.PhoneNumber", "");
            m_MobSecLoggingEnabled = m_configuration.AddXmlValue(m_configuration, "MobSec.LogEnable", false);
            m_MobSecVoiceConnectionTimeout = m_configuration.AddXmlValue(m_configuration, "MobSec.VoiceConnectionTimeout_s", 60);
            m_SMSEnabled = m_configuration.AddXmlValue(m_configuration, "SMS.SMSEnabled", false);
            m_SMSIsIPModem = m_configuration.AddXmlValue(m_configuration, "SMS.IsIPModem", true);
            m_SMSRS232Port = m_configuration.AddXmlValue(m_configuration, "SMS.RS232Port", "");
            m_SMSModemIPAddress = m_configuration.AddXmlValue(m_configuration, "SMS.ModemIPAddress", "");
            m_SMSModemIPPort = m_configuration.AddXmlValue(m_configuration, "SMS.ModemIPPort", 10001);
            m_SMSLoggingEnabled = m_configuration.AddXmlValue(m_configuration, "SMS.SMSLoggingEnabled", false);
            m_SMSCountryCode = m_configuration.AddXmlValue(m_configuration, "SMS.CountryCode", "+49");

            // Runs only after every XmlValue has been added, so it sees the full set of keys.
            m_configuration.VerifyFileValues();
        }

        //--------------------------------//
        /// <summary>Property Instance</summary>
        /// <value>Zugriff auf die statische Instanz</value>
        /// <returns>die einmalig erzeugte Instanz</returns>
        //--------------------------------//
        public static CTIConfiguration Instance
        {
            get
            {
                // Returns the same object on every call; nothing here creates a second instance.
                return m_instance;
            }
        }

        //--------------------------------//
        // Properties
        public string SQLServerInstance
        {
            // Every property below follows this pattern: the getter and setter pass straight
            // through to the backing XmlValue without caching or validation.
            get { return m_SQLServerInstance.Value; }
            set { m_SQLServerInstance.Value = value; }
        }

        public string DBName
        {
            get { return m_DBName.Value; }
            set { m_DBName.Value = value; }
        }

        // DB ralvono1 passwoerter
        public string DBUser
        {
            get { return m_DBUser.Value; }
            set { m_DBUser.Value = value; }
        }

        public string DBPwd
        {
            get { return m_DBPwd.Value; }
            set { m_DBPwd.Value = value; }
        }

        public string DBDSN
        {
            get { return m_DBDSN.Value; }
            set { m_DBDSN.Value = value; }
        }

        public int SchedulerDBCommandTimeout_ms
        {
            get { return m_SchedulerDBCommandTimeout_ms.Value; }
            set { m_SchedulerDBCommandTimeout_ms.Value = value; }
        }

        // cleanup thread archivierung - anzahl der zu loeschenden Datensaetze (bei fehlern klein setzen 10)
        public int DeleteHistoryEntiresPerSlice
        {
            get { return m_DeleteHistoryEntiresPerSlice.Value; }
            set { m_DeleteHistoryEntiresPerSlice.Value = value; }
        }

        // Zeitstempel der Asynch. Events analysieren um zu eruieren, wieviel power da ist
        public bool MigrateHistoryEnabled
        {
            get { return m_MigrateHistoryEnabled.Value; }
            set { m_MigrateHistoryEnabled.Value = value; }
        }

        // cleanup thread archivierung - anzahl der zu uebernehmenden Datensaetze (bei fehlern klein setzen 10)
        public int MigrateHistorySlice
        {
            get { return m_MigrateHistorySlice.Value; }
            set { m_MigrateHistorySlice.Value = value; }
        }

        public int DBStartupWaitingTime
        {
            get { return m_DBStartupWaitingTime.Value; }
            set { m_DBStartupWaitingTime.Value = value; }
        }

        public string ConnectionString
        {
            get
            {
                // Rebuilt from the current property values on every read, so a setter change
                // appears in the next read. For example, with user "u", password "p", database "n"
                // and server "srv" the result is "Persist Security Info=False;User
                // ID=u;Password=p;Initial Catalog=n;Server=srv". The values are joined as they
                // are, without escaping.
                return "Persist Security Info=False;" +
                       "User ID=" + DBUser + ";" +
                       "Password=" + DBPwd + ";" +
                       "Initial Catalog=" + DBName + ";" +
                       "Server=" + SQLServerInstance;
            }
        }

        // bei starten des ctiservers wird scheduler aktiviert
        public bool SchedulerActivateAtStartup
        {
            get { return m_SchedulerActivateAtStartup.Value; }
            set { m_SchedulerActivateAtStartup.Value = value; }
        }

        // scheduler logs
        public int SchedulerLogLevel
        {
            get { return m_SchedulerLogLevel.Value; }
            set { m_SchedulerLogLevel.Value = value; }
        }

        // Setup-Screen zum eigenmaechtigen schreiben der ini-file
        public void EditSetup(ISchedulerSetup scheduler, ISMSSetup smsManager)
        {
            // ShowDialog is modal, so EditSetup blocks until the form closes; the scheduler and
            // SMS manager are only handed to the form.
            SetupForm setup = new SetupForm(scheduler, smsManager);
            setup.ShowDialog();
        }

        // Enables to check the database connection at the startup of the ctiserver
        public bool CheckDBConnection()
        {
            // Wait for the database to start up
            System.Threading.Thread.Sleep(DBStartupWaitingTime * 1000);

            // Check DSN/ADO.NET connection
            try
            {
                // Runs after the sleep above, whose length is DBStartupWaitingTime times 1000
                // milliseconds, so a setting of 5 waits 5000 ms. The sleep is outside the try, so
                // anything it throws is not handled here. Both helpers use the same user and
                // password, but the ADO.NET check is aimed by server instance and database name
                // while the ODBC check is aimed by DSN.
                Guid adoID = DBConfigHelper.CheckADOConnection(SQLServerInstance, DBName, DBUser, DBPwd);
                Guid dsnID = DBConfigHelper.CheckODBCConnection(DBDSN, DBUser, DBPwd);
                // Each helper returns a Guid for the database it reached; different Guids mean the
                // two connection settings point at different databases, which is treated like a
                // failed connection.
                if (adoID != dsnID)
                {
                    // Thrown only so that the catch below handles a database mismatch the same way
                    // as a connection error.
                    throw new Exception("Databases are different");
                }
            }
            catch (Exception)
            {
                // Reached for any exception from either helper or from the mismatch check. The
                // dialog is shown once, and the checks are not run again afterwards.
                DBConnectionForm dlgDBConnection = new DBConnectionForm();
                if (dlgDBConnection.ShowDialog() == DialogResult.Cancel)
                {
                    // Cancel is the only dialog result that reports failure to the caller.
                    return false;
                }

            }

            // Reached either when both checks agree or when the dialog closes with any result
            // other than Cancel.
            return true;    
        }

        // -------------------------------
        // Mobile-Security Setup Parameter

        public string MobSecCallbackPhoneNumber
        {
            get { return m_MobSecCallbackPhoneNumber.Value; }
            set { m_MobSecCallbackPhoneNumber.Value = value; }
        }

        public bool MobSecLoggingEnabled
        {
            get { return m_MobSecLoggingEnabled.Value; }
            set { m_MobSecLoggingEnabled.Value = value; }
        }

        public int MobSecVoiceConnectionTimeout
        {
            get { return m_MobSecVoiceConnectionTimeout.Value; }
            set { m_MobSecVoiceConnectionTimeout.Value = value; }
        }

        //*************************************************************************
        // Handling SMS
        //*************************************************************************

        //-------------------------------
        public bool SMSIsIPModem
        {
            get { return m_SMSIsIPModem.Value; }
            set { m_SMSIsIPModem.Value = value; }
        }

        public string SMSRS232Port
        {
            get { return m_SMSRS232Port.Value; }
            set { m_SMSRS232Port.Value = value; }
        }

        public string SMSModemIPAddress
        {
            get { return m_SMSModemIPAddress.Value; }
            set { m_SMSModemIPAddress.Value = value; }
        }

        public int SMSModemIPPort
        {
            get { return m_SMSModemIPPort.Value; }
            set { m_SMSModemIPPort.Value = value; }
        }


        public bool SMSEnabled
        {
            get { return m_SMSEnabled.Value; }
            set { m_SMSEnabled.Value = value; }
        }

        public bool SMSLoggingEnabled
        {
            get { return m_SMSLoggingEnabled.Value; }
            set { m_SMSLoggingEnabled.Value = value; }
        }

        public string SMSCountryCode
        {
            get { return m_SMSCountryCode.Value; }
            set { m_SMSCountryCode.Value = value; }
        }
    }
}
