/*
 * Scans every address of an IpRange on the thread pool. Start queues one work item per address.
 * Each item pings its address and, if the ping answers, also looks up the host name and the MAC.
 * It then posts the result back to the synchronization context captured in Start, where the
 * IpScanResultRecieved event is raised. A shared halt flag set by Stop makes queued items return
 * early and drops results that are still in flight. Status counts finished addresses against
 * FullStatus.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;

namespace NetworkResponseTester
{
    public delegate void IpScanResultRecievedHandler(IpScanResult isr);

    public class IpRangeScanner
    {
        public event IpScanResultRecievedHandler IpScanResultRecieved;

        private IpRange m_iprange;

        private int _Status;
        /// <summary>
        /// Worker threads increment this with Interlocked once for each address whose scan
        /// completes, failed pings included.
        /// </summary>
        public int Status { get { return _Status; } }
        private int _FullStatus;
        public int FullStatus
        {
            get {
                // Computed on first read and then cached; zero means it has not been computed yet.
                if (_FullStatus==0)
                {
                    _FullStatus = m_iprange.GetIpRangeCount();
                }
                return _FullStatus;
            }
        }

        private SynchronizationContext m_synccontext;

        public IpRangeScanner(IpRange iprange)
        {
            m_iprange = iprange;
        }

        public void Start()
        {
            Start(4);
        }

        public void Start(int threadcount)
        {
            // Captured here so that results are later posted to the context of the thread that
            // called Start, such as a UI thread.
            m_synccontext = SynchronizationContext.Current;

            // These limits apply to the thread pool of the whole process, not just to this
            // scanner.
            ThreadPool.SetMaxThreads(threadcount, threadcount);
            ThreadPool.SetMinThreads(threadcount, threadcount);

            IPAddress ip;
            while (m_iprange.GetNextIp(out ip))
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(IpScan), ip);
            }

        }

        private void IpScan(Object ip)
        {
            IpScan((IPAddress)ip);
        }

        bool m_hault;
        private void IpScan(IPAddress ip)
        {
            if(m_hault)
            {
                return;
            }

            IpScanResult isr = new IpScanResult();

            string ping_result;
            int ping_time;
            bool ping_success = Pingger.PingIp(ip, out ping_result, out ping_time);

            isr.Ip = ip;
            isr.PingSuccess = ping_success;
            isr.PingResult = ping_result;
            isr.PingTime = ping_time;

            if (!ping_success)
            {
                Interlocked.Increment(ref _Status);
                IpScanDone(isr);
                return;
            }

            //get host name from ip
            try
            {
                isr.HostName = Dns.GetHostEntry(ip).HostName;
            }
            catch
            {
                isr.HostName = "";
            }

            //get mac address 
            isr.MacAddress = NetworkHandle.GetMacFrom_arp(ip.ToString());

            Interlocked.Increment(ref _Status);
            IpScanDone(isr);
        }

        void IpScanDone(IpScanResult isr)
        {
            m_synccontext.Post(IpScanDone_thisthread, isr);
        }

        void IpScanDone_thisthread(object resulto)
        {
            if (m_hault)
            {
                return;
            }

            IpScanResult isr = (IpScanResult)resulto;

            if (IpScanResultRecieved != null)
            {
                IpScanResultRecieved(isr);
            }
        }

        public void Stop()
        {
            m_hault = true;
        }
    }
}
