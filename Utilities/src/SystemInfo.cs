/*
 * Facts about the machine the program runs on.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace Utilities
{
    public static class SystemInfo
    {
        /// <summary>
        /// MAC addresses of the machine's network adapters, loopback left out.
        /// </summary>
        public static string[] GetMacAddresses
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(a => a.Length > 0)
                    .ToArray();
            }
        }
    }
}
