/*
 * Collects this host's IPv4 addresses with their subnet masks and derives from them either each
 * network's broadcast address or every host address in each network. Both public methods start
 * from GetNetworkInterfaces. It resolves the host name through DNS, keeps the IPv4 entries, and
 * finds each entry's mask by scanning all network interfaces for a matching unicast address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace HTS62_Programming_Tool.Network
{
    public class IPTool
    {
        /// <summary>
        /// Concatenates the host ranges of all local networks. A network whose range throws is
        /// skipped.
        /// </summary>
        public static List<IPAddress> GetAllIPAddress()
        {
            NetworkInfo[] info = GetNetworkInterfaces();
            List<IPAddress> allIps = new List<IPAddress>();
            foreach (NetworkInfo ninfo in info)
            {
                try
                {
                    allIps.AddRange(ninfo.GetAllNetworkAddress());
                }
                catch { }
            }
            return allIps;
        }

        public static Dictionary<IPAddress, IPAddress> GetAllBroadCastIPAddresses()
        {
            NetworkInfo[] info = GetNetworkInterfaces();
            Dictionary<IPAddress, IPAddress> ipaddresses = new Dictionary<IPAddress, IPAddress>();
            foreach (NetworkInfo ninfo in info)
            {
                // Both values are read as ints in the same byte order. OR and NOT act bit by bit,
                // and GetBytes restores the original order, so the result holds on either
                // endianness.
                int ipAddress = BitConverter.ToInt32(ninfo.Address.GetAddressBytes(), 0);
                int ipMaskV4 = BitConverter.ToInt32(ninfo.Mask.GetAddressBytes(), 0);
                IPAddress broadCastIpAddress = new IPAddress(BitConverter.GetBytes(ipAddress | ~ipMaskV4));

                ipaddresses.Add(ninfo.Address, broadCastIpAddress);
            }
            return ipaddresses;
        }

        #region Private Class
        /// <summary>
        /// One local IPv4 address paired with its mask. Mask stays null when no interface reports
        /// that address.
        /// </summary>
        public class NetworkInfo
        {
            public IPAddress Address { get; set; }
            public IPAddress Mask { get; set; }

            public IPAddress[] GetAllNetworkAddress()
            {
                List<IPAddress> ips = new List<IPAddress>();
                // First Check
                if (Address == null || Mask == null)
                    return ips.ToArray();


                byte[] ipAddressBytes = Address.GetAddressBytes();
                byte[] subnetMaskBytes = Mask.GetAddressBytes();

                if (ipAddressBytes.Length != subnetMaskBytes.Length)
                    throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

                // Fixed at four bytes, so only IPv4 is handled.
                List<byte> minAddressBytes = new List<byte>(){0,0,0,0};
                List<byte> maxAddressBytes = new List<byte>(){0,0,0,0};

                for (int i = 0; i < maxAddressBytes.Count; i++)
                {
                    minAddressBytes[i] = (byte)(ipAddressBytes[i] & subnetMaskBytes[i]);
                    // XOR with 255 inverts the mask byte, which turns the host bits on to form the
                    // broadcast byte.
                    maxAddressBytes[i] = (byte)((ipAddressBytes[i] | ((subnetMaskBytes[i] ^ 255))));
                }

                 /* Suppose at the end
                 min = 10.1.0.0
                 max = 10.1.255.255
                 * */
                uint min = (uint)(minAddressBytes[0] << 24 | minAddressBytes[1] << 16 | minAddressBytes[2] << 8 | minAddressBytes[3]);
                // Packs the bytes most significant first, so incrementing the integer walks
                // addresses in order and carries from the last octet into the one before it.
                uint max = (uint)(maxAddressBytes[0] << 24 | maxAddressBytes[1] << 16 | maxAddressBytes[2] << 8 | maxAddressBytes[3]);
                // First iteration = 1+1 to avoid Network Address
                // Unless the normal subnet etc
                for (uint iter = min + 1; iter < max; iter++)
                {
                    byte[] addressBytes = {(byte)(iter >> 24), (byte)(iter >> 16), (byte)(iter >> 8), (byte)iter};
                    ips.Add(new IPAddress(addressBytes));
                }


                return ips.ToArray();
            }
        }

        //Host에서 모든 NetworkInterface의 subnetmask를 넘겨줌
        private static IPAddress GetNetworkInterfaceMask(IPAddress hostIP)
        {
            // Returns the IPv4Mask of the first unicast address, on any interface, whose text
            // equals hostIP, or null when none matches.
            System.Net.NetworkInformation.NetworkInterface[] networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            foreach (System.Net.NetworkInformation.NetworkInterface current in networkInterfaces)
            {
                System.Net.NetworkInformation.UnicastIPAddressInformationCollection ips = current.GetIPProperties().UnicastAddresses;
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in ips)
                {
                    if (ip.Address.ToString() == hostIP.ToString())
                        return ip.IPv4Mask;
                }
            }
            return null;
        }

        /// <summary>
        /// Only addresses returned by resolving the host name are considered, in DNS order. Each
        /// gets its mask from GetNetworkInterfaceMask, which can be null.
        /// </summary>
        private static NetworkInfo[] GetNetworkInterfaces()
        {
            // Collect IPV4 interfaces
            List<NetworkInfo> network = new List<NetworkInfo>();
            IPAddress[] ipArray = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress ip in ipArray)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    NetworkInfo ninfo = new NetworkInfo();
                    ninfo.Address = ip;
                    ninfo.Mask = GetNetworkInterfaceMask(ninfo.Address);
                    network.Add(ninfo);
                }
            }
            return network.ToArray();
        }
        #endregion
    }
}
