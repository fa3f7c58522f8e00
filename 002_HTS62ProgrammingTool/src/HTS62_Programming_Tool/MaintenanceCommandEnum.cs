/*
 * Gives two maintenance commands explicit integer values, which stay fixed even if the members are
 * reordered.
 */
namespace HTS62_Programming_Tool
{
  internal enum MaintenanceCommandEnum
  {
    WirelessRangeTest = 4,
    GsmSgnalLevel = 5,
  }
}
