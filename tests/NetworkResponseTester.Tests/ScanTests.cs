using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NetworkResponseTester;
using Xunit;

public class ScanTests
{
    static string[] Run(int expected, params string[] args)
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Assert.Equal(expected, Program.Main(args));
        return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void NoArgumentsListsEveryNetwork()
    {
        string listed = string.Join("\n", Run(0));
        Assert.All(NetworkHandle.nets(), net => Assert.Contains("\t" + net.Ip + "\t", listed));
    }

    [Fact]
    public void ScanPrintsEachResultWithProgress()
    {
        string[] lines = Run(0, "127.0.0.1", "127.0.0.3");
        Assert.Equal(3, lines.Length);
        Assert.Contains(lines, line => line.Contains("\t127.0.0.1\tSuccess\t") && line.EndsWith("\tlocalhost\tN/A"));
        Assert.Contains(lines, line => line.Contains("\t127.0.0.2\tSuccess\t"));
        Assert.Contains(lines, line => line.Contains("\t127.0.0.3\tSuccess\t"));
        Assert.StartsWith("[3/3]\t", lines[2]);
    }

    [Fact]
    public void OneAddressOnlyPrintsTheUsage()
    {
        Assert.Equal(new[] { "usage: NetworkResponseTester [start-ip end-ip [threads]]" }, Run(1, "127.0.0.1"));
    }

    class HoldingContext : SynchronizationContext
    {
        public List<KeyValuePair<SendOrPostCallback, object>> Posted = new List<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (Posted)
            {
                Posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }
    }

    [Fact]
    public void StoppedScanRaisesNoResult()
    {
        HoldingContext context = new HoldingContext();
        SynchronizationContext.SetSynchronizationContext(context);
        IpRangeScanner scanner = new IpRangeScanner(new IpRange("127.0.0.1", "127.0.0.3"));
        int raised = 0;
        scanner.IpScanResultRecieved += isr => raised++;
        scanner.Start();
        Assert.True(SpinWait.SpinUntil(() => { lock (context.Posted) { return context.Posted.Count > 0; } }, 10000));
        scanner.Stop();
        lock (context.Posted)
        {
            context.Posted.ForEach(posted => posted.Key(posted.Value));
        }
        Assert.Equal(0, raised);
    }
}
