/*
 * Static lookups and writes against the CTI SQL Server database, each opening and disposing its
 * own SqlConnection built from CTIConfiguration.Instance.ConnectionString. Phone numbers are
 * reduced to digits by GetDBFormattedCLI before being compared with CLITranslator.CLI. Subscriber
 * searches run in two steps: matching CLITranslator rows give IDs, which are then looked up in
 * SubscriberCore phone columns or SubscriberAdditionalData, keeping rows whose Change is 'I'. Most
 * methods catch every exception, log it through Trace and return a default such as an empty list,
 * an empty string or false. IsSECForwarded and GetSECLabel return defaults without logging, and
 * GetGSMPhoneNumberInDevice lets errors propagate to its caller.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient; //used for database management
using CTIServerConfig;
using System.Globalization; //used for number conversion
using RALVONOCore.Enums;

namespace RALVONOCore.DB
{
    /// <summary>
    /// Holds no fields, so calls share nothing but the configuration singleton and the database
    /// itself.
    /// </summary>
    public static class RalvonoDB
    {
        /// <summary>
        /// Retrieve the GUIDs of subscribers potentially concerned by a mobsec event on a phone number
        /// </summary>
        /// <param name="CLI">digit characters of the a phone number</param>
        /// <returns>list of GUID</returns>
        public static List<Guid> GetMobSecRelatedSubscribers(string CLI)
        {
            // The list stays empty when the number matches nothing or the first query fails. If a
            // later query fails, the IDs added before the failure are still returned, because the
            // catch only logs.
            List<Guid> res = new List<Guid>();

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    //retrieve GUID in CLITranslator
                    SqlCommand cmd1 = new SqlCommand("SELECT * FROM [dbo].[CLITranslator] WHERE Origin = 1 AND CLI = @cli", conn);
                    // The comparison is exact on the digit string, so '+41 79-123' is searched as
                    // '4179123' and matches only rows stored in that same form.
                    cmd1.Parameters.AddWithValue("@cli", GetDBFormattedCLI(CLI));
                    SqlDataReader rd1 = cmd1.ExecuteReader();
                    List<Guid> cliIDs = new List<Guid>();
                    while (rd1.Read())
                    {
                        // A NULL ID would make the cast from SqlGuid throw, which ends the whole
                        // lookup in the catch.
                        cliIDs.Add((Guid)rd1.GetSqlGuid(rd1.GetOrdinal("ID")));
                    }
                    // The reader must be closed before cmd2 runs on the same connection. Unless
                    // the connection string enables MARS, SqlClient allows only one open reader
                    // per connection.
                    rd1.Close();

                    //retrieve subscribers 
                    foreach (Guid cliId in cliIDs)
                    {
                        // Only Phone3 is checked here, unlike GetRelatedSubscribers, which accepts
                        // a match in any of the three phone columns.
                        SqlCommand cmd2 = new SqlCommand("SELECT ID FROM [dbo].[SubscriberCore] WHERE (Phone3 = @cliId) AND Change = 'I'", conn);
                        cmd2.Parameters.AddWithValue("@cliId", cliId);
                        // ExecuteScalar returns the first row's ID only, so each CLITranslator ID
                        // contributes at most one subscriber. It returns null when no row matches,
                        // which the 'is Guid' test skips. A subscriber reached through two
                        // CLITranslator rows appears twice in the result.
                        object scalar = cmd2.ExecuteScalar();
                        if (scalar is Guid)
                            res.Add((Guid)scalar);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        /// <summary>
        /// Retrieve the GUIDs of subscribers potentially concerned by an event on a phone number
        /// </summary>
        /// <param name="CLI">digit characters of the a phone number</param>
        /// <returns>list of GUID</returns>
        public static List<Guid> GetRelatedSubscribers(string CLI)
        {
            List<Guid> res = new List<Guid>();

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    //retrieve GUID in CLITranslator
                    SqlCommand cmd1 = new SqlCommand("SELECT * FROM [dbo].[CLITranslator] WHERE Origin = 1 AND CLI = @cli", conn);
                    // Same two-step search as above, with the same reader-closing order required
                    // before the per-ID queries.
                    cmd1.Parameters.AddWithValue("@cli", GetDBFormattedCLI(CLI));
                    SqlDataReader rd1 = cmd1.ExecuteReader();
                    List<Guid> cliIDs = new List<Guid>();
                    while (rd1.Read())
                    {
                        cliIDs.Add((Guid)rd1.GetSqlGuid(rd1.GetOrdinal("ID")));
                    }
                    rd1.Close();

                    //retrieve subscribers 
                    foreach (Guid cliId in cliIDs)
                    {
                        // The number counts if it is stored in any of Phone1, Phone2 or Phone3.
                        SqlCommand cmd2 = new SqlCommand("SELECT ID FROM [dbo].[SubscriberCore] WHERE (Phone1 = @cliId OR Phone2 = @cliId OR Phone3 = @cliId) AND Change = 'I'", conn);
                        cmd2.Parameters.AddWithValue("@cliId", cliId);
                        object scalar = cmd2.ExecuteScalar();
                        if (scalar is Guid)
                            res.Add((Guid)scalar);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        /// <summary>
        /// Retrieve the GUIDs of subscribers related as emergency contact
        /// </summary>
        /// <param name="CLI">digit characters of the a phone number</param>
        /// <returns>list of GUID</returns>
        public static List<Guid> GetSubscribersRelatedToEmergencyContact(string CLI)
        {
            List<Guid> res = new List<Guid>();

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    //retrieve GUID in CLITranslator
                    SqlCommand cmd1 = new SqlCommand("SELECT * FROM [dbo].[CLITranslator] WHERE Origin = 2 AND CLI = @cli", conn);
                    // Origin 2 rows are selected here, while the two methods above use Origin 1.
                    cmd1.Parameters.AddWithValue("@cli", GetDBFormattedCLI(CLI));
                    SqlDataReader rd1 = cmd1.ExecuteReader();
                    List<Guid> cliIDs = new List<Guid>();
                    while (rd1.Read())
                    {
                        cliIDs.Add((Guid)rd1.GetSqlGuid(rd1.GetOrdinal("ID")));
                    }
                    rd1.Close();

                    //retrieve subscribers 
                    foreach (Guid cliId in cliIDs)
                    {
                        SqlCommand cmd2 = new SqlCommand("SELECT ID FROM [dbo].[SubscriberAdditionalData] WHERE Content = @content AND Change = 'I'", conn);
                        // The content is compared as a braced upper-case GUID string, for example
                        // '{0F8FAD5B-D9CB-469F-A165-70867728950E}', so rows stored in another
                        // casing or without braces do not match.
                        cmd2.Parameters.AddWithValue("@content", "{" + cliId.ToString().ToUpper() + "}");
                        object scalar = cmd2.ExecuteScalar();
                        // Adds the ID column of the first matching SubscriberAdditionalData row.
                        if (scalar is Guid)
                            res.Add((Guid)scalar);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        /// <summary>
        /// Stores a position keyed by the phone number in the CLI column. By default the newest 24
        /// positions are kept per number.
        /// </summary>
        public static void StoreGPSInfoFromCli(string cli, string latitude, string longitude, float speed, DateTime fixTime, string batteryLevel, string beaconLocationInfo, uint PositionCountToKeep = 24)
        {
            StoreGPSInfo("CLI", cli, latitude, longitude, speed, fixTime, batteryLevel, beaconLocationInfo, PositionCountToKeep);
        }

        /// <summary>
        /// Stores a position keyed by the local device ID in the LocalDeviceIDNumber column, with
        /// the same 24-position default.
        /// </summary>
        public static void StoreGPSInfoFromLocalDeviceId(string localDeviceIDNumber, string latitude, string longitude, float speed, DateTime fixTime, string batteryLevel,string beaconLocationInfo, uint PositionCountToKeep = 24)
        {
            StoreGPSInfo("LocalDeviceIDNumber", localDeviceIDNumber, latitude, longitude, speed, fixTime, batteryLevel, beaconLocationInfo, PositionCountToKeep);
        }

        /// <summary>
        /// The key is inserted into the SQL text as a column name, because column names cannot be
        /// parameters. The two wrappers above pass only the fixed names 'CLI' and
        /// 'LocalDeviceIDNumber'.
        /// </summary>
        static void StoreGPSInfo(string key, string value, string latitude, string longitude, float speed, DateTime fixTime, string batteryLevel,string beaconLocationInfo, uint PositionCountToKeep)
        {
            try
            {
                object sqdate = DBNull.Value;
                // A fixTime of DateTime.MinValue, the default value, is stored as NULL.
                if (fixTime > DateTime.MinValue)
                {
                    // The unseparated 'yyyyMMdd HH:mm:ss' text is read by SQL Server in the same
                    // way whatever its language setting.
                    sqdate = fixTime.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);
                }

                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    // A single batch inserts the new row, stamped with the server's GETDATE(), and
                    // then deletes every row for the same key value except the newest
                    // PositionCountToKeep by LastGPSReceivedTime. With the default of 24, the 25th
                    // insert for a number removes that number's oldest row.
                    SqlCommand cmd = new SqlCommand(
                        "INSERT INTO MobSecLocationData (" + key + ", Latitude, Longitude, LastGPSFixTime, LastGPSReceivedTime, Speed, BatteryLevel, BeaconLocation) VALUES ("
                        + "@value, @latitude, @longitude, @fixTime, GETDATE(), @speed, @batteryLevel, @beaconLocationInfo) \n"
                        + "DELETE [MobSecLocationData] WHERE LastGPSReceivedTime NOT IN (SELECT TOP (@positionCountToKeep) LastGPSReceivedTime FROM [MobSecLocationData] WHERE " + key + " = @value ORDER BY LastGPSReceivedTime DESC) AND " + key + " = @value\n", conn);
                    // Null strings are sent as empty strings rather than NULL.
                    cmd.Parameters.AddWithValue("@value", value ?? string.Empty);
                    cmd.Parameters.AddWithValue("@latitude", latitude ?? string.Empty);
                    cmd.Parameters.AddWithValue("@longitude", longitude ?? string.Empty);
                    cmd.Parameters.AddWithValue("@fixTime", sqdate);
                    cmd.Parameters.AddWithValue("@speed", speed);
                    cmd.Parameters.AddWithValue("@batteryLevel", batteryLevel ?? string.Empty);
                    cmd.Parameters.AddWithValue("@beaconLocationInfo", beaconLocationInfo ?? string.Empty);
                    // The value is widened to long so that the TOP parameter goes out as a 64-bit
                    // integer.
                    cmd.Parameters.AddWithValue("@positionCountToKeep", (long)PositionCountToKeep);
                    // ExecuteScalar is used only to run the batch; its result is discarded.
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Retrieve the digit formatted for database checking with SIP trunks from the CLI
        /// </summary>
        /// <param name="CLI">CLI.ToString</param>
        /// <returns>digit only formatted phone number</returns>
        public static string GetDBFormattedCliForSipTrunks(string CLI)
        {
            // Unlike GetDBFormattedCLI alone, this keeps the international prefix as '00'. For
            // example, '+41 79' becomes '0041 79' and then '004179', whereas GetDBFormattedCLI
            // gives '4179'. With an IP SMS modem, a number in the configured country comes out in
            // its national form instead.
            CLI = PhoneNumberHelpers.GetUnifiedCliForDb(CLI);
            return GetDBFormattedCLI(CLI);
        }

        /// <summary>
        /// Retrieve the digit formatted for database checking from the CLI
        /// </summary>
        /// <param name="CLI">CLI.ToString</param>
        /// <returns>digit only formatted phone number</returns>
        public static string GetDBFormattedCLI(string CLI)
        {
            StringBuilder sb = new StringBuilder();
            // Keeps only ASCII digits, so '+41 (0)79-123' gives '41079123' and an empty string
            // gives an empty string. A null CLI throws NullReferenceException here.
            foreach (char c in CLI)
            {
                if (c >= '0' && c <= '9')
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Used by Multi IP simulator
        /// </summary>
        /// <param name="callId"></param>
        /// <param name="subscriberId"></param>
        public static void RemoveMultipleIPTestCall(Guid callId, Guid subscriberId)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    // Selects today's LOC_MULTIPLE_LOC events for this subscriber, excluding the
                    // call being kept. CONVERT style 120 yields 'yyyy-mm-dd hh:mi:ss', and
                    // CHAR(10) keeps only the date part compared with @today.
                    SqlCommand cmd = new SqlCommand(
                        "SELECT ID FROM HistoryEvents WHERE CONVERT(CHAR(10), DateTimeStamp, 120) = @today AND RelatedSubscriber = @subscriberId AND EventCode = " + ((int)E_SYSTEM_EVENT_CODE.LOC_MULTIPLE_LOC).ToString() + " AND ID != @callId ",
                        conn);
                    // Today is taken from the local clock of the machine running this code.
                    cmd.Parameters.AddWithValue("@today", DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    cmd.Parameters.AddWithValue("@subscriberId", subscriberId);
                    cmd.Parameters.AddWithValue("@callId", callId);

                    SqlDataReader r = cmd.ExecuteReader();

                    // Returning here avoids building an empty 'IN ()' list, which SQL Server
                    // rejects.
                    if (!r.HasRows)
                    {
                        r.Close();
                        return;
                    }


                    string eventIds = string.Empty;
                    List<SqlParameter> eventIdParameters = new List<SqlParameter>();
                    while (r.Read())
                    {
                        // Both lines read Count before Add, so the name in the list and the
                        // parameter name match. Two rows give '@eventId0,@eventId1,'.
                        eventIds += "@eventId" + eventIdParameters.Count + ",";
                        eventIdParameters.Add(new SqlParameter("@eventId" + eventIdParameters.Count, r.GetSqlGuid(r.GetOrdinal("ID")).Value));
                    }
                    r.Close();

                    // After trimming and wrapping, two rows become '(@eventId0,@eventId1)'.
                    eventIds = eventIds.TrimEnd(',', ' ');
                    eventIds = "(" + eventIds + ")";

                    string sqlcmd = string.Empty;

                    // The same parameter list is reused by all five DELETE statements, which run
                    // together as one batch on a single command.
                    sqlcmd += "DELETE FROM [HistoryEvents] WHERE ID IN " + eventIds + "\r\n";
                    sqlcmd += "DELETE FROM [HistoryDetails] WHERE ID IN " + eventIds + "\r\n";
                    sqlcmd += "DELETE FROM [HistoryDetailsCallPayload] WHERE HDCP_HD_ID IN " + eventIds + "\r\n";
                    sqlcmd += "DELETE FROM [HistoryDetailsActions] WHERE HDA_HE_ID IN " + eventIds + "\r\n";
                    sqlcmd += "DELETE FROM [HistoryDetailsReasons] WHERE HDR_HE_ID IN " + eventIds + "\r\n";

                    cmd = new SqlCommand(sqlcmd, conn);
                    cmd.Parameters.AddRange(eventIdParameters.ToArray());
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Check the configuration of a SPE in order to know whether it has to be forwarded or not
        /// </summary>
        /// <param name="eventCode">E_SYSTEM_EVENT_CODE</param>
        /// <returns>true if the event has to be forwarded</returns>
        public static bool IsSECForwarded(E_SYSTEM_EVENT_CODE eventCode)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    //Check that forwarding is enabled
                    SqlCommand cmd = new SqlCommand(
                        "SELECT IsActive FROM CallForwarding",
                        conn);
                    // Reads the first row of CallForwarding. With no row, ExecuteScalar returns
                    // null, ToString throws, and the catch returns false.
                    string isForwardingEnabled = cmd.ExecuteScalar().ToString();
                    // Only the text 'FALSE', in any casing, stops here; any other value goes on to
                    // the per-event check.
                    if (isForwardingEnabled.ToUpper() == "FALSE")
                        return false;

                    //Check properties of the SEC
                    cmd = new SqlCommand(
                        "SELECT Forward FROM SystemEventLabelsProperties WHERE EventCode = " + (int)eventCode,
                        conn);
                    // The event is forwarded only when its Forward value reads 'TRUE' in any
                    // casing; a missing row ends in the catch.
                    string isForwardable = cmd.ExecuteScalar().ToString();
                    if (isForwardable.ToUpper() == "TRUE")
                        return true;
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a missing row, means not forwarded and is not logged.
                return false;
            }
        }

        /// <summary>
        /// Retrieve the label of an SEC in the MSR database
        /// </summary>
        /// <param name="eventCode">E_SYSTEM_EVENT_CODE</param>
        /// <param name="languageCode">RALVONOEnums.LanguageEnum</param>
        /// <returns>label</returns>
        public static string GetSECLabel(E_SYSTEM_EVENT_CODE eventCode, RALVONOEnums.LanguageEnum languageCode)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    string label = string.Empty;
                    // Both filters are the integer values of the enums; see
                    // RALVONOEnums.LanguageEnum for the language codes.
                    SqlCommand cmd = new SqlCommand(
                        "SELECT [Label] FROM [dbo].[SystemEventLabels] WHERE [EventCode] = " + (int)eventCode + " AND [LanguageCode] = " + (int)languageCode,
                        conn);
                    SqlDataReader r = cmd.ExecuteReader();

                    // Takes the first matching label; with no row the result is an empty string.
                    if (r.HasRows)
                    { r.Read(); label = (string)r[0]; }
                    r.Close();
                    conn.Close();
                    return label;
                }
            }
            catch
            {
                // On any failure, such as a NULL label that cannot be cast to string, the enum
                // member's name is returned instead, for example 'SEC_MOBSEC'.
                return eventCode.ToString("G");
            }
        }

        /// <summary>
        /// Store the content of the SMS in the MSR database and link it to the related history event
        /// </summary>
        /// <param name="eventID">Guid</param>
        /// <param name="smsContent">content of the message</param>
        public static void StoreSMSContent(Guid eventID, string smsContent)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    SqlParameter smsContentParameter = new SqlParameter();
                    smsContentParameter.ParameterName = "@smsContent";
                    smsContentParameter.Value = smsContent;

                    // The event ID is written into the SQL text as a quoted GUID literal, while
                    // the message text goes in as a parameter.
                    SqlCommand cmd = new SqlCommand(
                        "INSERT INTO SMSContent (EventID, SMS) VALUES ('"
                        + eventID + "', @smsContent) \n", conn);

                    cmd.Parameters.Add(smsContentParameter);
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
        }

        public static void ClearSMSContentTable()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    // Removes every stored SMS text, whatever event it belongs to.
                    SqlCommand cmd = new SqlCommand("DELETE FROM [dbo].[SMSContent]", conn);
                    cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
        }

        public static string GetMobSecDriverNameForSubscriber(Guid subscriberID)
        {
            string res = String.Empty;

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(
                        "SELECT  [MobSecDeviceDriver] FROM [SubscriberCore] WHERE ID=@subscriberID",
                        conn);
                    cmd.Parameters.AddWithValue("@subscriberID", subscriberID);

                    // With no matching subscriber, ExecuteScalar returns null and ToString throws,
                    // which is logged and leaves an empty string. A NULL driver column gives an
                    // empty string through DBNull.ToString.
                    res = cmd.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        /// <summary>
        /// get the activation state a driver identified by its name
        /// </summary>
        /// <param name="driverName">driver name</param>
        /// <returns>true if the driver is enabled</returns>
        public static bool IsMobsecDriverActivated(string driverName)
        {
            bool res = false;
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(
                        "SELECT [MetaContent] FROM [SystemMetaInfo] WHERE MetaName=@driverName",
                        conn);
                    cmd.Parameters.AddWithValue("@driverName", driverName ?? string.Empty);

                    object sqlRes = cmd.ExecuteScalar();
                    // A missing row gives null, which passes this test and then throws at
                    // ToString; that failure is logged and leaves the result false.
                    if (sqlRes != DBNull.Value)
                    {
                        // Only the text 'TRUE', in any casing, counts as activated.
                        res = (sqlRes.ToString().ToUpper() == "TRUE");
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        public static string GetMobSecDevicePhoneNumber(Guid subscriberGUID)
        {
            string res = string.Empty;

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    // Follows the subscriber's Phone3 link to the CLITranslator number. When
                    // nothing matches, the null scalar throws at ToString and an empty string is
                    // returned.
                    SqlCommand cmd = new SqlCommand(
                        "SELECT CLI FROM CLITranslator INNER JOIN SubscriberCore ON SubscriberCore.Phone3 = CLITranslator.ID WHERE SubscriberCore.ID = @subscriberGUID",
                        conn);
                    cmd.Parameters.AddWithValue("@subscriberGUID", subscriberGUID);

                    res = cmd.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        public static string GetPhoneNumberFromCLITranslatorId(Guid cliTranslatorId)
        {
            string res = string.Empty;

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(
                        "SELECT CLI FROM CLITranslator WHERE CLITranslator.ID = @cliTranslatorId",
                        conn);
                    cmd.Parameters.AddWithValue("@cliTranslatorId", cliTranslatorId);

                    // An unknown ID throws at ToString on the null scalar, which is logged and
                    // yields an empty string.
                    res = cmd.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }


        public static string GetSubscriberFromCLITranslatorId(Guid cliTranslatorId)
        {
            string res = string.Empty;

            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();

                    SqlCommand cmd = new SqlCommand(
                        "SELECT ID FROM SubscriberCore WHERE (Phone1 = @cliTranslatorId OR Phone2 = @cliTranslatorId OR Phone3 = @cliTranslatorId) AND Change = 'I'",
                        conn);
                    cmd.Parameters.AddWithValue("@cliTranslatorId", cliTranslatorId);

                    // Returns the first matching subscriber's ID when the number sits in any of
                    // the three phone columns. When nothing matches, the result is an empty string
                    // after the logged exception.
                    res = cmd.ExecuteScalar().ToString();//return GUID of the subscriber
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return res;
        }

        /// <summary>
        /// retrieve the VPD id of a subscriber based on its GUID
        /// </summary>
        /// <param name="subscriberID">subscriber GUID as string</param>
        /// <returns>VPDID as string, string.Empty if not found</returns>
        public static string GetSubscriberVPDIDFromSubscriberId(string subscriberID)
        {
            string res = String.Empty;
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(
                        "SELECT VPDID FROM SubscriberCore WHERE ID = @subscriberID AND Change = 'I'",
                        conn);
                    cmd.Parameters.AddWithValue("@subscriberID", subscriberID ?? string.Empty);
                    object queryRes = cmd.ExecuteScalar();
                    // The null check covers a missing row; a NULL VPDID gives an empty string
                    // through DBNull.ToString.
                    if (queryRes != null)
                        res = queryRes.ToString();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
            return res;
        }


        /// <summary>
        /// retrieve the display name ("Name, FirstName") of a subscriber based on its GUID
        /// </summary>
        /// <param name="subscriberID">subscriber GUID</param>
        /// <returns>name as string, string.Empty if not found</returns>
        public static string GetSubscribeHistoryName(Guid subscriberID)
        {
            string res = String.Empty;
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(
                        "SELECT Name, FirstName FROM SubscriberCore WHERE ID = @subscriberID AND Change = 'I'",
                        conn);
                    cmd.Parameters.AddWithValue("@subscriberID", subscriberID);
                    SqlDataReader queryRes = cmd.ExecuteReader();
                    if (queryRes.Read())
                    {
                        // GetString throws on a NULL column, which is logged and leaves the result
                        // empty, because nothing has been appended yet.
                        string surname = queryRes.GetString(queryRes.GetOrdinal("Name"));
                        string firstname = queryRes.GetString(queryRes.GetOrdinal("FirstName"));

                        // Name 'N' with FirstName 'F' gives 'N, F', and Name 'N' with an empty
                        // first name gives 'N'.
                        if (!string.IsNullOrEmpty(surname))
                            res += surname;

                        if (!string.IsNullOrEmpty(firstname))
                            res += ", " + firstname;
                    }
                    queryRes.Close();
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }
            return res;
        }

        public static bool IsMobSecNumber(Guid cliTranslatorId)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand(
                        "SELECT ID FROM SubscriberCore WHERE Phone3 = @cliTranslatorId",
                        conn);
                    cmd.Parameters.AddWithValue("@cliTranslatorId", cliTranslatorId);
                    object queryRes = cmd.ExecuteScalar();
                    // True when any SubscriberCore row links this number through Phone3, whatever
                    // its Change value.
                    return queryRes != DBNull.Value && queryRes != null;
                }
            }
            catch (Exception ex)
            {
                Trace.Instance.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Unlike the other methods, this one has no catch. Connection errors, a missing or
        /// duplicate row in either query, and a NULL GSMPhoneNumber all reach the caller as
        /// exceptions.
        /// </summary>
        public static string GetGSMPhoneNumberInDevice(string idNumberDevice)
        {
            string phoneNumber = string.Empty;

            using (SqlConnection conn = new SqlConnection(CTIConfiguration.Instance.ConnectionString))
            {
                conn.Open();
                string query = string.Empty;

                Guid GSMPhoneNumber;
                query = @" SELECT [GSMPhoneNumber] FROM [LocalDeviceCore] WHERE [IDNumber] = @id AND change = 'I' ";
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", idNumberDevice);
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        // Exactly one active device row is required: none throws before the cast,
                        // and a second row throws after it.
                        if (!rdr.Read())
                        {
                            throw new InvalidOperationException("No records were returned.");
                        }

                        // A NULL column cannot be unboxed to Guid and throws InvalidCastException.
                        GSMPhoneNumber = (Guid)rdr["GSMPhoneNumber"];

                        if (rdr.Read())
                        {
                            throw new InvalidOperationException("Multiple records were returned.");
                        }
                        rdr.Close();
                    }
                }

                query = @" SELECT [CLI] FROM [CLITranslator] WHERE [ID] = @id";
                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", GSMPhoneNumber);
                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        int nameIndex = rdr.GetOrdinal("CLI");

                        if (!rdr.Read())
                        {
                            throw new InvalidOperationException("No records were returned.");
                        }

                        // Every '+' in the stored number becomes '00', not only a leading one, so
                        // '+4179' gives '004179'.
                        phoneNumber = rdr.GetString(nameIndex).Replace("+", "00");

                        if (rdr.Read())
                        {
                            throw new InvalidOperationException("Multiple records were returned.");
                        }
                        rdr.Close();
                    }
                }
                conn.Close();
            }

            return phoneNumber;
        }
    }
}
