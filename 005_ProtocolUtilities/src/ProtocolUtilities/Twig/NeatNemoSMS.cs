/*
 * Parses underscore-separated Twig-style SMS messages into a system event, behavior type,
 * speak-listen flag, battery text, GPS data and an optional reply. The constructor runs ParseSMS
 * once. It picks a branch by a four-character prefix starting with '!' or 'E', then reads fixed
 * field positions: battery at 3, latitude and longitude at 6 and 7, date and time at 8 and 9,
 * speed at 10, and for info messages a code at 12. For emergency messages the event comes from
 * ExtractEventCode, which reads the second-to-last field.
 */
using ProtocolUtilities.common;
using System;
using System.Globalization;
using System.Linq;
using RALVONOCore;

namespace ProtocolUtilities.Twig
{
    public class NeatNemoSMS : ISMSProtocol
    {
        /// <summary>
        /// Remains Unknown for cradle messages, which assign nothing, and with the parameterless
        /// constructor.
        /// </summary>
        private E_SYSTEM_EVENT_CODE m_eventCode = E_SYSTEM_EVENT_CODE.Unknown;
        private string m_smsContent;
        private GPSData m_gpsData;
        private DateTime m_smsDateTime;
        /// <summary>
        /// Keeps its default of true for cradle messages, because that branch sets nothing.
        /// </summary>
        private bool m_isWithSpeakListen = true;
        private E_SMS_BEHAVIOR_TYPE m_smsBehaviorType;
        private string m_locationInformation = string.Empty;
        private string m_batteryLevel = string.Empty;
        /// <summary>
        /// Only emergency messages set a reply ("?EMG"); every other branch leaves this empty.
        /// </summary>
        private string m_smsResponse = string.Empty;
        /// <summary>
        /// Skips parsing, so every getter returns its field initializer.
        /// </summary>
        public NeatNemoSMS()
        {
        }

        /// <summary>
        /// Throws out of the constructor for a null smsContent, an unrecognized prefix, or a field
        /// list too short for the indices read outside a try.
        /// </summary>
        public NeatNemoSMS(string smsContent, DateTime smsDateTime)
        {
            m_smsContent = smsContent;
            m_smsDateTime = smsDateTime;

            ParseSMS();
        }

        /// <summary>
        /// The split happens before the prefix tests, so all branches share one field array. Reads
        /// of fields 3 and 12 are outside any try and throw IndexOutOfRangeException when the
        /// message has too few fields.
        /// </summary>
        private void ParseSMS()
        {
            //See Twig_Protocol description documents
            string[] smsFields = m_smsContent.Split('_');



            //SOS Button
            if (m_smsContent.StartsWith("!EMG") || m_smsContent.StartsWith("EEMG"))
            {
                m_isWithSpeakListen = true;
                // ExtractEventCode runs before field 3 is read, so even a one-field message gets
                // an event code before the battery read throws.
                m_eventCode = ExtractEventCode(smsFields);
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                m_smsResponse = "?EMG";
                // Removes the percent sign, then leading zeros: "085%" gives "85", "100%" stays
                // "100", and "000%" becomes an empty string.
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
                // GPS parsing failures are swallowed inside the helper, so the event is still
                // reported.
                ExtractGPSDataFromSMS(smsFields);
            }
            //Assistance button
            else if (m_smsContent.StartsWith("!ASS") || m_smsContent.StartsWith("EASS"))
            {
                m_isWithSpeakListen = true;
                m_eventCode = E_SYSTEM_EVENT_CODE.PressedMiddleButtonsAssistanceButton;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
                ExtractGPSDataFromSMS(smsFields);
            }
            else if (m_smsContent.StartsWith("!LOC") || m_smsContent.StartsWith("ELOC"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.GpsLocation;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.GPS_COORDINATES_ONLY;
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
                ExtractGPSDataFromSMS(smsFields);
            }
            //Cradle
            else if (m_smsContent.StartsWith("!CIN") || m_smsContent.StartsWith("ECIN")
                  || m_smsContent.StartsWith("!CND") || m_smsContent.StartsWith("ECND"))
            {
                //Ignore: don't do anything and don't output anything to UI
            }
            else if (m_smsContent.StartsWith("!INF") || m_smsContent.StartsWith("EINF"))
            {
                // The event code is chosen afterwards from field 12; codes not listed map to
                // PARSE.
                m_isWithSpeakListen = false;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
                ExtractGPSDataFromSMS(smsFields);

                // This is an exact, zero-padded string comparison, so "1" or "0013" falls to the
                // default.
                switch (smsFields[12])
                {
                    case "001":
                        m_eventCode = E_SYSTEM_EVENT_CODE.AdministratorBattery;
                        break;
                    case "002":
                        m_eventCode = E_SYSTEM_EVENT_CODE.InitialisedDevice;
                        break;
                    case "003":
                        m_eventCode = E_SYSTEM_EVENT_CODE.CallUs;
                        break;
                    case "007":
                        m_eventCode = E_SYSTEM_EVENT_CODE.GpsOff;
                        break;
                    case "008":
                        m_eventCode = E_SYSTEM_EVENT_CODE.GpsOn;
                        break;
                    case "012":
                        m_eventCode = E_SYSTEM_EVENT_CODE.AdditionalNumbersChanged;
                        break;
                    case "013":
                        m_eventCode = E_SYSTEM_EVENT_CODE.PressedCentralCenterButton;
                        break;

                    default:
                        m_eventCode = E_SYSTEM_EVENT_CODE.PARSE;
                        break;
                }
            }
            else
            {
                throw new Exception("SMS content is not recognized as Twig SMS protocol.");
            }
        }

        /// <summary>
        /// Reads the second-to-last field, trimmed; for example "..._02_X" gives "02" and therefore
        /// Sos. Codes 10, 11, 31, 50 and 51 map to PARSE. Unknown codes, and single-field arrays
        /// whose index -1 throws into the catch, yield Sos.
        /// </summary>
        private E_SYSTEM_EVENT_CODE ExtractEventCode(string[] smsProtocolFields)
        {

            try
            {
                //EMG signal type
                switch (smsProtocolFields[smsProtocolFields.Length - 2].Trim())
                {
                    //01=SOS release request
                    case "01":
                        return E_SYSTEM_EVENT_CODE.SOSReply;
                    //02=SOS
                    case "02":
                        return E_SYSTEM_EVENT_CODE.Sos;
                    //04=SOS abort request
                    case "04":
                        return E_SYSTEM_EVENT_CODE.TWIG_EVENT_SOS_BUTTON_HALT;
                    //05=Low battery level
                    case "05":
                        return E_SYSTEM_EVENT_CODE.LOW_BATTERY;
                    //06=Not in coverage
                    case "06":
                        return E_SYSTEM_EVENT_CODE.NOT_IN_COVERAGE;
                    //07=Battery Recharged
                    case "07":
                        return E_SYSTEM_EVENT_CODE.BATTERY_RECHARGED;
                    //10=GPS signal lost
                    case "10":
                        return E_SYSTEM_EVENT_CODE.PARSE;
                    //11=GPS Position timeout
                    case "11":
                        return E_SYSTEM_EVENT_CODE.PARSE;
                    //12=Device Restart
                    case "12":
                        return E_SYSTEM_EVENT_CODE.DEVICE_RESTART;
                    //13=Reset settings for authorized person
                    case "13":
                        return E_SYSTEM_EVENT_CODE.TWIG_EVENT_RESET_SETTINGS_FOR_AUTHORISED_PERSONS;
                    //18=Low battery 50%
                    case "18":
                        return E_SYSTEM_EVENT_CODE.TWIG_EVENT_LOW_BATTERY_HALF_POWER;
                    //19=Low battery 20%
                    case "19":
                        return E_SYSTEM_EVENT_CODE.LOW_BATTERY;
                    //25=Accept(?) incoming call
                    case "25":
                        return E_SYSTEM_EVENT_CODE.ClearedAdditionalNumbers;
                    //26=Reset via Web interface
                    case "26":
                        return E_SYSTEM_EVENT_CODE.TWIG_EVENT_RESET_VIA_WEBINTERFACE;
                    //27=Power on
                    case "27":
                        return E_SYSTEM_EVENT_CODE.POWER_ON;
                    //30=Low battery shutdown
                    case "30":
                        return E_SYSTEM_EVENT_CODE.TWIG_EVENT_LOW_BATTERY_SHUTDOWN;
                    //31=Starting Shutdown
                    case "31":
                        return E_SYSTEM_EVENT_CODE.PARSE;
                    //34=Standard configuration
                    case "34":
                        return E_SYSTEM_EVENT_CODE.STANDARD_CONFIGURATION;
                    //35=GPS location
                    case "35":
                        return E_SYSTEM_EVENT_CODE.GpsLocation;
                    //44=Cradle on
                    case "44":
                        return E_SYSTEM_EVENT_CODE.CRADLE_ON;
                    //45=Cradle off
                    case "45":
                        return E_SYSTEM_EVENT_CODE.CRADLE_OFF;
                    //46=GSM Coverage
                    case "46":
                        return E_SYSTEM_EVENT_CODE.GSM_COVERAGE;
                    //47=RF field on
                    case "47":
                        return E_SYSTEM_EVENT_CODE.RF_FIELD_ON;
                    //48=Moving
                    case "48":
                        // Codes 48 and 49 are reported through GpsOff and GpsOn.
                        return E_SYSTEM_EVENT_CODE.GpsOff;
                    //49=Stationary
                    case "49":
                        return E_SYSTEM_EVENT_CODE.GpsOn;
                    //50=Space outside radio
                    case "50":
                        return E_SYSTEM_EVENT_CODE.PARSE;
                    //51=Space within radio range
                    case "51":
                        return E_SYSTEM_EVENT_CODE.PARSE;
                    //52=Assistance button
                    case "52":
                        return E_SYSTEM_EVENT_CODE.PressedMiddleButtonsAssistanceButton;
                    //53=Timer call
                    case "53":
                        return E_SYSTEM_EVENT_CODE.TIMER_CALL;
                    //Default to just SOS event if not found
                    default:
                        return E_SYSTEM_EVENT_CODE.Sos;
                }
            }
            catch (Exception)
            {
                //Default to just SOS event if not found
                return E_SYSTEM_EVENT_CODE.Sos;
            }
        }

        /// <summary>
        /// Extract GPS data (lat, long, speed, time).
        /// </summary>
        /// <param name="smsProtocolFields"></param>
        private void ExtractGPSDataFromSMS(String[] smsProtocolFields)
        {
            // The steps run in order and stop at the first failure, so values set before it stay
            // filled.
            try
            {
                // Created before any parsing, so m_gpsData is non-null even when every later step
                // fails.
                m_gpsData = new GPSData();
                m_gpsData.Latitude = GetCoordinate(smsProtocolFields[6].Trim());
                m_gpsData.Longitude = GetCoordinate(smsProtocolFields[7].Trim());
                // ParseExact yields a value of unspecified kind, which ToLocalTime treats as UTC,
                // so the device time is taken to be UTC.
                m_gpsData.Time = DateTime.ParseExact(smsProtocolFields[8].Trim() + " " + smsProtocolFields[9].Trim(), "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToLocalTime();
                // "15km/h" gives 15; a decimal speed fails int.Parse and leaves Speed unassigned.
                m_gpsData.Speed = int.Parse(smsProtocolFields[10].Replace("km/h", "").Trim());
            }
            catch (Exception) { } //swallow parse exceptions and continue
        }

        /// <summary>
        /// Get co-ordinate from raw sms protocol co-ord stream.
        /// </summary>
        /// <param name="rawCoord"></param>
        /// <returns></returns>
        private string GetCoordinate(string rawCoord)
        {
            double minutes;
            double seconds;
            double degrees;
            // An empty coordinate throws here, and ExtractGPSDataFromSMS catches it.
            char prefix = rawCoord[0];
            // The expected shape is a hemisphere letter followed by degrees.minutes.seconds, with
            // a comma decimal in the seconds; "N51.25.30,5" splits into "51", "25" and "30,5".
            string[] coordParts = rawCoord.Substring(1).Split('.'); //strip N,S,W or E from string and split
            // Degrees and minutes are parsed with the current culture; seconds use the invariant
            // culture after the comma is replaced.
            degrees = double.Parse(coordParts[0]);
            minutes = double.Parse(coordParts[1]);
            seconds = double.Parse(coordParts[2].Replace(',', '.'), CultureInfo.InvariantCulture); //convert to decimal point from German co-ords

            //If S or W then make co-ord a negative
            if (prefix == 'S' || prefix == 'W')
            {
                // All three parts are negated so the weighted sum stays consistently negative; for
                // example "W6.30.0" gives -6 - 30/60 = -6.5.
                degrees = degrees * -1;
                minutes = minutes * -1;
                seconds = seconds * -1;
            }

            // Always uses five decimals with '.' as the separator, whatever the machine culture.
            // The "N51.25.30,5" example gives 51 + 25/60 + 30.5/3600 = 51.4251389, returned as
            // "51.42514".
            return ConvertDegreeAngleToDouble(degrees, minutes, seconds).ToString("0.00000", CultureInfo.InvariantCulture);
        }

        public E_SYSTEM_EVENT_CODE GetSystemEventCode()
        {
            return m_eventCode;
        }

        public bool IsSpeakListen()
        {
            return m_isWithSpeakListen;
        }

        public GPSData GetGPSData()
        {
            return m_gpsData;
        }

        public string GetBatteryLevel()
        {
            return m_batteryLevel;
        }

        public string GetLocationInformation()
        {
            return m_locationInformation;
        }

        public E_SMS_BEHAVIOR_TYPE GetBehaviorType()
        {
            return m_smsBehaviorType;
        }

        public string BuildRequestPositionMessage()
        {
            // Constant request text that does not depend on any parsed message.
            return "?LOC_2";
        }
        
        public string GetSMSResponse()
        {
            return this.m_smsResponse;
        }

        /// <summary>
        /// Both capability flags are false for this protocol.
        /// </summary>
        public bool SupportVolumeUpDown()
        {
            return false;
        }

        public bool DisplayMissingVoiceAfterTimeout()
        {
            return false;
        }
        #region Helper Functions

        /// <summary>
        /// Degrees plus minutes over 60 plus seconds over 3600; callers pass parts that already
        /// carry the sign.
        /// </summary>
        private double ConvertDegreeAngleToDouble(double degrees, double minutes, double seconds)
        {
            return degrees + (minutes / 60) + (seconds / 3600);
        }
        #endregion
    }
}
