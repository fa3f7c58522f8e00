/*
 * Parses a text message wrapped in "<Body&>" and "<\Body&>" into one TelralixIPMessage kept by the
 * parser. ParseIPMessage checks and strips the wrapper, then ParseTags walks the text tag by tag.
 * ReadNextTag takes the name up to the next '>', GetTagContent takes the text up to the matching
 * backslash closing tag, and SaveTagContent stores it in the message. A tag whose name starts with
 * '&' adds a new alarm, and later lat, lon, time, sat and spe tags fill the GPS data of the most
 * recent alarm, so tag order in the input matters. The stored message is never reset, so repeated
 * calls add to the same result.
 */
using System;

namespace ProtocolUtilities.Telralix680
{
    public class TelralixIPParser
    {
        public TelralixIPMessage GetTelralixIPMessage()
        {
            return m_telralixIPMessage;
        }

        /// <summary>
        /// Returns false when either wrapper is missing; both wrappers are matched regardless of
        /// case. An exception from tag walking is rethrown with the stripped text, while field
        /// parse errors are swallowed inside SaveTagContent. A null message throws from Trim before
        /// any check.
        /// </summary>
        public bool ParseIPMessage(string message)
        {
            message = message.Trim();
            if (!message.StartsWith("<Body&>", StringComparison.InvariantCultureIgnoreCase) || !message.EndsWith(@"<\Body&>", StringComparison.InvariantCultureIgnoreCase))
            {   //wrong format
                return false;
            }
            try
            {
                // Cuts off the 7-character opening wrapper and the 8-character closing one. For a
                // 20-character message this keeps the 5 characters starting at index 7.
                message = message.Substring(7, message.Length - 7 - 8);
                this.ParseTags(message);
            }
            catch (Exception ex)
            {
                throw new Exception("Error while parsing XML message: \r\n\t" + message + "\n" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Content that itself begins with '&lt;' is walked recursively before the outer tag is
        /// saved with that whole content. The loop stops when ReadNextTag returns an empty name;
        /// that last empty name still reaches SaveTagContent, which ignores it.
        /// </summary>
        private bool ParseTags(string message, int startIndex = 0)
        {
            String currentTag = String.Empty;
            do
            {
                currentTag = ReadNextTag(message, ref startIndex);
                string tagContent = GetTagContent(message, currentTag, ref startIndex);
                if (!String.IsNullOrEmpty(tagContent) && tagContent[0] == '<')
                {
                    int internalIndex = 0;
                    ParseTags(tagContent, internalIndex);
                }
                SaveTagContent(currentTag, tagContent);
            } while (currentTag != String.Empty);
            return true;
        }

        /// <summary>
        /// Assumes message[startIndex] is '&lt;' and returns the text after it up to '&gt;'. For
        /// "&lt;sim&gt;123" read from 0, it returns "sim" and moves startIndex to 5.
        /// </summary>
        private string ReadNextTag(string message, ref int startIndex)
        {
            int index = message.IndexOf('>', startIndex);
            if (index <= 0)
                return string.Empty;
            string tag = message.Substring(startIndex + 1, index - startIndex - 1);
            startIndex = index + 1;
            return tag;
        }

        private string GetTagContent(string message, string currentTag, ref int startIndex)
        {
            // Closing tags use a backslash, as in "<\sim>", and are matched without regard to
            // case.
            string closingTag = @"<\" + currentTag + ">";
            int index = message.IndexOf(closingTag, startIndex, StringComparison.InvariantCultureIgnoreCase);
            // A missing closing tag returns empty content and leaves startIndex where it was.
            if (index <= 0)
                return string.Empty;
            
            string content = message.Substring(startIndex, index - startIndex);
            // Moves past the closing tag, whose length is the name plus 3 for '<', '\' and '>'.
            // For "sim" that is 6 characters past the match.
            startIndex = index + currentTag.Length + 3;
            return content;
        }

        private void SaveTagContent(string tag, string tagContent)
        {
            if (String.IsNullOrEmpty(tag))
                return;
            
            try
            {
                // Alarm content is fixed width: one digit Q, three digits of event code, then two
                // characters of device type. "101305" gives Q 1, EventCode 13 and TypeOfDevice
                // "05"; content shorter than six characters throws and the catch below drops the
                // alarm.
                if (tag[0] == '&')
                {
                    TelralixAlarm alarm = new TelralixAlarm();
                    alarm.Q = int.Parse(tagContent[0].ToString());
                    alarm.EventCode = int.Parse(tagContent.Substring(1, 3));
                    alarm.TypeOfDevice = tagContent.Substring(4, 2);
                    m_telralixIPMessage.Alarms.Add(alarm);
                }
                else
                {
                    switch (tag.ToLower())
                    {
                        case "trx":
                            m_telralixIPMessage.DeviceID = tagContent;
                            break;
                        case "sim":
                            m_telralixIPMessage.SimPhone = tagContent;
                            break;
                        case "bts":
                            m_telralixIPMessage.GSMCellId = tagContent;
                            break;
                        case "lat":
                            // GPS fields go to the last alarm added; with no alarm yet, they are
                            // dropped.
                            if (m_telralixIPMessage.Alarms.Count > 0)
                                m_telralixIPMessage.Alarms[m_telralixIPMessage.Alarms.Count - 1].gpsData.Latitude = tagContent;
                            break;
                        case "lon":
                            if (m_telralixIPMessage.Alarms.Count > 0)
                                m_telralixIPMessage.Alarms[m_telralixIPMessage.Alarms.Count - 1].gpsData.Longitude = tagContent;
                            break;
                        case "time":
                            if (m_telralixIPMessage.Alarms.Count > 0)
                            {
                                // The parsed time has unspecified kind, which ToLocalTime treats
                                // as UTC before converting it to local time.
                                DateTime time = DateTime.ParseExact(tagContent, "yyMMddHHmmss", null);
                                time = time.ToLocalTime();
                                m_telralixIPMessage.Alarms[m_telralixIPMessage.Alarms.Count - 1].gpsData.Time = time;
                            }
                            break;
                        case "sat":
                            if (m_telralixIPMessage.Alarms.Count > 0)
                                m_telralixIPMessage.Alarms[m_telralixIPMessage.Alarms.Count - 1].gpsData.Sat = int.Parse(tagContent);
                            break;
                        case "loc":
                            m_telralixIPMessage.Loc = tagContent;
                            break;
                        case "sw":
                            m_telralixIPMessage.SWVersion = tagContent;
                            break;
                        case "imei":
                            m_telralixIPMessage.IMEI = tagContent;
                            break;
                        case "spe":
                            float fSpeed = 0;
                            // Sets the whole thread's culture to invariant, so '.' is the decimal
                            // separator here and in later culture-sensitive code on this thread. A
                            // failed TryParse leaves the speed at 0.
                            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; 
                            float.TryParse(tagContent,out fSpeed);
                            if (m_telralixIPMessage.Alarms.Count > 0)
                                m_telralixIPMessage.Alarms[m_telralixIPMessage.Alarms.Count - 1].gpsData.Speed = (int)fSpeed;
                            break;
                        case "volt":
                            // Leading zeros are stripped, so "0385" becomes "385" and "000"
                            // becomes an empty string.
                            m_telralixIPMessage.BatteryLevel = tagContent.TrimStart(new char[] { '0' });
                            break;
                    }
                }
            }
            catch (Exception)
            {
                //Exception could occur if the alarm is not GPS
            }
        }

        /// <summary>
        /// Created once per parser and filled by every ParseIPMessage call.
        /// </summary>
        private TelralixIPMessage m_telralixIPMessage = new TelralixIPMessage();
    }
}
