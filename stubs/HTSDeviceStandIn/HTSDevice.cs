// Stand-in for an HTS carephone, as the HTS62 Programming Tool talks to it: it answers discovery on UDP 10025 and
// the shell on TCP 10025 (one client at a time), keeps its RB2000 settings in memory and accepts voice and firmware
// uploads. It is not the device's firmware: it answers as the tool's command classes expect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace HTSDeviceStandIn
{
    public class HTSDevice
    {
        public const int PORT = 10025;
        // the block that ends a voice or firmware upload
        public static readonly byte[] END_BLOCK = { 16, 1, 32, 2, 48, 3, 64, 4, 80, 5, 96, 6, 112, 7, 128, 8, 144, 9, 160, 10, 176, 11, 192, 12, 208, 13, 224, 14, 240, 15 };
        // device types with a GSM module (first byte of the serial number)
        private static readonly int[] GSM_TYPES = { 2, 3, 4, 7, 8, 9 };

        public string Name = "HTS62";
        public string Serial = "02A1B2C3D4E5";
        public byte Cmi = 38;
        public string Firmware = "2.1.5.123";
        public string Voice = "VF 1.4";
        public string Hardware = "B";
        public string Mac = "001E8C123456";
        public string PairedSerial = "";
        public string LangIds = "2057,1031";
        public string RFCode = "123456";
        public volatile bool Busy;
        // seconds before the shell opens, as the device's shell opens when the user asks for it on the device
        public int ShellDelay;
        public List<string> Settings = new List<string>();
        public byte[] LastUpload;
        public string LastFirmwareOptions;
        public readonly List<string> Log = new List<string>();

        private List<string> m_factorySettings = new List<string>();
        private UdpClient m_udp;
        private TcpListener m_tcp;

        public bool HasGsm
        {
            get { return GSM_TYPES.Contains(Convert.ToInt32(Serial.Substring(0, 2), 16)); }
        }

        public void Seed(IEnumerable<string> rb2000Lines)
        {
            m_factorySettings = rb2000Lines.Where(l => l.Trim() != string.Empty).Select(l => l.Trim()).ToList();
            Settings = new List<string>(m_factorySettings);
        }

        public void Start(IPAddress address)
        {
            if (Settings.Count == 0)
            {
                Seed(new[] { CmiRecord() });
            }
            m_udp = new UdpClient(new IPEndPoint(address, PORT));
            m_tcp = new TcpListener(address, PORT);
            new Thread(AnswerDiscovery) { IsBackground = true }.Start();
            Thread.Sleep(ShellDelay * 1000);
            m_tcp.Start();
            new Thread(AcceptShell) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_udp.Close();
            m_tcp.Stop();
        }

        private void Write(string line)
        {
            lock (Log) Log.Add(line);
            Console.WriteLine(line);
        }

        private string CmiRecord()
        {
            byte checksum = (byte)(0x08 + 0x04 + 0x01 + 0x85 + Cmi);
            return string.Format("68 05 05 68 08 04 01 85 {0:X2} {1:X2} 16", Cmi, checksum);
        }

        private void AnswerDiscovery()
        {
            try
            {
                while (true)
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = m_udp.Receive(ref sender);
                    if (Encoding.ASCII.GetString(request) == "\0DISC0")
                    {
                        byte[] answer = Encoding.ASCII.GetBytes(string.Join("\x1E", "RDISC0", Name, Serial, Cmi.ToString("X2"), Firmware));
                        m_udp.Send(answer, answer.Length, sender);
                        Write("discovery from " + sender);
                    }
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void AcceptShell()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = m_tcp.AcceptTcpClient())
                    {
                        Write("shell opened by " + client.Client.RemoteEndPoint);
                        Serve(client.GetStream());
                        Write("shell closed");
                    }
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void Serve(NetworkStream stream)
        {
            byte[] buffer = new byte[8192];
            MemoryStream upload = null;
            string pending = string.Empty;
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (upload != null)
                {
                    upload.Write(buffer, 0, read);
                    byte[] received = upload.ToArray();
                    if (received.Length >= END_BLOCK.Length && received.Skip(received.Length - END_BLOCK.Length).SequenceEqual(END_BLOCK))
                    {
                        LastUpload = received.Take(received.Length - END_BLOCK.Length).ToArray();
                        upload = null;
                        Write("upload received: " + LastUpload.Length + " bytes");
                        Answer(stream, LastUpload.Length > 0 ? "OK" : "ERROR empty upload");
                    }
                    continue;
                }

                pending += Encoding.ASCII.GetString(buffer, 0, read);
                string[] parts = pending.Split('\r');
                // a command ends with a carriage return, or with the data sent at once (some come without one)
                pending = stream.DataAvailable ? parts[parts.Length - 1] : string.Empty;
                List<string> commands = parts.Take(stream.DataAvailable ? parts.Length - 1 : parts.Length).ToList();
                foreach (string command in commands.Where(c => c.Trim() != string.Empty))
                {
                    Write("> " + command.Trim());
                    string answer = Execute(command.Trim());
                    if (answer == null)
                    {
                        upload = new MemoryStream();
                        answer = "OK";
                    }
                    Answer(stream, answer);
                }
            }
        }

        private static void Answer(NetworkStream stream, string answer)
        {
            // one burst: the tool takes an answer as complete after a short silence
            byte[] data = Encoding.ASCII.GetBytes(answer);
            stream.Write(data, 0, data.Length);
        }

        // the answer to a command; null starts an upload
        private string Execute(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            const string PROMPT = "\r\n$>";
            switch (words[0])
            {
                case "sysstat":
                    return (Busy ? 4 : 0) + " 0 0" + PROMPT;
                case "ver":
                    return string.Format("FW: {0}\r\nCMI: {1:X2}\r\nVoice: {2}\r\nHW: {3}\r\nMAC: {4}\r\nSerial: {5}\r\nAE paired SN: {6}\r\nAE connected: {7}\r\nLangIDs: {8}{9}",
                        Firmware, Cmi, Voice, Hardware, Mac, Serial, PairedSerial, PairedSerial != string.Empty ? 1 : 0, LangIds, PROMPT);
                case "getrb2000settings":
                    return string.Join("\r\n", Settings) + PROMPT;
                case "setrb2000settings":
                    return SetSettingsLine(string.Join(" ", words.Skip(1))) + PROMPT;
                case "trigger":
                    return (words.Length == 3 && words[2] == "force" ? "OK trigger " + words[1] : "ERROR") + PROMPT;
                case "maintenance":
                    return words.Length == 2 && (words[1] == "4" || (words[1] == "5" && HasGsm)) ? "ok" : "error";
                case "gsmver":
                    return HasGsm
                        ? "type: GSM module\r\nserialnum: 35391307\r\nIMEI: 353913070003473\r\nversion: 12.00.004\r\nconnect: registered\r\nsimstatus: ready\r\nsignlev: 21" + PROMPT
                        : "sorry, no GSM module" + PROMPT;
                case "readrfcode":
                    return RFCode != string.Empty ? RFCode : "FAIL";
                case "resethts":
                    Settings = new List<string>(m_factorySettings);
                    return "OK" + PROMPT;
                case "setdate":
                case "settime":
                    return (words.Length == 4 && words.Skip(1).All(w => w.All(char.IsDigit)) ? "OK" : "ERROR") + PROMPT;
                case "pushfirmware":
                    if (words.Length >= 2 && (words[1] == "startvoice" || words[1] == "startfirmware"))
                    {
                        LastFirmwareOptions = string.Join(" ", words.Skip(2));
                        return null;
                    }
                    return words.Length == 2 && (words[1] == "endvoice" || words[1] == "endfirmware") && LastUpload != null ? "OK" : "ERROR";
                default:
                    return "unknown command: " + command + PROMPT;
            }
        }

        // a settings line is kept when it is a valid RB2000 frame; the CMI record starts a new set
        private string SetSettingsLine(string line)
        {
            byte[] bytes;
            try
            {
                bytes = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
            }
            catch (FormatException)
            {
                return "ERROR not a frame";
            }
            if (bytes.Length < 7 || bytes[0] != 0x68 || bytes[3] != 0x68 || bytes[bytes.Length - 1] != 0x16 || bytes[1] != bytes.Length - 6
                || (byte)bytes.Skip(4).Take(bytes.Length - 6).Sum(b => b) != bytes[bytes.Length - 2])
            {
                return "ERROR bad frame";
            }
            if (bytes.Length > 8 && bytes[7] == 0x85)
            {
                if (bytes[8] != Cmi)
                {
                    return "ERROR wrong CMI";
                }
                Settings.Clear();
            }
            Settings.Add(line.Trim());
            return "OK";
        }
    }
}
