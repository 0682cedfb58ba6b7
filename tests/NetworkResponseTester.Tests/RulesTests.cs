/*
 * Checks IpRange enumeration and counting, NetworkHandle.ValidMask, and GetMacFrom_arp's answer
 * for a string that is not an address.
 */
using System.Collections.Generic;
using System.Net;
using NetworkResponseTester;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Calls GetNextIp until it returns false, collecting each address as dotted text in order.
    /// </summary>
    static List<string> Addresses(IpRange range)
    {
        List<string> list = new List<string>();
        IPAddress ip;
        while (range.GetNextIp(out ip))
        {
            list.Add(ip.ToString());
        }
        return list;
    }

    [Fact]
    public void IpRangeCarriesIntoTheNextByte()
    {
        IpRange range = new IpRange("10.0.0.254", "10.0.1.1");
        // The last byte wraps from 255 to 0 and carries into the third, and the count includes
        // both ends: 254, 255, 0, 1 give 4.
        Assert.Equal(new[] { "10.0.0.254", "10.0.0.255", "10.0.1.0", "10.0.1.1" }, Addresses(range));
        Assert.Equal(4, range.GetIpRangeCount());
    }

    [Fact]
    public void IpRangeEndingBeforeItsStartGivesNoAddress()
    {
        Assert.Empty(Addresses(new IpRange("10.0.0.3", "10.0.0.1")));
    }

    [Fact]
    public void ValidMaskHasNoOneAfterAZero()
    {
        Assert.True(NetworkHandle.ValidMask(IPAddress.Parse("255.255.255.0")));
        Assert.True(NetworkHandle.ValidMask(IPAddress.Parse("255.255.255.252")));
        Assert.False(NetworkHandle.ValidMask(IPAddress.Parse("255.255.0.255")));
        Assert.False(NetworkHandle.ValidMask(IPAddress.Parse("0.255.255.255")));
    }

    [Fact]
    public void GetMacFrom_arpOfNoAddressIsNA()
    {
        Assert.Equal("N/A", NetworkHandle.GetMacFrom_arp("not an ip"));
    }
}
