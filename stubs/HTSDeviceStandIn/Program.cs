// Console start of the HTS carephone stand-in: its identity from options, then it serves until "q" is typed
// (or for good when there is no console input); "b" + Enter switches the busy state (sysstat bit 2: an alarm is
// being processed).
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace HTSDeviceStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            HTSDevice device = new HTSDevice();
            IPAddress address = IPAddress.Any;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--name": device.Name = value; break;
                    case "--serial": device.Serial = value; break;
                    case "--cmi": device.Cmi = byte.Parse(value); break;
                    case "--fw": device.Firmware = value; break;
                    case "--voice": device.Voice = value; break;
                    case "--hw": device.Hardware = value; break;
                    case "--mac": device.Mac = value; break;
                    case "--paired": device.PairedSerial = value; break;
                    case "--rfcode": device.RFCode = value; break;
                    case "--busy": device.Busy = value == "1"; break;
                    case "--shell-delay": device.ShellDelay = int.Parse(value); break;
                    case "--hts": device.Seed(File.ReadAllLines(value)); break;
                    case "--bind": address = IPAddress.Parse(value); break;
                    default:
                        Console.Error.WriteLine("usage: HTSDeviceStandIn.exe [--name N] [--serial 12HEX] [--cmi DEC] [--fw A.B.C.D] [--voice V] [--hw H] [--mac 12HEX] [--paired SERIAL] [--rfcode CODE] [--busy 0|1] [--shell-delay SECONDS] [--hts FILE] [--bind IP]");
                        return 2;
                }
            }
            Console.WriteLine("{0} {1} CMI {2} firmware {3} on {4}:{5}", device.Name, device.Serial, device.Cmi, device.Firmware, address, HTSDevice.PORT);
            device.Start(address);
            string line;
            while (true)
            {
                if ((line = Console.ReadLine()) == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
                if (line.Trim() == "b")
                {
                    device.Busy = !device.Busy;
                    Console.WriteLine("busy: " + device.Busy);
                }
                else if (line.Trim() == "q")
                {
                    break;
                }
            }
            device.Stop();
            return 0;
        }
    }
}
