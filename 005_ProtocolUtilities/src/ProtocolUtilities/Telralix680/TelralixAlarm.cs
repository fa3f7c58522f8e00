/*
 * Holds one alarm from a Telralix message and turns its event code into a readable label. Q,
 * EventCode and TypeOfDevice start at sentinel values, and gpsData starts as an empty instance.
 * ToString names the alarm only for device type "01", and uses Q to choose between two labels for
 * codes 106, 305 and 316.
 */
using System;
using ProtocolUtilities.common;

namespace ProtocolUtilities.Telralix680
{
    public class TelralixAlarm
    {
        /// <summary>
        /// int.MinValue marks Q as not yet assigned; only the values 1 and 3 change a label in
        /// ToString.
        /// </summary>
        public Int32 Q { get; set; }
        public int EventCode { get; set; }
        public String TypeOfDevice { get; set; }
        /// <summary>
        /// Starts as an empty instance so TelralixIPMessage.GetMostRecentGPSData can read its Time
        /// without a null check.
        /// </summary>
        public GPSData gpsData { get; set; }

        public TelralixAlarm()
        {
            Q = int.MinValue;
            EventCode = int.MinValue;
            TypeOfDevice = String.Empty;
            gpsData = new GPSData();
        }

        public override string ToString()
        {
            // Any other device type, including the empty default, goes straight to "Unknown
            // alarm".
            if (TypeOfDevice == "01") // 01 is phone
            {
                switch (EventCode) 
                {
                    case 100:
                        return "Alert button";
                    case 104:
                        return "Fall detection";
                    case 105:
                        return "Amber Alert";
                    case 106:
                        if (Q == 1)
                        {
                            return "Zone Alarm Out";
                        }
                        else if (Q == 3)
                        {
                            return "Zone Alarm In";
                        }
                        // A Q other than 1 or 3 breaks out of the switch and ends at "Unknown
                        // alarm"; codes 305 and 316 behave the same way.
                        break;
                    case 107:
                        return "Are you ok";
                    case 108:
                        return "Periodical call";
                    case 109:
                        return "SIM Swap";
                    case 305:
                        if (Q == 1)
                        {
                            return "Switch ON";
                        }
                        else if (Q == 3)
                        {
                            return "Switch OFF";
                        }
                        break;
                    case 308:
                        return "Low battery";
                    case 316:
                        if (Q == 1)
                        {
                            return "Battery over";
                        }
                        else if (Q == 3)
                        {
                            return "Battery loaded";
                        }
                        break;
                    case 411:
                        return "Setting remote";
                    case 412:
                        return "Update firmware";
                    case 413:
                        return "Update firmware failure";
                    case 414:
                        return "SMS request error";
                    case 416:
                        return "Alarm including data";
                    case 417:
                        return "Data transmission";
                    case 418:
                        return "Factory settings";
                    case 602:
                        return "Periodical test";
                    case 605:
                        return "Read event log";
                }
            }

            // Also reached for unlisted codes, including the int.MinValue default.
            return "Unknown alarm";
        }

    }
}
