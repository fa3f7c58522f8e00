/*
 * Callback signature that hands one IPDeviceInfo item to its handler and returns nothing.
 */
namespace HTS62_Programming_Tool.Network
{
	public delegate void DiscoveredItemDelegate(IPDeviceInfo item);
}
