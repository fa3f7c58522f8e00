/*
 * Sends "ver" and turns the reply into an HTSVersion. SetResult stores the raw text and then
 * decodes it. Each non-empty line is matched by a case-insensitive prefix, and its value fills one
 * HTSVersion field; lines with other prefixes are ignored.
 */
using System;
using HTS62_Programming_Tool.Helper;
using System.Text;
using System.Net.NetworkInformation;
using System.Linq;

namespace HTS62_Programming_Tool
{
    class VerCommand : HTSCommand
    {
        public const String STR_COMMAND = "ver\r";

        public HTSVersion HTSProduct { get; private set; }

        public override string GetCommand()
        {
            return STR_COMMAND;
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);
            DecodeProductVersion(result);
        }

        private void DecodeProductVersion(string data)
        {
            // Each reply builds a new HTSVersion, so fields missing from the reply stay unset.
            // Versions from this command are marked as programmable with serial.
            HTSProduct = new HTSVersion() { IsProgrammableWithSerial = true };
            var lines = data.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in lines)
            {
                if (str.StartsWith("FW", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.Firmware = str.Substring(str.IndexOf(":") + 2).Trim();
                }
                if (str.StartsWith("CMI", StringComparison.InvariantCultureIgnoreCase))
                {
                    byte val;
                    // The CMI is hex with an optional 0x, so "CMI: 0x21" gives 33. An unparsable
                    // value leaves CMI at 0.
                    if (Byte.TryParse(str.Substring(str.IndexOf(":") + 2).Trim().ToUpper().Replace("0X", ""), System.Globalization.NumberStyles.HexNumber, null, out val))
                    {
                        HTSProduct.CMI = val;
                    }
                }
                if (str.StartsWith("Voice", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.VoiceFile = str.Substring(str.IndexOf(":") + 2).Trim();
                }
                if (str.StartsWith("HW", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.HardwareVersion = str.Substring(str.IndexOf(":") + 2).Trim();
                }
                if (str.StartsWith("MAC", StringComparison.InvariantCultureIgnoreCase))
                {
                    String tmpVal = str.Substring(str.IndexOf(":") + 2).Trim();
                    StringBuilder builder = new StringBuilder();
                    // The MAC is parsed with PhysicalAddress.Parse and rewritten as two-digit
                    // uppercase hex bytes joined by colons. A value that Parse rejects throws out
                    // of SetResult.
                    for (int i = 0; i < PhysicalAddress.Parse(tmpVal).GetAddressBytes().Length; i++)
                    {
                        builder.Append(PhysicalAddress.Parse(tmpVal).GetAddressBytes()[i].ToString("X2"));
                        if (i != PhysicalAddress.Parse(tmpVal).GetAddressBytes().Length - 1)
                            builder.Append(":");
                    }
                    HTSProduct.MacAddress = builder.ToString();
                }
                if (str.StartsWith("Serial", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.SerialNumber = str.Substring(str.IndexOf(":") + 2).Trim();
                }
                if (str.StartsWith("AE paired SN", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.SerialPaired = SerialNumberHelper.Format(str.Substring(str.IndexOf(":") + 2).Trim());
                }
                if (str.StartsWith("AE connected", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the exact value "1" counts as connected.
                    HTSProduct.IsPaired = str.Substring(str.IndexOf(":") + 2).Trim() == "1";
                }
                if (str.StartsWith("LangIDs", StringComparison.InvariantCultureIgnoreCase))
                {
                    HTSProduct.LanguagePack = str.Substring(str.IndexOf(":") + 2).Trim();
                }
            }

        }
    }
}
