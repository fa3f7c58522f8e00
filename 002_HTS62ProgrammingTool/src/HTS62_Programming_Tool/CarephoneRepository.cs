/*
 * Maps carephone CMI bytes to display names and button cover layouts. A static constructor loads
 * the name table once from Discovery.dat in the data directory, and GetDeviceName reads that
 * table. GetDeviceInfo looks CMIs up in a fixed in-code list, and DevInfo.GetDeviceName goes back
 * to the name table. GetMostRecentCMI combines the name table with the CMI data files present on
 * disk.
 */
using System;
using System.Collections.Generic;
using Common;
using System.IO;


namespace HTS62_Programming_Tool
{
    /// <summary>
    /// CarephoneRepository class containing Carephone CMIs.
    /// </summary>
    public class CarephoneRepository
    {
        public enum CoverType { FourButtons, TwoButtons, ZeroButtons};

        /// <summary>
        /// Filled only by the static constructor. If the file cannot be read, the error is traced
        /// and the table stays empty, so every name falls back to the generated form.
        /// </summary>
        private static Dictionary<byte, String> m_discovery = new Dictionary<byte, string>();

        static CarephoneRepository()
        {
            try
            {
                string[] line = File.ReadAllLines(Tools.GetDataDirectory() + @"Discovery.dat");
                foreach (string str in line)
                {
                    // Each line must be "number;name", so "33;X" maps 33 to "X". Lines with
                    // another field count, or with a number outside 0–255, are skipped, and a
                    // repeated number keeps the last name read.
                    string[] conf = str.Split(';');
                    if (conf.Length == 2)
                    {
                        byte val = 0;
                        if (byte.TryParse(conf[0], out val))
                        {
                            m_discovery[val] = conf[1].Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.Instance.Error(e, true);
            }
        }

        public class DevInfo
        {
            public byte CMI { get; set; }
            public CoverType Button { get; set; }

            public string GetDeviceName()
            {
                return CarephoneRepository.GetDeviceName(CMI);
            }
        }
        /// <summary>
        /// DeviceInfo Repository.
        /// </summary>
        private static List<DevInfo> Repo = new List<DevInfo> {
               new DevInfo { CMI=32, Button=CoverType.TwoButtons },
               new DevInfo { CMI=33, Button=CoverType.FourButtons },
               new DevInfo { CMI=34, Button=CoverType.FourButtons },
               new DevInfo { CMI=35, Button=CoverType.ZeroButtons },
               new DevInfo { CMI=36, Button=CoverType.TwoButtons },
               new DevInfo { CMI=37, Button=CoverType.FourButtons },
               new DevInfo { CMI=38, Button=CoverType.FourButtons },
               new DevInfo { CMI=39, Button=CoverType.FourButtons },
        };
        /// <summary>
        /// Gets the device information for the given CMI.
        /// </summary>
        public static DevInfo GetDeviceInfo(byte cmi)
        {
            // An unknown CMI gets a fresh DevInfo whose Button is the enum default, FourButtons,
            // so callers never receive null from this method.
            var devInfo = Repo.Find(c => c.CMI == cmi);
            if (devInfo == null)
            {
                Trace.Instance.Error("TODO: CarephoneRepository doesn't contain the CMI:0x" + cmi.ToString("X2") + " DeviceName from Discovery.dat:" + GetDeviceName(cmi));
                return new DevInfo { CMI = cmi };
            }
            return devInfo;
        }

        public static String GetDeviceName(byte cmi)
        {
            if (m_discovery.ContainsKey(cmi))
            {
                return m_discovery[cmi];
            }
            Trace.Instance.Error("TODO: Discovery.dat doesn't contain the CMI:" + cmi);

            // Example: CMI 40 missing from the table gives "Carephone (0x28)".
            return "Carephone (0x" + cmi.ToString("X2") + ")";
        }

        /// <summary>
        /// returns the most recent device available in the data folder
        /// </summary>
        public static byte GetMostRecentCMI()
        {
            // Returns the largest table key that has a data file named with two decimal digits, so
            // key 7 needs "CMI07.dat". The result is 0 when no key matches.
            byte mostRecentCmi = 0;
            foreach (byte eachCmi in m_discovery.Keys)
            {
                if (File.Exists(Tools.GetDataDirectory() + "CMI" + eachCmi.ToString("00") + ".dat") && eachCmi > mostRecentCmi)
                    mostRecentCmi = eachCmi;
            }
            return mostRecentCmi;
        }

    }

}
