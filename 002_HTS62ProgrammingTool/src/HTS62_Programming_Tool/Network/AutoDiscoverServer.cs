/*
 * Finds devices on the local IPv4 networks over UDP and keeps a live list of them. Start arms a
 * one-shot timer. Its handler broadcasts a discovery request from each local address, reads
 * replies for about a second on the same socket, and rearms itself every four seconds until Stop
 * clears the flag. Each reply beginning with RDISC0 becomes an IPDeviceInfo: an unknown device is
 * added and raises OnNewDevice, while a known one has its miss counter lowered. After each round,
 * devices that have missed too many rounds are removed and raise OnLostDevice. GetDeviceInfoSync
 * sends one unicast request and waits on an event that the reply handler sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using HTS62_Programming_Tool.Helper;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

namespace HTS62_Programming_Tool.Network
{
    /// <summary>
    /// One discovered device, built from a five-field reply and the sender's endpoint, plus a miss
    /// counter driven by the discovery rounds.
    /// </summary>
    public class IPDeviceInfo
    {
        public IPDeviceInfo() { }

        /// <summary>
        /// Splits on the control character first and falls back to '-' only when that does not give
        /// exactly five fields. Field 0 is ignored, so RDISC0-name-serial-cmi-fw gives DeviceName
        /// "name" and Serial as the formatted "serial". Any other field count throws, and
        /// ReceiveData catches it.
        /// </summary>
        public IPDeviceInfo(string content, IPEndPoint endPoint)
        {
            char separator = '\x1E';
            string[] parameters = content.Split(separator);
            if (parameters.Length != 5)
            {
                separator = '-';
                parameters = content.Split(separator);
                if (parameters.Length != 5)
                {
                    throw new Exception("Disc0 not well formated");
                }
            }
            // The address comes from the UDP sender, not from the reply text.
            IPAddress = endPoint.Address.ToString();
            DeviceName = parameters[1];
            Serial = SerialNumberHelper.Format(parameters[2]);
            CMI = parameters[3];
            FWVersion = parameters[4];
            m_disconnectionCounter = 0;
        }

        public string IPAddress { get; set; }
        public string DeviceName { get; set; }
        public string Serial { get; set; }
        public string CMI { get; set; }
        public string FWVersion { get; set; }

        int m_disconnectionCounter;
        /// <summary>
        /// Clamped at zero, so the decrement in ReceiveData on a device already at 0 leaves it at
        /// 0, and extra replies in one round cannot push its removal further away.
        /// </summary>
        public int DisconnectionCounter
        {
            get { return m_disconnectionCounter; }
            set
            {
                m_disconnectionCounter = value;
                if (m_disconnectionCounter < 0)
                    m_disconnectionCounter = 0;
            }
        }

        /// <summary>
        /// Uses the same split rules as the constructor, but returns an empty string instead of
        /// throwing when the field count is wrong or formatting fails. ReceiveData uses it to match
        /// a reply against listed devices.
        /// </summary>
        internal static string GetSerial(string content)
        {
            try
            {
                char separator = '\x1E';
                string[] parameters = content.Split(separator);
                if (parameters.Length != 5)
                {
                    separator = '-';
                    parameters = content.Split(separator);
                    if (parameters.Length != 5)
                        return "";
                }
                return Helper.SerialNumberHelper.Format(parameters[2]);
            }
            catch { }
            return "";
        }
    }

    public class AutoDiscoverServer
    {
        #region Singleton
        /// <summary>
        /// With Lazy's default mode, the instance is created once even if several threads read
        /// Instance at the same time.
        /// </summary>
        private static readonly Lazy<AutoDiscoverServer> lazy =
                new Lazy<AutoDiscoverServer>(() => new AutoDiscoverServer());

        public static AutoDiscoverServer Instance { get { return lazy.Value; } }

        #endregion
        #region events

        public event DiscoveredItemDelegate OnNewDevice;
        public event DiscoveredItemDelegate OnLostDevice;
        #endregion

        public readonly int DISCOVER_PORT = 10025;
        /// <summary>
        /// Each round, replies lower the counter before the check raises it, so an answering device
        /// alternates between 0 and 1. After the first silent round it reaches 2, and the second
        /// silent round removes it.
        /// </summary>
        public readonly int CONSIDER_AS_DISCONNECTED_COUNTER = 2;

        /// <summary>
        /// Shared by the timer thread, GetDeviceInfoSync's caller and Start. Every access is made
        /// under a lock on the list itself.
        /// </summary>
        private List<IPDeviceInfo> m_discoveredItems = new List<IPDeviceInfo>();
        private System.Timers.Timer m_timer;
        /// <summary>
        /// volatile so that a Stop call on another thread is seen by the timer handler when it
        /// decides whether to rearm.
        /// </summary>
        volatile bool m_isDiscoveryOn;
        /// <summary>
        /// m_ipToPing, m_deviceInfoSync and m_deviceSyncReady hand one reply from ReceiveData back
        /// to GetDeviceInfoSync. The AutoResetEvent releases one waiter and then resets.
        /// </summary>
        IPAddress m_ipToPing;
        IPDeviceInfo m_deviceInfoSync;
        AutoResetEvent m_deviceSyncReady = new AutoResetEvent(false);

        AutoDiscoverServer() { }

        /// <summary>
        /// Clears earlier results, so every device is reported again through OnNewDevice. The first
        /// round fires after 10 ms, and Tm_Elapsed sets the longer interval for later rounds. The
        /// timer and its handler are created once and reused across Start/Stop cycles.
        /// </summary>
        public void Start()
        {
            m_isDiscoveryOn = true;
            lock (m_discoveredItems)
                m_discoveredItems.Clear();

            if (m_timer == null)
            {
                m_timer = new System.Timers.Timer();
                m_timer.Elapsed += Tm_Elapsed;
            }
            m_timer.Interval = 10;
            // One-shot: only the handler schedules the next round, and only after its sends have
            // finished.
            m_timer.AutoReset = false;
            m_timer.Start();
        }

        /// <summary>
        /// Sends one request straight to ipaddress on the calling thread. Returns the parsed reply,
        /// or null for a bad address, an error, or no matching reply within timeout ms. The reply
        /// is normally handled inside SendDiscover on this same thread, which sets the event before
        /// WaitOne; the event stays signalled, so WaitOne then returns at once.
        /// </summary>
        public IPDeviceInfo GetDeviceInfoSync(string ipaddress, int timeout = 2000)
        {
            try
            {
                // Cleared first so a result from an earlier call is not returned.
                m_deviceInfoSync = null;
                IPAddress ip = IPAddress.Parse(ipaddress);
                m_ipToPing = ip;
                SendDiscover(m_ipToPing, null);
                if (m_deviceSyncReady.WaitOne(timeout))
                {
                    return m_deviceInfoSync;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// One round on a timer thread. Each local IPv4 address sends to its own network's
        /// broadcast address, and each send takes about a second. Then the timer is rearmed at 4000
        /// ms while discovery is on, and devices are aged.
        /// </summary>
        private void Tm_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var broadCastAddresses = IPTool.GetAllBroadCastIPAddresses();
                foreach (KeyValuePair<IPAddress, IPAddress> add in broadCastAddresses)
                {
                    SendDiscover(add.Value, add.Key); // The first parameter is sent as broadcast (ipaddress), the second as the local ip address to send (localIPAddress)
                }
            }
            catch
            { }
            finally
            {
                if (m_timer != null)
                {
                    try
                    {
                        if (m_isDiscoveryOn)
                        {
                            m_timer.Interval = 4000;
                            m_timer.Start();
                        }
                    }
                    catch { }
                }
            }

            // Runs even when gathering addresses or sending threw, so devices still age out when
            // no network is reachable.
            CheckForDisconnectedItems();
            if (m_isDiscoveryOn)
                m_timer.Start();
        }

        /// <summary>
        /// Opens a new UDP socket per call, bound to localIPAddress when one is given so that the
        /// request goes out from that address. It sends the request to DISCOVER_PORT, waits 1000
        /// ms, then passes every datagram queued by then to ReceiveData. All errors are swallowed,
        /// and the socket is always closed.
        /// </summary>
        private void SendDiscover(IPAddress ipAddress, IPAddress localIPAddress)
        {
            UdpClient client = null;
            try
            {
                if (localIPAddress != null)
                {
                    // Port 0 lets the system choose a free port, and replies come back to it.
                    client = new UdpClient(new IPEndPoint(localIPAddress, 0));
                }
                else
                {
                    client = new UdpClient();
                }
                client.EnableBroadcast = true;

                // Sends a broadcast
                IPEndPoint ep = new IPEndPoint(ipAddress, DISCOVER_PORT);
                byte[] sendBytes = Encoding.ASCII.GetBytes("\0DISC0");
                client.Send(sendBytes, sendBytes.Length, ep);
            
                Thread.Sleep(1000);
                // We can than receive incoming DISC replies (RDISC0)
                while (client.Available > 0)
                {
                    // Receive overwrites destep with the sender, and ReceiveData takes the device
                    // address from it.
                    IPEndPoint destep = new IPEndPoint(IPAddress.Any, 0);
                    byte[] receivedData = client.Receive(ref destep);
                    ReceiveData(receivedData, destep);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
        }

        /// <summary>
        /// Removes devices already at the threshold and raises every other device's counter by one.
        /// Removals are collected first because the list cannot change during the foreach.
        /// OnLostDevice runs while the lock is held, and a handler exception is ignored so the
        /// remaining removals still happen.
        /// </summary>
        private void CheckForDisconnectedItems()
        {
            lock (m_discoveredItems)
            {
                List<IPDeviceInfo> lostItems = new List<IPDeviceInfo>();
                foreach (IPDeviceInfo item in m_discoveredItems)
                {
                    if (item.DisconnectionCounter >= CONSIDER_AS_DISCONNECTED_COUNTER)
                    {
                        lostItems.Add(item);
                    }
                    else
                    {
                        item.DisconnectionCounter++;
                    }
                }

                foreach (IPDeviceInfo item in lostItems)
                {
                    m_discoveredItems.Remove(item);
                    if (OnLostDevice != null)
                    {
                        try { OnLostDevice(item); } catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores data not starting with RDISC0. A parsed reply from the address GetDeviceInfoSync
        /// waits on is handed over once. Matching uses serial and IP together, so a device whose
        /// address changes appears as a new entry while the old entry ages out.
        /// </summary>
        private void ReceiveData(byte[] data, IPEndPoint endPoint)
        {
            string content = Encoding.ASCII.GetString(data);
            if (content.StartsWith("RDISC0"))
            {
                // Extracts device info
                IPDeviceInfo deviceInfo = null;
                try
                {
                    deviceInfo = new IPDeviceInfo(content, endPoint);
                    if (m_ipToPing != null && m_ipToPing.ToString() == endPoint.Address.ToString())
                    {
                        m_deviceInfoSync = deviceInfo;
                        m_deviceSyncReady.Set();
                        // Cleared so that later replies from the same address do not overwrite the
                        // result.
                        m_ipToPing = null;
                    }
                }
                catch { }
                if (deviceInfo != null)
                {
                    lock (m_discoveredItems)
                    {
                        IPDeviceInfo found = m_discoveredItems.Find(x =>
                       {
                           return ((x.Serial == IPDeviceInfo.GetSerial(content)) && (x.IPAddress == endPoint.Address.ToString()));
                       });

                        if (found == null)
                        {
                            try
                            {
                                m_discoveredItems.Add(deviceInfo);
                                if (OnNewDevice != null)
                                {
                                    // Raised under the list lock. The device is already added, so
                                    // a handler exception is swallowed without undoing the add.
                                    OnNewDevice(deviceInfo);
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            // Offsets the increment made in the next CheckForDisconnectedItems,
                            // which keeps an answering device below the threshold.
                            found.DisconnectionCounter--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag Tm_Elapsed checks before rearming, then stops any pending tick. The list
        /// is kept until the next Start. Before any Start, m_timer is null and the resulting
        /// exception is caught.
        /// </summary>
        public void Stop()
        {
            m_isDiscoveryOn = false;
            try
            {
                m_timer.Stop();
            }
            catch { }
        }

    }
}
