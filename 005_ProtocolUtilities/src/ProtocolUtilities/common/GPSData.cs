/*
 * Holds one GPS fix as text coordinates plus time, satellite count and speed, starting with empty
 * strings and zeros. IsValid is true only when both latitude and longitude are non-empty.
 */
using System;

namespace ProtocolUtilities.common
{
    public class GPSData
    {
        public string Latitude
        {
            get;
            set;
        }
        public string Longitude
        {
            get;
            set;
        }
        public DateTime Time
        {
            get;
            set;
        }
        public int Sat
        {
            get;
            set;
        }

        public float Speed
        {
            get;
            set;
        }

        public GPSData()
        {
            Latitude = string.Empty;
            Longitude = string.Empty;
            // new DateTime() is DateTime.MinValue, which stands for no time received.
            Time = new DateTime();
            Sat = 0;
            Speed = 0;
        }

        public bool IsValid()
        {
            return (Latitude != string.Empty && Longitude != string.Empty);
        }
    }
}
