/*
 * Describes one network interface by name, address and subnet mask, which the constructor fixes;
 * only the PhysicalAddress MyMac can be set later.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace NetworkResponseTester
{
    public class NetworkIpMask
    {
        public string Name { get; }
        public IPAddress Ip { get; }
        public IPAddress Mask { get; }
        public PhysicalAddress MyMac { get; set; }

        public NetworkIpMask(string name, IPAddress ip, IPAddress mask)
        {
            Name = name;
            Ip = ip;
            Mask = mask;
        }
    }
}
