/*
 * Classifies a GeoCare device SMS into a system event, a behavior type, a speak-listen flag and
 * optional GPS, battery and location data. The constructor stores the text and its receipt time,
 * splits the text into lines and runs ParseSMS once. ParseSMS takes the first branch that matches,
 * testing prefixes and substrings in a fixed order, and reads the lines it needs by fixed
 * position. Coordinates are cut from one of several map link formats by the two
 * GetGPSDataFromGeoCareSMS overloads. The public getters only return what that single parse
 * stored, and unrecognized text makes the constructor throw.
 */
using System;
using System.Globalization;
using ProtocolUtilities.common;
using RALVONOCore;

namespace ProtocolUtilities.GeoCare
{
    public class GeoCareSMSDE : ISMSProtocol
    {
        /// <summary>
        /// Stays Unknown only with the parameterless constructor, since every ParseSMS branch that
        /// does not throw assigns it.
        /// </summary>
        private E_SYSTEM_EVENT_CODE m_eventCode = E_SYSTEM_EVENT_CODE.Unknown;
        private string m_smsContent;
        /// <summary>
        /// ParseSMS reads these lines by fixed index, so a message with fewer lines than its branch
        /// expects throws IndexOutOfRangeException out of the constructor.
        /// </summary>
        private string[] m_smsLines;
        /// <summary>
        /// Remains null unless the matched branch extracts coordinates; GetGPSData then returns
        /// null.
        /// </summary>
        private GPSData m_gpsData;
        private DateTime m_smsDateTime;
        /// <summary>
        /// Every ParseSMS branch overwrites this, and only the generic "SOS -" branch sets it to
        /// true.
        /// </summary>
        private bool m_isWithSpeakListen = true;
        /// <summary>
        /// Holds the enum's default value until ParseSMS assigns it, so the parameterless
        /// constructor leaves it there.
        /// </summary>
        private E_SMS_BEHAVIOR_TYPE m_smsBehaviorType;
        /// <summary>
        /// Set only by the generic SOS branch, to "In Cradle" when the location line contains "C".
        /// </summary>
        private string m_locationInformation = string.Empty;
        /// <summary>
        /// Filled only for messages starting with "Akkukapazitaet".
        /// </summary>
        private string m_batteryLevel = string.Empty;

        /// <summary>
        /// Runs no parsing, so the getters return Unknown, true, null and the empty-string
        /// initializers.
        /// </summary>
        public GeoCareSMSDE()
        {
        }

        /// <summary>
        /// A null smsContent throws from Split before parsing. Branches whose text carries no
        /// timestamp of its own use smsDateTime as the GPS time.
        /// </summary>
        public GeoCareSMSDE(string smsContent, DateTime smsDateTime)
        {
            m_smsContent = smsContent;
            m_smsDateTime = smsDateTime;
            m_smsLines = smsContent.Split('\n');
            ParseSMS();
        }

        /// <summary>
        /// Order matters here. The "12FM" and "12CM" substring tests run before any SOS prefix
        /// test. The specific "SOS - Aktualisierte", "Ende", "Abbruch" and "Status" prefixes must
        /// come before the generic "SOS -" test, which would otherwise catch them. Text matching
        /// none of the tests throws.
        /// </summary>
        private void ParseSMS()
        {
            //Battery full
            if (m_smsContent.StartsWith("Akkukapazitaet"))
            {
                m_eventCode = E_SYSTEM_EVENT_CODE.AdministratorBattery;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                m_isWithSpeakListen = false;

                // When "Letzte" is present, the third line is expected to hold a map link, which
                // is parsed with the SMS receipt time.
                if (m_smsContent.Contains("Letzte"))
                {
                    string letzteGPSMapsUrl = m_smsLines[2];
                    m_gpsData = GetGPSDataFromGeoCareSMS(letzteGPSMapsUrl, m_smsDateTime);
                }

                // The level is always taken from the first line, whether or not GPS data was
                // found.
                m_batteryLevel = ExtractBatteryLevel(m_smsLines[0]);
            }
            //Set home group
            else if (m_smsContent.Contains("12FM"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.PressedCentralCenterButton;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
            }
            //Delete home group
            else if (m_smsContent.Contains("12CM"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.ClearedAdditionalNumbers;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
            }
            //SOS - Aktualisierte GPS-Koordinaten bzw. Manuelle Positionsanfrage
            else if (m_smsContent.StartsWith("SOS - Aktualisierte"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.GpsLocation;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.GPS_COORDINATES_ONLY;
                // The updated map link is expected on the third line and is timed with the receipt
                // time.
                string gpsLocationLine = m_smsLines[2];
                m_gpsData = GetGPSDataFromGeoCareSMS(gpsLocationLine, m_smsDateTime);
            }
            //SOS - Ende
            else if (m_smsContent.StartsWith("SOS - Ende"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.Finish;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.REATTACH_TO_EXISTING_EVENT;
            }
            //SOS - Abbruch
            else if (m_smsContent.StartsWith("SOS - Abbruch"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.Cancel;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.REATTACH_TO_EXISTING_EVENT;
            }
            //SOS - Status
            else if (m_smsContent.StartsWith("SOS - Status"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.Status;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
            }
            //SOS - New event
            else if (m_smsContent.StartsWith("SOS -"))
            {
                m_isWithSpeakListen = true;
                m_eventCode = E_SYSTEM_EVENT_CODE.Sos;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
                var locationInformationLine = string.Empty;

                // The message comes in two layouts. With "Letzte", the map link is at index 3, its
                // timestamp at index 6 and the location flags at index 7. Without it, index 3
                // holds the flags and no GPS is parsed, so m_gpsData stays null.
                if (m_smsContent.Contains("Letzte"))
                {
                    locationInformationLine = m_smsLines[7];
                    string letzteGpsMapsUrl = m_smsLines[3];
                    string letzteGpsSmsTimeStampLine = string.Empty;
                    letzteGpsSmsTimeStampLine = m_smsLines[6];
                    // The string overload is used so that the device's own timestamp, not the
                    // receipt time, becomes the GPS time.
                    m_gpsData = GetGPSDataFromGeoCareSMS(letzteGpsMapsUrl, letzteGpsSmsTimeStampLine);
                }
                else
                {
                    locationInformationLine = m_smsLines[3];
                }
                
                // Both flag checks are independent and case-sensitive, so a line containing both
                // "C" and "R" yields "In Cradle" and SOSReply together.
                if (locationInformationLine.Contains("C"))
                {
                    m_locationInformation = "In Cradle";
                }
                if (locationInformationLine.Contains("R"))
                {
                    m_eventCode = E_SYSTEM_EVENT_CODE.SOSReply;
                }
            }
            //Last know position from GeoCare 112
            //Ist die letzte bekannte Position
            else if (m_smsLines[0].EndsWith("ist"))
            {
                // Reached only when the first line ends with "ist"; the map link is then expected
                // on the second line.
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.GpsLocation;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.GPS_COORDINATES_ONLY;
                string locationSecondLine = m_smsLines[1];
                m_gpsData = GetGPSDataFromGeoCareSMS(locationSecondLine, m_smsDateTime);
            }
            //No GPS position can be determined. The last known position from GeoCare is
            else if (m_smsContent.StartsWith("Kein GPS"))
            {
                m_isWithSpeakListen = false;
                m_eventCode = E_SYSTEM_EVENT_CODE.GpsLocation;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.GPS_COORDINATES_ONLY;
                // In this layout the link is on the third line, after the notice text.
                string locationThirdLine = m_smsLines[2];
                m_gpsData = GetGPSDataFromGeoCareSMS(locationThirdLine, m_smsDateTime);
            }
            //Alive
            else if (m_smsContent.StartsWith("Alive"))
            {
                m_isWithSpeakListen = false;
                // Alive messages are reported with the half-power low-battery code and carry no
                // GPS data.
                m_eventCode = E_SYSTEM_EVENT_CODE.TWIG_EVENT_LOW_BATTERY_HALF_POWER;
                m_smsBehaviorType = E_SMS_BEHAVIOR_TYPE.STANDALONE_EVENT;
            }
            else
            {
                // Because this throws inside the constructor, no instance is produced for
                // unrecognized text.
                throw new Exception("SMS content is not recognized as GeoCare protocol.");
            }
        }

        /// <summary>
        /// Splits on single spaces and returns the third token, with spaces, periods and percent
        /// signs trimmed from its ends. A line with fewer than three tokens gives an empty string.
        /// </summary>
        private string ExtractBatteryLevel(string batteryLevelLine)
        {
            //Handle different batterlevels
            //Akkukapazitaet gut
            //Akkukapazitaet ist auf 100%.
            string[] batteryLevelParts = batteryLevelLine.Split(' ');
            if (batteryLevelParts.Length < 3)
                return String.Empty;
            return batteryLevelParts[2].Trim(' ', '.', '%');
        }

        /// <summary>
        /// Parses the timestamp exactly as yyyyMMddHHmmss, marks it as UTC and converts it to the
        /// machine's local time. Any parse failure is swallowed, and the GPS time stays at new
        /// DateTime(), which is DateTime.MinValue.
        /// </summary>
        private static GPSData GetGPSDataFromGeoCareSMS(string gMapsURL, string smsGspDateTime)
        {
            var lastSMSGpsDateTime = new DateTime();

            try
            {
                lastSMSGpsDateTime = DateTime.ParseExact(smsGspDateTime.Trim(), "yyyyMMddHHmmss",
                    CultureInfo.InvariantCulture); //Last SMS Gps time YYYYMMDDHHMMSS
                lastSMSGpsDateTime = DateTime.SpecifyKind(lastSMSGpsDateTime, DateTimeKind.Utc);
                lastSMSGpsDateTime = lastSMSGpsDateTime.ToLocalTime();
            }
            catch (Exception)
            {
            }

            // Always delegates to the DateTime overload, so coordinates are parsed whether or not
            // the timestamp parsed.
            return GetGPSDataFromGeoCareSMS(gMapsURL, lastSMSGpsDateTime);
        }

        /// <summary>
        /// Returns a new GPSData with Time set; which host substring appears in the link decides
        /// how latitude and longitude are cut out. Example for the first form:
        /// "?b=52.5&amp;l=13.4&amp;z=15" is cut to "52.5&amp;l=13.4", then split into latitude
        /// "52.5" and longitude "13.4".
        /// </summary>
        private static GPSData GetGPSDataFromGeoCareSMS(string gMapsURL, DateTime gspDateTime)
        {
            var gpsDetails = new GPSData();
            gpsDetails.Time = gspDateTime;

            try
            {
                //GeoCare URL 1:
                if (gMapsURL.Contains("m.geodog.de"))
                {
                    string latlonParamString = gMapsURL.Substring(gMapsURL.IndexOf("?b=") + 3);
                    // Needs "&z" after the coordinates. If it is absent, IndexOf returns -1,
                    // Substring throws, and the catch below takes over.
                    latlonParamString = latlonParamString.Substring(0, latlonParamString.IndexOf("&z"));
                    string[] lonLatPair = latlonParamString.Split(new[] {"&l="}, StringSplitOptions.None);
                    gpsDetails.Latitude = lonLatPair[0].Trim();
                    gpsDetails.Longitude = lonLatPair[1].Trim();
                }
                //GeoCare URL 2:
                else if (gMapsURL.Contains("maps.blackberry.com"))
                {
                    // Latitude follows "?lat=" and runs up to "&label"; longitude follows "&lon=".
                    string latlonParamString = gMapsURL.Substring(gMapsURL.IndexOf("?lat=") + 5);
                    latlonParamString = latlonParamString.Substring(0, latlonParamString.IndexOf("&label"));
                    string[] lonLatPair = latlonParamString.Split(new[] {"&lon="}, StringSplitOptions.None);
                    gpsDetails.Latitude = lonLatPair[0].Trim();
                    gpsDetails.Longitude = lonLatPair[1].Trim();
                }
                //GeoCare URL 3:
                else if (gMapsURL.Contains("maps.apple.com"))
                {
                    // Here both values sit in the "near" parameter, separated by a comma and ended
                    // by "&z".
                    string latlonParamString = gMapsURL.Substring(gMapsURL.IndexOf("?near=") + 6);
                    latlonParamString = latlonParamString.Substring(0, latlonParamString.IndexOf("&z"));
                    string[] lonLatPair = latlonParamString.Split(new[] {","}, StringSplitOptions.None);
                    gpsDetails.Latitude = lonLatPair[0].Trim();
                    gpsDetails.Longitude = lonLatPair[1].Trim();
                }
                else if (gMapsURL.Contains("maps.google.com"))
                {
                    // The coordinates follow the first "@" and end at the next "&", separated by a
                    // comma.
                    string latlonParamString = gMapsURL.Substring(gMapsURL.IndexOf("@") + 1);
                    latlonParamString = latlonParamString.Substring(0, latlonParamString.IndexOf("&"));
                    string[] lonLatPair = latlonParamString.Split(',');
                    gpsDetails.Latitude = lonLatPair[0].Trim();
                    gpsDetails.Longitude = lonLatPair[1].Trim();
                }
            }
            catch (Exception)
            {
                //do nothing
            }

            // After an exception or an unknown host, the coordinates keep whatever the GPSData
            // constructor gave them. A failure after the latitude assignment leaves only the
            // latitude filled.
            return gpsDetails;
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
            // Constant text that does not depend on any parsed message.
            return "position";
        }

        /// <summary>
        /// Constant capability flags, both true for GeoCare.
        /// </summary>
        public bool SupportVolumeUpDown()
        {
            return true;
        }

        public bool DisplayMissingVoiceAfterTimeout()
        {
            return true;
        }

        public string GetSMSResponse()
        {
            // GeoCare parsing never produces a reply, so this always returns empty.
            return String.Empty;
        }
    }
}
