/*
 * Holds what is known about a connected carephone's version: firmware, CMI, serial and pairing
 * data, and other fields. Firmware strings are dotted with three or four parts, and formatting and
 * family checks work on those parts. The device type is read from the serial number.
 */
using System;
using System.Net.NetworkInformation;
using System.Linq;
using System.Globalization;
using HTS62_Programming_Tool.Helpers;

namespace HTS62_Programming_Tool
{
    public class HTSVersion
    {
        #region Attributes
        private byte m_cmi;
        #endregion

        #region Public Properties
        public String Firmware { get; set; }

        public string FirmwareFormatted
        {
            get
            {
                string[] fw = Firmware.Split('.');
                if (fw.Count() == 4)
                {
                    return int.Parse(fw[0]).ToString("D2") + "." + fw[1] + "." + int.Parse(fw[2]).ToString("D2") + "." + int.Parse(fw[3]).ToString("D4");
                }
                return Firmware;
            }
        }

        public string SerialPaired { get; set; }
        public bool IsPaired { get; set; }
        public String VoiceFile { get; set; }
        public String HardwareVersion { get; set; }
        public String MacAddress { get; set; }
        public String SerialNumber { get; set; }
        public string LanguagePack { get; set; }

        public CapabilitiesHelper.DeviceTypeEnum DeviceType
        {
            get
            {
                // The first two serial characters are read as hex, so "1A…" gives 26, which is
                // cast to the enum. A null serial means UNDEFINED.
                return SerialNumber != null ?
                    (CapabilitiesHelper.DeviceTypeEnum)(int.Parse(SerialNumber.Substring(0, 2), NumberStyles.HexNumber)) :
                    CapabilitiesHelper.DeviceTypeEnum.UNDEFINED;
            }
        }
        public byte CMI
        {
            get { return m_cmi; }
            set { m_cmi = value; }
        }
        public bool IsProgrammableWithSerial { get; set; }



        #endregion

        #region Constructor
        public HTSVersion()
        {
            IsProgrammableWithSerial = false;
        }
        #endregion

        public override bool Equals(object obj)
        {
            bool vRet = true;
            HTSVersion c = obj as HTSVersion;
            if (c == null) return false;

            // Equality uses only Firmware, CMI and IsProgrammableWithSerial; the serial, MAC and
            // all other fields are ignored.
            vRet = vRet && (Firmware == c.Firmware);
            vRet = vRet && (CMI == c.CMI);
            vRet = vRet && (IsProgrammableWithSerial == c.IsProgrammableWithSerial);
            return vRet;
        }

        public bool IsSameFirmwareFamily(HTSVersion _version)
        {
            if ((_version == null) || string.IsNullOrEmpty(Firmware) || string.IsNullOrEmpty(_version.Firmware))
                return false;

            if (GetFirmwareFamily(_version.Firmware) == GetFirmwareFamily(Firmware))
                return true;

            return false;

        }

        public static bool IsSameFirmwareFamily(HTSVersion _v1, HTSVersion _v2)
        {
            if ((_v1 == null) || (_v2 == null))
                return false;

            return _v1.IsSameFirmwareFamily(_v2);
        }

        public static string GetFirmwareFamily(string firmware)
        {
            string[] fw = firmware.Split('.');
            if (fw.Length == 4)
            {
                return fw[0];
            }
            else if (fw.Length == 3)
            {
                return "00";
            }
            // Examples: "02.1.05.0010" gives "02", "1.2.3" gives "00", and "1.2" throws.
            throw new Exception("Firmware family not supported");
        }
    }
}
