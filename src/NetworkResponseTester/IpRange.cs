/*
 * Walks an inclusive range of addresses one at a time. A cursor starts at the first address and
 * moves forward by one on each GetNextIp call, and the range size comes from the same numeric
 * conversion of the end points.
 */
using System.Net;

namespace NetworkResponseTester
{
    public class IpRange
    {
        private IPAddress m_ipstart;
        private IPAddress m_ipend;
        private IPAddress m_current;
        private bool m_lastip;

        public IpRange(IPAddress start, IPAddress end)
        {
            m_ipstart   = start;
            m_ipend     = end;
            m_current   = start;
        }

        public IpRange(string start, string end) : this(IPAddress.Parse(start), IPAddress.Parse(end))
        {
        }

        //return the next ip
        public bool GetNextIp(out IPAddress ip)
        {
            ip = m_current;

            ulong end_ip_long = NetworkHandle.GetIpULong(m_ipend);
            ulong cur_ip_long = NetworkHandle.GetIpULong(m_current);

            if(cur_ip_long > end_ip_long)
            {
                return false;
            }

            byte[] cur_ip_ba = m_current.GetAddressBytes();
            for (int i = cur_ip_ba.Length - 1; i >= 0; i--)
            {
                if (cur_ip_ba[i] == 255)
                {
                    cur_ip_ba[i] = 0;
                }
                else
                {
                    cur_ip_ba[i] += 1;
                    break;
                }
            }
            m_current = new IPAddress(cur_ip_ba);

            return true;
        }
        
        public int GetIpRangeCount()
        {
            return (int)(NetworkHandle.GetIpULong(m_ipend) - NetworkHandle.GetIpULong(m_ipstart) + 1);
        }

    }
}
