using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolUtilities.common;

/*
 * Twig IP Message example:
<TWIG>
<ID>002711000021251</ID>
<SIMPhone></SIMPhone>
<GSMCellId>11210b735</GSMCellId>
<Loc>514328E0065164N162</Loc>
<IMEI>353913070003473</IMEI>
<SWVersion>2.8.7 (Aug 18 2014)</SWVersion>
<BC>15</BC>
<ALM><Q>1</Q><Code>100</Code><TD>01</TD>514328E0065164N000001129160019800903FFFFFFFF</ALM>
</TWIG>
 */

namespace ProtocolUtilities.Telralix680
{
    /// <summary>
    /// Holds the fields of one TWIG XML message like the example above. The constructor leaves
    /// every string empty and Alarms as an empty list, never null.
    /// </summary>
    public class TelralixIPMessage
    {
        public string DeviceID { get; set; }
        public string SimPhone { get; set; }
        public string GSMCellId { get; set; }
        public string Loc { get; set; }
        public string IMEI { get; set; }
        public string SWVersion { get; set; }
        public string BatteryLevel { get; set; }
        public List<TelralixAlarm> Alarms { get; set; }

        public TelralixIPMessage()
        {
            DeviceID = String.Empty;
            SimPhone = String.Empty;
            GSMCellId = String.Empty;
            Loc = String.Empty;
            IMEI = String.Empty;
            SWVersion = String.Empty;
            BatteryLevel = String.Empty;
            Alarms = new List<TelralixAlarm>();
        }

        /// <summary>
        /// Helper method for getting most recent gps data from all alarms in message. Returns null if there is not gps data in any of the alarms.
        /// </summary>
        /// <returns></returns>
        public GPSData GetMostRecentGPSData()
        {
            GPSData gpsDataToReturn = null;
            foreach (TelralixAlarm alarm in Alarms)
            {
                // Null comes back only when Alarms is empty. Only a strictly later Time replaces
                // the current pick, so on equal times the earlier alarm in the list wins.
                if (gpsDataToReturn == null || alarm.gpsData.Time > gpsDataToReturn.Time)
                {
                    gpsDataToReturn = alarm.gpsData;
                }
            }

            return gpsDataToReturn;
        }
         
    }
}
