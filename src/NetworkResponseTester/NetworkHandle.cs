/*
 * Static helpers for working with addresses. nets lists the IPv4 networks this machine is attached
 * to. GetIpULong turns an address into a number so ranges can be compared and counted.
 * GetMacFrom_arp reads a MAC address from the output of the system arp command, and ValidMask
 * checks that a mask is a run of leading ones.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkResponseTester
{
    public class NetworkHandle
    {

        

        public static List<NetworkIpMask> nets()
        {
            List<NetworkIpMask> list = new List<NetworkIpMask>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
   
            foreach (NetworkInterface inf in interfaces)
            {
                if(inf.OperationalStatus != OperationalStatus.Up || inf.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
              
                string infname = inf.Name;

                IPInterfaceProperties properties = inf.GetIPProperties();
                int i;
                for (i = 0; i < properties.UnicastAddresses.Count;i++)
                {
                    // Only IPv4 addresses with a nonzero mask are kept. Each kept address becomes
                    // its own entry, so an interface with two IPv4 addresses yields two entries
                    // that share its name and MAC.
                    if(properties.UnicastAddresses[i].Address.AddressFamily != AddressFamily.InterNetwork || properties.UnicastAddresses[i].IPv4Mask.Equals(new IPAddress(0)))
                    {
                        continue;
                    }
                          
                    NetworkIpMask net = new NetworkIpMask(infname, properties.UnicastAddresses[i].Address, properties.UnicastAddresses[i].IPv4Mask);
                    net.MyMac = inf.GetPhysicalAddress();

                    list.Add(net);  
                }
                
            }

            return list;
        }

        public static ulong GetIpULong(IPAddress ip)
        {
            byte[] ip_byte_arr = ip.GetAddressBytes();
            ulong ret = 0;
            for (int index = 0; index < ip_byte_arr.Length; index++)
            {
                //baseexp: 3 2 1 0
                int baseexp = ip_byte_arr.Length - index - 1;
                int ip_byte = ip_byte_arr[index];
                ret += (ulong)(ip_byte * Math.Pow(2, baseexp * 8));
            }
            return ret;
        }


        public static string GetMacFrom_arp(string ipaddress)
        {
            IPAddress parsed_ip;
            if (!IPAddress.TryParse(ipaddress, out parsed_ip))
            {
                return "N/A";
            }

            System.Diagnostics.Process pProcess = new System.Diagnostics.Process();
            pProcess.StartInfo.FileName = "arp";
            pProcess.StartInfo.Arguments = "-a " + parsed_ip.ToString();
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();

            // The output is read to the end before WaitForExit so that the child process cannot
            // block on a full output pipe while this thread waits for it to exit.
            string arp_output = pProcess.StandardOutput.ReadToEnd();

            pProcess.WaitForExit();

            string mac = "";

            if (arp_output.Contains("No ARP Entries Found"))
            {
                mac = "N/A";
                return mac;
            }

            // Takes the first dash-separated six-pair hex value in the output, in either letter
            // case. If none appears, the failed match yields an empty string rather than N/A.
            mac = System.Text.RegularExpressions.Regex.Match(arp_output, "[0-9a-f]{2}-[0-9a-f]{2}-[0-9a-f]{2}-[0-9a-f]{2}-[0-9a-f]{2}-[0-9a-f]{2}", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[0].Value;

            return mac;
        }

        public static bool ValidMask(IPAddress mask)
        {
            ulong mask_as_long = GetIpULong(mask);
            uint firstone = 0x80000000;
            bool zero_seen = false;
            do
            {
                if ((mask_as_long & firstone) > 0)
                {
                    if (zero_seen)
                    {
                        return false;
                    }
                }
                else
                {
                    zero_seen = true;
                }

                firstone = firstone >> 1;
            }
            while (firstone != 0);

            return true;
        }

    }
}
