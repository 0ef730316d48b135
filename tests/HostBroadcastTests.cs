/*
 * Checks that a room announcement string parses back into a Host whose string equals the one sent,
 * including the integer player count.
 */
using Xunit;

public class HostBroadcastTests
{
    [Fact]
    public void RoomAnnouncementReadsBackAsItWasSent()
    {
        var sent = new HostBroadcast.Host { active = true, hostName = "ann", mapId = "1", ip = "10.77.0.1", playerCount = 1, appVersion = "1.0.0", appBuild = "7" };
        HostBroadcast.Host heard = HostBroadcast.Host.Create(sent.SplitJoin());
        Assert.Equal(sent.SplitJoin(), heard.SplitJoin());
        Assert.Equal(1, heard.playerCount);
    }
}
