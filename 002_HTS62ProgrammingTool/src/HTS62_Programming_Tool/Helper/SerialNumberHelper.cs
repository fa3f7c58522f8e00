using System;
using System.Linq;

namespace HTS62_Programming_Tool.Helper
{
    /// <summary>
    /// Methods helping to deal with serial number
    /// </summary>
    public static class SerialNumberHelper
    {
        /// <summary>
        /// Format serial number with hyphens
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public static string Format(string serial)
        {
            // First, remove hyphens
            serial = serial.Replace("-", "");
            // Any other length comes back with its hyphens removed and none added.
            if (serial.Count() == 12)
            {
                // Inserting right to left keeps the lower indices valid; for example 123456789012
                // becomes 12-3456-7890-12.
                serial = serial.Insert(10, "-");
                serial = serial.Insert(6, "-");
                serial = serial.Insert(2, "-");
            }
            return serial;
        }
    }
}
