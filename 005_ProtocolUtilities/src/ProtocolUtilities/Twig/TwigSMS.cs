/*
 * Parses underscore-separated Twig SMS messages into a system event, behavior type, speak-listen
 * flag, battery text, GPS data and an optional reply. The constructor runs ParseSMS once, which
 * picks a branch by a prefix starting with '!' or 'E' and reads fixed field indices. Emergency
 * messages always become Sos with the reply "?EMG", while info messages take their event from
 * field 12. ExtractGPSDataFromSMS fills latitude, longitude, time and speed from fields 6 to 10,
 * using GetCoordinate to turn degree-minute-second text into decimal strings.
 */
using System;
using System.Globalization;
using RALVONOCore;
using ProtocolUtilities.common;

namespace ProtocolUtilities.Twig
{
    public class TwigSMS : ISMSProtocol
    {
        /// <summary>
        /// Stays Unknown for cradle messages, which assign nothing, and with the parameterless
        /// constructor.
        /// </summary>
        private E_SYSTEM_EVENT_CODE m_eventCode = E_SYSTEM_EVENT_CODE.Unknown;
        private string m_smsContent;
        private GPSData m_gpsData;
        private DateTime m_smsDateTime;
        private bool m_isWithSpeakListen = true;
        private E_SMS_BEHAVIOR_TYPE m_smsBehaviorType;
        private string m_locationInformation = string.Empty;
        private string m_batteryLevel = string.Empty;
        /// <summary>
        /// Only the emergency branch sets "?EMG"; otherwise GetSMSResponse returns empty.
        /// </summary>
        private string m_smsResponse = string.Empty;

        public TwigSMS()
        {
        }

        /// <summary>
        /// Throws for null text, an unrecognized prefix, or too few fields at index 3 or 12.
        /// </summary>
        public TwigSMS(string smsContent, DateTime smsDateTime)
        {
            m_smsContent = smsContent;
            m_smsDateTime = smsDateTime;
            ParseSMS();
        }

        private void ParseSMS()
        {
            //See Twig_Protocol description documents
            
            string[] smsFields = m_smsContent.Split('_');

            //SOS button
            if (m_smsContent.StartsWith("!EMG") || m_smsContent.StartsWith("EEMG"))
            {
                m_isWithSpeakListen = true;
                m_eventCode = E_SYSTEM_EVENT_CODE.Sos;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;

                m_smsResponse = "?EMG";

                // Trimming the percent sign and then leading zeros turns "085%" into "85" and
                // "000%" into an empty string.
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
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
            //Location request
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
            //Info
            else if (m_smsContent.StartsWith("!INF") || m_smsContent.StartsWith("EINF"))
            {
                m_isWithSpeakListen = false;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                m_batteryLevel = smsFields[3].Trim('%').TrimStart('0');
                ExtractGPSDataFromSMS(smsFields);

                // Exact match against zero-padded three-digit codes; anything else becomes PARSE.
                // A GPS failure above does not prevent this assignment.
                switch (smsFields[12])
                {
                    //Administrator Battery: -> Device battery charge status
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
            //Other
            else
            {            
                throw new Exception("SMS content is not recognized as Twig SMS protocol.");
            }
        }

        /// <summary>
        /// Extract GPS data (lat, long, speed, time).
        /// </summary>
        /// <param name="smsProtocolFields"></param>
        private void ExtractGPSDataFromSMS(String[] smsProtocolFields)
        {
            try
            {
                // Allocated first, so a failure in any later step still leaves a non-null GPSData
                // with the earlier fields set.
                m_gpsData = new GPSData();                
                m_gpsData.Latitude = GetCoordinate(smsProtocolFields[6].Trim());
                m_gpsData.Longitude = GetCoordinate(smsProtocolFields[7].Trim());
                // The date and time fields are joined and parsed as "dd.MM.yyyy HH:mm:ss";
                // ToLocalTime treats the unspecified-kind result as UTC.
                m_gpsData.Time = DateTime.ParseExact(smsProtocolFields[8].Trim() + " " + smsProtocolFields[9].Trim(), "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToLocalTime();
                // "15km/h" parses to 15; a non-integer speed throws and the exception is
                // swallowed.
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
            // An empty coordinate throws here, and the caller catches it.
            char prefix = rawCoord[0];
            string[] coordParts = rawCoord.Substring(1).Split('.'); //strip N,S,W or E from string and split
            degrees = double.Parse(coordParts[0]);
            minutes = double.Parse(coordParts[1]);
            // Example: "S33.52.12,6" gives degrees 33, minutes 52 and seconds 12.6 before the sign
            // is applied.
            seconds = double.Parse(coordParts[2].Replace(',', '.'), CultureInfo.InvariantCulture); //convert to decimal point from German co-ords

            //If S or W then make co-ord a negative
            if (prefix == 'S' || prefix == 'W')
            {
                // Negating every part keeps the sum consistent; the example gives -(33 + 52/60 +
                // 12.6/3600) = -33.870167.
                degrees = degrees * -1;
                minutes = minutes * -1;
                seconds = seconds * -1;
            }
            // Always uses five decimals and '.' as the separator, so the example is returned as
            // "-33.87017".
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
            return "?LOC_2"; //Twig Maps request of type x=2
        }
        
        public string GetSMSResponse()
        {
            return this.m_smsResponse;
        }
        
        public bool SupportVolumeUpDown()
        {
            return false;
        }

        public bool DisplayMissingVoiceAfterTimeout()
        {
            // This protocol reports true here, while NeatNemoSMS reports false.
            return true;
        }

        #region Helper Functions

        /// <summary>
        /// Sum of degrees, minutes over 60 and seconds over 3600; the signs come from
        /// GetCoordinate.
        /// </summary>
        private double ConvertDegreeAngleToDouble(double degrees, double minutes, double seconds)
        {
            return degrees + (minutes / 60) + (seconds / 3600);
        }
        #endregion
    }
}
