/*
 * Callback signature that hands one IP address, as a string, to its handler.
 */
using System.Windows.Forms;
using System.Security.Permissions;

namespace HTS62_Programming_Tool.controls
{
  public delegate void IPAddressDelegate(string ipAddr);

}
