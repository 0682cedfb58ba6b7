/*
 * Runs Program.Main in-process with console output captured to check the network listing, a
 * loopback scan and the usage message. One test instead launches the built program through unshare
 * in a fresh network namespace, and another drives IpRangeScanner and MainThreadContext by hand to
 * check that callbacks run after Stop raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NetworkResponseTester;
using Xunit;

public class ScanTests
{
    /// <summary>
    /// Redirects Console.Out to a StringWriter without restoring it, asserts Main's exit code and
    /// returns the non-empty output lines.
    /// </summary>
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
    public void NoArgumentsSkipsAnUpInterfaceWithNoAddress()
    {
        //runs the program in a network namespace of its own, with a veth pair up: nrt0 addressed, nrt1 bare
        Process process = new Process();
        // The script's "$0" is the assembly path that follows it, so dotnet starts the program
        // with no arguments; IPv6 is disabled on both veth ends so neither gets an automatic
        // link-local address.
        foreach (string arg in new[] { "-n", "sh", "-c", "ip link add nrt0 type veth peer name nrt1"
            + " && sysctl -q -w net.ipv6.conf.nrt0.disable_ipv6=1 net.ipv6.conf.nrt1.disable_ipv6=1"
            + " && ip addr add 10.99.0.1/24 dev nrt0 && ip link set nrt0 up && ip link set nrt1 up"
            + " && exec dotnet \"$0\"", typeof(Program).Assembly.Location })
        {
            process.StartInfo.ArgumentList.Add(arg);
        }
        process.StartInfo.FileName = "unshare";
        process.StartInfo.RedirectStandardOutput = true;
        process.Start();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        Assert.StartsWith("nrt0\t10.99.0.1\t255.255.255.0\t", output);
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

    [Fact]
    public void StoppedScanRaisesNoResult()
    {
        Program.MainThreadContext context = new Program.MainThreadContext();
        SynchronizationContext.SetSynchronizationContext(context);
        IpRangeScanner scanner = new IpRangeScanner(new IpRange("127.0.0.1", "127.0.0.3"));
        int raised = 0;
        scanner.IpScanResultRecieved += isr => raised++;
        scanner.Start();
        // Take waits for the first posted callback, so Stop comes after the scan has begun
        // posting; every queued callback then runs, and none may raise the event.
        KeyValuePair<SendOrPostCallback, object> posted = context.Posted.Take();
        scanner.Stop();
        do
        {
            posted.Key(posted.Value);
        }
        while (context.Posted.TryTake(out posted));
        Assert.Equal(0, raised);
    }
}
