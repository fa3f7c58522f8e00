/*
 * Builds one list view row for a device found on the network. The row shows the device name, then
 * the serial and IP address as subitems. Unsupported devices are greyed and labelled with a
 * translated suffix, and support is decided once, at construction.
 */
using HTS62_Programming_Tool.Network;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HTS62_Programming_Tool
{
    public class DiscoveredDeviceListViewItem : ListViewItem
    {
        #region properties
        public IPDeviceInfo DeviceInfo { get; }
        public bool IsDeviceSupported { get; private set; }
        #endregion

        #region constructor
        public DiscoveredDeviceListViewItem(IPDeviceInfo deviceInfo)
        {
            DeviceInfo = deviceInfo;
            IsDeviceSupported = false;

            BuildSubItems();
        }
        #endregion

        #region methods
        private void BuildSubItems()
        {
            try
            {
                // CMI is parsed as a hexadecimal byte, so "1A" gives 26. Non-hex text or a value
                // above FF throws, is logged, and leaves the device unsupported.
                IsDeviceSupported = HTSCarephoneManager.IsCarephoneSupported(Convert.ToByte(DeviceInfo.CMI, 16));
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex);
            }

            if (IsDeviceSupported)
            {
                Text = DeviceInfo.DeviceName;
            }
            else
            {
                ForeColor = Color.LightGray;
                Text = string.Format("{0} ({1})", DeviceInfo.DeviceName, MainForm.GetTranslation("UnsupportedDevice"));
            }

            // Subitems follow Text, giving the column order name, serial, then IP address.
            SubItems.Add(DeviceInfo.Serial);
            SubItems.Add(DeviceInfo.IPAddress);
        }
        #endregion
    }
}
