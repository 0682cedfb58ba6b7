/*
 * Holds what scanning one address gave: ping outcome, status text and round-trip milliseconds,
 * host name and MAC address.
 */
using System.Net;

namespace NetworkResponseTester
{
    public class IpScanResult
    {
        public IPAddress Ip { get; set; }
        public bool PingSuccess { get; set; }
        public string PingResult { get; set; }
        public int PingTime { get; set; }
        public string HostName { get; set; }
        public string MacAddress { get; set; }
    }
}
