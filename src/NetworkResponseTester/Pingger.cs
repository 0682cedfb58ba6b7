using System.Net;
using System.Net.NetworkInformation;

namespace NetworkResponseTester
{
    public class Pingger
    {
        //ping the ip once; result is the reply's status, time the round trip in ms
        public static bool PingIp(IPAddress ip, out string result, out int time)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    // waits at most 1000 ms; a timeout comes back as a non-Success status, not as
                    // an exception
                    PingReply reply = ping.Send(ip, 1000);
                    result = reply.Status.ToString();
                    time = (int)reply.RoundtripTime;
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (PingException e)
            {
                // a failed send gives the exception's message in place of a status name
                result = e.Message;
                time = 0;
                return false;
            }
        }
    }
}
