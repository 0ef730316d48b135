/*
 * Tests the LAN room protocol over real loopback sockets: the host runs in the default AppDomain
 * and each NetworkPeer in its own domain, acting as another player. The constructor creates the
 * peer and picks a free port; each test hosts, lets peers join, then RunUntil steps host and peer
 * frames together until a condition holds. Entries renders a room's player list as a comparable
 * string on either side. The last test only round-trips the generated network serializers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SoltaRen;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The second player: its own AppDomain holds its own engine and network state, as a second process would.</summary>
public class NetworkPeer : MarshalByRefObject
{
    /// <summary>
    /// Set by the connection's fourth callback when the host turns this peer away; the host reads
    /// it through Kicked.
    /// </summary>
    bool kicked;

    public void Join(int port)
    {
        BUNetManager.Instance.port = port;
        BUNetManager.Instance.ConnectToLanHost("127.0.0.1", OnConnected, null, () => kicked = true);
    }

    // What PanelRoomList.OnConnectToLanHosted does.
    void OnConnected()
    {
        Net.Networking.instance.RegisterClientHandlers();
        NetRoom.instance = new NetRoom();
        // Needs the client connection, so it runs in the connect callback.
        NetRoom.instance.localPlayerSyncInfo.connectionId = BUNetManager.Instance.client.connection.connectionId;
        NetRoom.instance.localPlayerSyncInfo.userName = "guest";
        NetRoom.instance.localPlayerSyncInfo.team = 1;
        Net.Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
    }

    public void Frame() { PlayerLoop.RunFrame(); }
    public bool Kicked { get { return kicked; } }
    public string Entries() { return NetworkingTests.Entries(); }
    /// <summary>
    /// Registers the same test prefab the host spawns, so this client can create its copy, then
    /// marks the client ready.
    /// </summary>
    public void Ready() { ClientScene.RegisterPrefab(NetworkingTests.ActorPrefab()); BUNetManager.Instance.SetClientSceneReady(); }
    /// <summary>
    /// Single throws unless exactly one networked object exists on this client.
    /// </summary>
    public void AskIdle() { ClientScene.objects.Values.Single().GetComponent<StateController>().CallCmdChangeToIdleInState(); }

    public string Actor()
    {
        // Empty until the spawned actor reaches this client.
        if (ClientScene.objects.Count == 0) return "";
        Actor actor = ClientScene.objects.Values.Single().GetComponent<Actor>();
        return "authority " + actor.hasAuthority + ", state " + (actor.stateController.currState != null) + ", uid " + actor.uid;
    }

    public void Leave() { BUNetManager.Instance.Disconnect(); }

    // What UIRoomList does when the player goes back from the room.
    public void LeaveRoom()
    {
        // Sent as a removal, so the host drops this entry.
        NetRoom.instance.localPlayerSyncInfo.isRemove = true;
        Net.Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
    }
}

public class NetworkingTests : GameTest
{
    readonly NetworkPeer peer;
    readonly int port;

    public NetworkingTests()
    {
        peer = NewPeer("peer");
        // Port 0 asks the OS for a free port; stopping the listener frees it for the host.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
    }

    static NetworkPeer NewPeer(string name)
    {
        AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
        return (NetworkPeer)domain.CreateInstanceAndUnwrap(typeof(NetworkPeer).Assembly.FullName, typeof(NetworkPeer).FullName);
    }

    public override void Dispose()
    {
        peer.Leave();
        BUNetManager.Instance.Disconnect();
        base.Dispose();
    }

    internal static string Entries()
    {
        // Example "0:host*,1:guest" on the host, where * marks the local entry; sorting by
        // connection id lets both sides compare in the same order.
        return string.Join(",", NetRoom.instance.playerSyncInfos.Values.OrderBy(i => i.connectionId)
            .Select(i => i.connectionId + ":" + i.userName + (i.isMine ? "*" : "")));
    }

    internal static GameObject ActorPrefab()
    {
        var prefab = new GameObject("Actor");
        prefab.AddComponent<Actor>();
        prefab.resourcePath = "Tests/Actor";
        return prefab;
    }

    void Host(int maxPlayers)
    {
        BUNetManager.Instance.port = port;
        // The host takes a place itself: with maxPlayers 1, any guest is expected to be kicked.
        BUNetManager.Instance.CreateLanHost("room", "1", maxPlayers, OnHosted, null, null);
    }

    // What PanelRoomList.OnCreateRoomSuccess does.
    void OnHosted()
    {
        Net.Networking.instance.RegisterHostHandlers();
        Net.Networking.instance.RegisterClientHandlers();
        NetRoom.instance = new NetRoom();
        NetRoom.instance.localPlayerSyncInfo.connectionId = BUNetManager.Instance.client.connection.connectionId;
        NetRoom.instance.localPlayerSyncInfo.userName = "host";
        NetRoom.instance.localPlayerSyncInfo.isRoomCreater = true;
        Net.Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
    }

    void RunUntil(Func<bool> done)
    {
        // At most 3000 rounds with a 2 ms pause each; the tests assert afterwards rather than rely
        // on the condition having held.
        for (int i = 0; i < 3000 && !done(); i++)
        {
            PlayerLoop.RunFrame();
            peer.Frame();
            Thread.Sleep(2);
        }
    }

    [Fact]
    public void HostAndGuestBothEndWithBothRoomEntries()
    {
        Host(2);
        peer.Join(port);
        // Also waits for the guest's own view, which fills after the host's.
        RunUntil(() => NetRoom.instance != null && NetRoom.instance.playerSyncInfos.Count == 2 && peer.Entries() == "0:host,1:guest*");

        Assert.Equal("0:host*,1:guest", Entries());
        Assert.Equal("0:host,1:guest*", peer.Entries());
    }

    [Fact]
    public void GuestBeyondTheRoomSizeIsKickedOut()
    {
        Host(1);
        peer.Join(port);
        RunUntil(() => peer.Kicked);

        Assert.True(peer.Kicked);
    }

    [Fact]
    public void AnEntryLeftByAKickedPlayerDoesNotStopTheForwarding()
    {
        Host(2);
        peer.Join(port);
        RunUntil(() => NetRoom.instance != null && NetRoom.instance.playerSyncInfos.Count == 2);
        NetworkPeer third = NewPeer("third");
        third.Join(port);
        // RunUntil only steps the first peer, so the third is stepped inside the condition; key 2
        // is the entry left behind by the kicked player.
        RunUntil(() => { third.Frame(); return third.Kicked && NetRoom.instance.playerSyncInfos.ContainsKey(2); });
        peer.LeaveRoom();
        // After the guest removes itself, only the host's entry and the stale entry 2 remain.
        RunUntil(() => !NetRoom.instance.playerSyncInfos.ContainsKey(1));

        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        // Forwarding the host's entry to everyone must not throw over the stale entry; any
        // Exception text would show up in the captured console.
        Net.Networking.instance.SendPlayerSyncInfoToAll(NetRoom.instance.localPlayerSyncInfo);
        for (int i = 0; i < 10; i++) PlayerLoop.RunFrame();
        Console.SetOut(console);
        third.Leave();
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void CommandRunsOnServerRpcOnClientsAndSyncVarReachesClient()
    {
        Host(2);
        peer.Join(port);
        RunUntil(() => NetRoom.instance != null && NetRoom.instance.playerSyncInfos.Count == 2);
        // Both the host's and the guest's clients must be ready before the server can spawn to
        // connection 1.
        BUNetManager.Instance.SetClientSceneReady();
        peer.Ready();
        RunUntil(() => NetworkServer.connections[1].isReady);
        var actor = UnityEngine.Object.Instantiate(ActorPrefab()).GetComponent<Actor>();
        // Connection 1 is the guest, which gets authority over the actor.
        NetworkServer.SpawnWithClientAuthority(actor.gameObject, NetworkServer.connections[1]);
        RunUntil(() => peer.Actor() != "");

        peer.AskIdle();
        // The host's state being set shows the command ran on the server; the guest's shows the
        // call reached the client.
        RunUntil(() => actor.stateController.currState != null && peer.Actor().Contains("state True"));
        // Setting the SyncVar through its generated setter sends uid 7 to the guest.
        actor.Networkuid = 7;
        RunUntil(() => peer.Actor().EndsWith("uid 7"));

        Assert.NotNull(actor.stateController.currState);
        Assert.Equal("authority True, state True, uid 7", peer.Actor());
    }

    [Fact]
    public void HurtDataAndExtraDataSurviveTheRoundTrip()
    {
        var writer = new NetworkWriter();
        var hurt = new HurtData { stateEnum = StateController.StateEnum.Attack, type = HurtData.Type.Magical, skillNum = 2, damage = 12.5f, penetration = 3f };
        var extra = new PlayerProperties.ExtraData { currHeroUid = 4, heroID = "LvBu", userName = "u", team = 1, maxHP = 100f, maxMP = 50f };
        // Both values go into one buffer, so they must be read back in the same order.
        Unity.GeneratedNetworkCode._WriteHurtData_None(writer, hurt);
        Unity.GeneratedNetworkCode._WriteExtraData_PlayerProperties(writer, extra);

        var reader = new NetworkReader(writer.ToArray());
        HurtData h = Unity.GeneratedNetworkCode._ReadHurtData_None(reader);
        PlayerProperties.ExtraData e = Unity.GeneratedNetworkCode._ReadExtraData_PlayerProperties(reader);

        Assert.Equal(new object[] { hurt.stateEnum, hurt.type, 2, 12.5f, 3f }, new object[] { h.stateEnum, h.type, h.skillNum, h.damage, h.penetration });
        Assert.Equal(new object[] { 4, "LvBu", "u", 1, 100f, 50f }, new object[] { e.currHeroUid, e.heroID, e.userName, e.team, e.maxHP, e.maxMP });
    }
}
