/*
 * Exercises CTIConfiguration, the SMSModemConfig tab and DBConfigHelper against the XML file in
 * the test binaries' folder and against database endpoints where nothing answers. The
 * configuration tests go through the shared CTIConfiguration.Instance, so all writes land in the
 * same CTI-Server.xml. The SMS tab test gives the tab a recording ISMSSetup and then checks the
 * stored configuration and how often the tab called back into it.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using CTIServerConfig;
using Xunit;

namespace CarePhone.Tests
{
    public class CTIServerConfigTests
    {
        /// <summary>
        /// Resolved against the application base directory, where the test expects CTIConfiguration
        /// to write, and not against the current directory.
        /// </summary>
        private static string ConfigFile { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CTI-Server.xml"); } }

        [Fact]
        public void ValuesAreWrittenToAndReadFromTheXmlFile()
        {
            CTIConfiguration.Instance.SMSCountryCode = "+41";
            CTIConfiguration.Instance.MobSecVoiceConnectionTimeout = 45;
            // The file is read straight after the two assignments with no save call, so each
            // property setter must already have written the XML.
            string xml = File.ReadAllText(ConfigFile);
            Assert.Contains("<SMS.CountryCode>+41</SMS.CountryCode>", xml);
            Assert.Contains("<MobSec.VoiceConnectionTimeout_s>45</MobSec.VoiceConnectionTimeout_s>", xml);

            // The file is edited outside the configuration. Reading back +33 means the getter
            // reads the file instead of returning the value set earlier, and the untouched timeout
            // must survive the edit.
            File.WriteAllText(ConfigFile, xml.Replace("<SMS.CountryCode>+41<", "<SMS.CountryCode>+33<"));
            Assert.Equal("+33", CTIConfiguration.Instance.SMSCountryCode);
            Assert.Equal(45, CTIConfiguration.Instance.MobSecVoiceConnectionTimeout);
        }

        [Fact]
        public void ConnectionStringNamesTheConfiguredDatabase()
        {
            CTIConfiguration.Instance.SQLServerInstance = "localhost\\SQLEXPRESS";
            CTIConfiguration.Instance.DBName = "RALVONO";
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(CTIConfiguration.Instance.ConnectionString);
            Assert.Equal("localhost\\SQLEXPRESS", builder.DataSource);
            Assert.Equal("RALVONO", builder.InitialCatalog);
            Assert.Equal(CTIConfiguration.Instance.DBUser, builder.UserID);
        }

        private class SMSSetup : ISMSSetup
        {
            /// <summary>
            /// Counts ApplyConfig calls; the tab is expected to call it exactly once per apply.
            /// </summary>
            public int Applied;
            public int SignalLevel { get { return 16; } }
            public ConnectionStatus ConnectionStatus { get { return ConnectionStatus.Connected; } }
            public string GetLastError() { return string.Empty; }
            public void ApplyConfig() { Applied++; }
        }

        [Fact]
        public void SMSModemTabAppliesItsValuesAndTellsTheSMSManager()
        {
            CTIConfiguration.Instance.SMSModemIPPort = 10001;
            SMSSetup sms = new SMSSetup();
            using (SMSModemConfig tab = new SMSModemConfig { SMSSetup = sms })
            {
                ((CheckBox)tab.Controls.Find("cbxSMSSupport", true)[0]).Checked = true;
                tab.Controls.Find("tbxIPAddress", true)[0].Text = "127.0.0.1";
                // This is not a number, so the apply must keep the port set before the test
                // (10001) and write that value back into the text box.
                tab.Controls.Find("tbxPort", true)[0].Text = "not a port";
                tab.Controls.Find("tbxCountryCode", true)[0].Text = "+43";

                tab.ApplyConfig();

                Assert.Equal("10001", tab.Controls.Find("tbxPort", true)[0].Text);
            }
            // These checks run after the using block has disposed the tab, so the applied values
            // must persist past disposal.
            Assert.Equal(1, sms.Applied);
            Assert.True(CTIConfiguration.Instance.SMSEnabled);
            Assert.Equal("127.0.0.1", CTIConfiguration.Instance.SMSModemIPAddress);
            Assert.Equal(10001, CTIConfiguration.Instance.SMSModemIPPort);
            Assert.Equal("+43", CTIConfiguration.Instance.SMSCountryCode);
        }

        [Fact]
        public void DatabaseChecksFailWhenNoServerAnswers()
        {
            // No SQL Server is expected to answer on localhost,1, so each check must raise a
            // SqlException instead of returning a result.
            Assert.ThrowsAny<SqlException>(() => DBConfigHelper.CheckADOConnection("localhost,1", "RALVONO", "user", "pwd"));
            // The one-second connect timeout keeps the failing GetBoolValue call short.
            DBConfigHelper.SQLConnection = "Server=localhost,1;Connect Timeout=1";
            Assert.ThrowsAny<SqlException>(() => DBConfigHelper.GetBoolValue("BRActiveSubscribers"));
            // Any exception is accepted here, because the type of the ODBC failure is not pinned
            // down.
            Assert.ThrowsAny<Exception>(() => DBConfigHelper.CheckODBCConnection("NO-SUCH-DSN", "user", "pwd"));
        }
    }
}
