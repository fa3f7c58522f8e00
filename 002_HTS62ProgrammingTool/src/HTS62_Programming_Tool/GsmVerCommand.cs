/*
 * Sends the gsmver request and turns the multi-line reply into a GsmModuleInfo. SetResult first
 * lets the base class record the raw reply, then DecodeGsmInfo splits it into lines and fills one
 * property per recognised "name: value" line. A reply beginning with "sorry" in any case leaves
 * GsmModuleInfo null, so callers must check for null before reading it. Lines that match no known
 * prefix are ignored.
 */
using System;
using HTS62_Programming_Tool.controls;

namespace HTS62_Programming_Tool
{
    internal class GsmVerCommand : HTSCommand
    {
        public GsmModuleInfo GsmModuleInfo { get; private set; }

        public GsmVerCommand()
        {
            this.CommandExecutionTimeout = COMMAND_EXECUTION_TIMEOUT_LONG;
        }

        public override string GetCommand()
        {
            return "gsmver\r";
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);

            this.DecodeGsmInfo(result);
        }

        private void DecodeGsmInfo(string data)
        {
            // Lower-casing before StartsWith makes "Sorry" and "SORRY" take the same path.
            if (data.ToLower().StartsWith("sorry"))
            {
                GsmModuleInfo = null;
                return;
            }

            // A fresh object is created for each reply, so values from an earlier call never leak
            // into this one.
            GsmModuleInfo = new GsmModuleInfo();
            // Both CR and LF are separators and empty entries are dropped, so "a\r\nb" yields two
            // fields, not three.
            var fields = data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var field in fields)
            {
                try
                {
                    // Each test is a separate if and a case-insensitive prefix match; if a prefix
                    // appears on more than one line, the later line overwrites the earlier value.
                    if (field.StartsWith("type", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // IndexOf(":") + 2 skips the colon and the one character after it: for
                        // "IMEI: 12345" the colon is at 4, so the value starts at 6 and is
                        // "12345".
                        GsmModuleInfo.ProductType = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("serialnum", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.SerialNumber = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("IMEI", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.IMEI = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("version", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.Version = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("connect", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.Connection = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("simstatus", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.SimCardStatus = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                    if (field.StartsWith("signlev", StringComparison.InvariantCultureIgnoreCase))
                    {
                        GsmModuleInfo.SignalLevel = field.Substring(field.IndexOf(":") + 2).Trim();
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
