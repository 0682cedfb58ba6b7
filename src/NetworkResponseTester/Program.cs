/*
 * Lists each network from NetworkHandle.nets() when given no arguments; otherwise scans the range
 * from a start to an end address, with an optional thread count. For a scan, Main installs
 * MainThreadContext as this thread's synchronization context, starts the scanner, then takes
 * posted callbacks off that context's queue and runs them on the main thread. The loop ends once
 * the result handler has counted scanner.FullStatus results, or when Ctrl+C cancels the wait.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace NetworkResponseTester
{
    public class Program
    {
        //queues what the scanner posts, for the main thread to run as a UI's message loop would
        public class MainThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Unbounded, so Post only enqueues and returns at once, while Main's Take blocks until
            /// an item arrives.
            /// </summary>
            public BlockingCollection<KeyValuePair<SendOrPostCallback, object>> Posted = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                foreach (NetworkIpMask net in NetworkHandle.nets())
                {
                    Console.WriteLine(string.Join("\t", net.Name, net.Ip, net.Mask, net.MyMac));
                }
                return 0;
            }

            int threads = 0;
            // Needs two or three arguments: both addresses must parse and any third must be an
            // integer; one address alone prints the usage and returns 1.
            if (args.Length < 2 || args.Length > 3 || !IPAddress.TryParse(args[0], out _) || !IPAddress.TryParse(args[1], out _)
                || (args.Length == 3 && !int.TryParse(args[2], out threads)))
            {
                Console.WriteLine("usage: NetworkResponseTester [start-ip end-ip [threads]]");
                return 1;
            }

            IpRangeScanner scanner = new IpRangeScanner(new IpRange(args[0], args[1]));
            MainThreadContext context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);

            CancellationTokenSource stopped = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Keeps the process alive on Ctrl+C so the loop can end and Main still returns 0.
                e.Cancel = true;
                scanner.Stop();
                // Wakes a blocked Take with OperationCanceledException.
                stopped.Cancel();
            };

            int handled = 0;
            scanner.IpScanResultRecieved += isr =>
            {
                handled++;
                Console.WriteLine(string.Join("\t", "[" + scanner.Status + "/" + scanner.FullStatus + "]", isr.Ip, isr.PingResult, isr.PingTime + " ms", isr.HostName, isr.MacAddress));
            };

            if (args.Length == 3)
            {
                scanner.Start(threads);
            }
            else
            {
                scanner.Start();
            }

            try
            {
                while (handled < scanner.FullStatus)
                {
                    KeyValuePair<SendOrPostCallback, object> posted = context.Posted.Take(stopped.Token);
                    posted.Key(posted.Value);
                }
            }
            catch (OperationCanceledException)
            {
            }
            return 0;
        }
    }
}
