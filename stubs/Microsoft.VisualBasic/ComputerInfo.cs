// Stand-in for Microsoft.VisualBasic.Devices.ComputerInfo (Debian's Mono has no Microsoft.VisualBasic.dll):
// the machine's real physical memory, read from /proc/meminfo.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory
        {
            get
            {
                string line = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
                return ulong.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            }
        }
    }
}
