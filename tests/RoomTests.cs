/*
 * Plays the LAN 1v1 room flow through the real UI against other copies of the game, run as
 * separate processes on distinct loopback addresses. Each Peer starts the program with its own
 * data folder, types commands into its standard input, and WaitFor scans what it prints. This
 * process drives its own UI with Tap and TypeName and runs frames in real time through Until.
 * Rooms are found through UDP announcements on port 47777, either broadcast by a peer or sent by
 * Announce. Activate writes hero activations into a data folder first, so each side has heroes to
 * pick.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SoltaRen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 6-9 (LAN 1v1 rooms). The other player is a second game process (the host program) on loopback.</summary>
public class RoomTests : GameTest
{
    Peer peer;

    public RoomTests()
    {
        Environment.SetEnvironmentVariable("LAN_ADDRESS", "127.0.0.2");
        // Gives this process's data folder the same activated heroes as the peers.
        Activate(dataDir);
    }

    public override void Dispose()
    {
        if (peer != null) peer.Dispose();
        BUNetManager.Instance.Disconnect();
        NetRoom.instance = null;
        // Restores the game mode, because one test switches to tower defense.
        GlobalVars.SetGameMode(GameMode.OneVOne);
        base.Dispose();
    }

    // An activation record written by test code through Account's save API (the server always refuses).
    static void Activate(string dir)
    {
        string was = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        // Account is reloaded under the target folder so the saves land there, then reloaded again
        // under the restored folder so this process sees its own data.
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
        foreach (string h in new[] { "LvBu", "CaoCao" }) Account.instance.SaveActivationWithContent(h, "{\"heroID\":\"" + h + "\"}");
        Account.instance.Reload();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", was);
        Account.instance.Reload();
    }

    /// <summary>
    /// Unlike the base Find, this returns null when no object matches, so it can be polled.
    /// </summary>
    static GameObject Find(string name) { return PlayerLoop.SceneObjects().FirstOrDefault(o => o.activeInHierarchy && o.name == name); }
    static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }

    static void Tap(string name)
    {
        var e = new PointerEventData(null);
        // Every click handler on the object is called directly with a bare pointer event, then one
        // frame runs.
        foreach (IPointerClickHandler h in Find(name).GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
        PlayerLoop.RunFrame();
    }

    static void TypeName(string text)
    {
        InputField field = Find("UserName").GetComponent<InputField>();
        field.text = text;
        // Fires end-of-edit as finishing typing would, so the screen acts on the name.
        field.onEndEdit.Invoke(text);
    }

    static void EnterLobby(GameMode mode)
    {
        GameStateCtrl.instance.EnterLobby(mode);
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();
    }

    /// <summary>Runs frames (in real time, as the network needs) until the condition holds.</summary>
    static bool Until(Func<bool> condition, float seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            // The timeout is in real seconds, not frames; callers assert the result.
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            PlayerLoop.RunFrame();
            // 10 ms per frame keeps network traffic flowing in real time.
            Thread.Sleep(10);
        }
        return true;
    }

    // What a host on this machine's loopback would broadcast to the room list (port 47777).
    static void Announce(string hostName, int players, string build = null)
    {
        // build defaults to this app's build number, so the versions only differ when a build is
        // passed in.
        var host = new HostBroadcast.Host { active = true, hostName = hostName, mapId = "风云幻境", ip = "127.0.0.1", playerCount = players,
            appVersion = Fancy.AppInfoReader.GetAppVersion(), appBuild = build ?? Fancy.AppInfoReader.GetAppBuildNumber() };
        using (var udp = new UdpClient())
        {
            // UTF-16 bytes of the SplitJoin text, the same encoding Job6 decodes from a real
            // broadcast.
            byte[] b = Encoding.Unicode.GetBytes(host.SplitJoin());
            udp.Send(b, b.Length, new IPEndPoint(IPAddress.Loopback, 47777));
        }
    }

    static GameObject Child(string parent, string child) { return Find(parent).transform.Find(child).gameObject; }
    static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    static string Alert() { DialogAlert d = UnityEngine.Object.FindObjectOfType<DialogAlert>(); return d ? d.content.text : null; }

    /// <summary>Waits (running frames) until the room list shows the announced room.</summary>
    static void HearRoom(int players, string build = null)
    {
        // Re-sends the announcement on every try and runs 0.1 s of frames in between, until a list
        // item appears.
        Assert.True(Until(() => { Announce("A的擂台", players, build); PlayerLoop.RunFor(0.1f); return Find("RoomListItem") != null; }));
    }

    /// <summary>
    /// Peer script from launch to the room list; each entry is typed as one line.
    /// </summary>
    static readonly string[] ToLobby = { "tap UILaunch.StartGame", "wait 0.1", "tap UILaunch.StartGame", "tap UIMainMenu.OnBtn1V1Cli", "wait 0.1" };
    /// <summary>
    /// Adds naming the peer A, creating a host and a screen dump for WaitFor to read.
    /// </summary>
    static readonly string[] HostRoom = ToLobby.Concat(new[] { "type UserName A", "tap PanelRoomList.CreateHost", "wait 1", "screen" }).ToArray();

    /// <summary>Peer A hosts a room; this process joins it from the room list as B.</summary>
    void JoinAsGuest()
    {
        // The peer uses its own data folder beside this one, at 127.0.0.1.
        peer = new Peer(dataDir + "-A", "127.0.0.1", HostRoom);
        EnterLobby(GameMode.OneVOne);
        TypeName("B");
        Assert.True(Until(() => Find("RoomListItem") != null));
        // The list shows the announced map and 1 of 2 players.
        Assert.Equal("风云幻境  <color=#ffff00>(1/2)</color>", TextOf("MapName"));
        Tap("RoomListItem");
        Assert.True(Until(() => NetRoom.instance != null && NetRoom.instance.playerSyncInfos.Count == 2));
    }

    [Fact]
    public void Job6_HostCreatesRoomAndBroadcastsIt()
    {
        Environment.SetEnvironmentVariable("BROADCAST_ADDRESS", "127.0.0.1");
        EnterLobby(GameMode.OneVOne);
        TypeName("甲");
        Tap("BtnCreate");
        Assert.True(Until(() => Find("PanelSelectHero") != null));
        // A server is up by the time the hero selection panel opens.
        Assert.True(NetworkServer.active);
        Assert.Equal("甲的擂台", TextOf("RoomName"));
        Assert.Equal("甲", Account.instance.GetUserName());
        using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 47777)))
        {
            Assert.True(Until(() => udp.Available > 0, 5));
            var from = new IPEndPoint(IPAddress.Any, 0);
            HostBroadcast.Host heard = HostBroadcast.Host.Create(Encoding.Unicode.GetString(udp.Receive(ref from)));
            Assert.Equal("True/甲的擂台/风云幻境/1", heard.active + "/" + heard.hostName + "/" + heard.mapId + "/" + heard.playerCount);
        }
    }

    [Fact]
    public void UserNameIsRequiredAndRemembered()
    {
        EnterLobby(GameMode.OneVOne);
        // Tapping Create with no name fills the field with a prompt instead of hosting.
        Tap("BtnCreate");
        Assert.Equal("请输入用户名", Find("UserName").GetComponent<InputField>().text);
        // A second tap with only the prompt in the field still starts no server.
        Tap("BtnCreate");
        Assert.False(NetworkServer.active);
        Account.instance.SetUserName("乙");
        // An empty name falls back to the remembered one.
        TypeName("");
        Assert.Equal("乙", Find("UserName").GetComponent<InputField>().text);
    }

    [Fact]
    public void Job7_GuestFindsAndJoinsRoom()
    {
        JoinAsGuest();
        Assert.Equal("A的擂台", TextOf("RoomName"));
        // The enemy entry shows the host's user name.
        Assert.Equal("A", Child("VSListItemEnemy", "HeroName").GetComponent<Text>().text);
        // Send clears earlier peer output, so WaitFor only matches this new dump.
        peer.Send("screen");
        Assert.True(peer.WaitFor("HeroName text=\"B\""));
    }

    [Fact]
    public void JoiningOtherVersionAsksToUpgrade()
    {
        EnterLobby(GameMode.OneVOne);
        TypeName("B");
        HearRoom(1, "other");
        Tap("RoomListItem");
        Assert.Equal(" 与房主APP版本不匹配,请重新下载APP！", TextOf("Message"));
        // No client is created when the versions differ.
        Assert.Null(BUNetManager.Instance.client);
    }

    [Fact]
    public void FullRoomIsRefusedAndThirdPlayerKicked()
    {
        peer = new Peer(dataDir + "-A", "127.0.0.1", HostRoom);
        // The second peer joins A's room after a 3 s wait, which fills it.
        using (var second = new Peer(dataDir + "-B", "127.0.0.3", ToLobby.Concat(new[] { "type UserName B", "wait 3", "tap RoomListItem.Click", "wait 1", "screen" }).ToArray()))
        {
            Assert.True(second.WaitFor("RoomName text=\"A的擂台\""));
            EnterLobby(GameMode.OneVOne);
            TypeName("C");
            // A stale count of 1 makes this process try to join the full room.
            HearRoom(1);
            Tap("RoomListItem");
            // The host refuses the join, and no room is set up here.
            Assert.True(Until(() => Alert() == "房间已满"));
            Assert.Null(NetRoom.instance);
            UnityEngine.Object.FindObjectOfType<DialogAlert>().Close();
            // With the true count of 2, the list shows the room as full.
            HearRoom(2);
            Assert.Equal("风云幻境  <color=#ffff00>(2/2)</color>", TextOf("MapName"));
            Tap("RoomListItem");
            Assert.Equal("房间已满", Alert());
            // This time the alert shows within the tap's single frame, and no client is created.
            Assert.Null(BUNetManager.Instance.client);
        }
    }

    [Fact]
    public void Job8_BothChooseHeroesAndLoadTheBattle()
    {
        JoinAsGuest();
        // The peer picks its first hero and confirms.
        peer.Send("tap HeroListItem.Click", "tap PanelSelectHero.Confirm");
        // The enemy entry's Gou image turns on once the peer has confirmed.
        Assert.True(Until(() => Child("VSListItemEnemy", "Gou").GetComponent<Image>().enabled));
        Tap("HeroListItem");
        Assert.Equal("HeroNames/LvBu", Child("PanelSelectHero", "HeroName").GetComponent<Image>().sprite.name);
        Assert.Equal("LvBu(Clone)", Find("HeroRoot").transform.GetChild(0).name);
        var press = new PointerEventData(null);
        // Press handlers are called directly; the skill panel shows while pressed and is gone
        // after release.
        foreach (IPointerDownHandler h in Find("Skill1").GetComponents<IPointerDownHandler>()) h.OnPointerDown(press);
        Assert.Equal(NetRoom.instance.currHeroInfo.skills[0].name, TextOf("SkillName"));
        foreach (IPointerUpHandler h in Find("Skill1").GetComponents<IPointerUpHandler>()) h.OnPointerUp(press);
        Assert.Null(Find("SkillInfoPanel"));
        // Both sides have confirmed, so the scene turns to Loading.
        Tap("BtnConfirm");
        Assert.True(Until(() => Scene() == "Loading"));
    }

    [Fact]
    public void Job9_LoadingShowsBothPlayers()
    {
        JoinAsGuest();
        // "1" picks the peer's second list item, which the assertion below expects to be CaoCao.
        peer.Send("tap HeroListItem.Click 1", "tap PanelSelectHero.Confirm");
        Tap("HeroListItem");
        Tap("BtnConfirm");
        Assert.True(Until(() => Scene() == "Loading"));
        Text[] names = { Child("HeroCard", "UserName").GetComponent<Text>(), Child("EnemyCard", "UserName").GetComponent<Text>() };
        Image[] cards = { Child("HeroCard", "Photo").GetComponent<Image>(), Child("EnemyCard", "Photo").GetComponent<Image>() };
        // One frame fills in the cards before they are read.
        PlayerLoop.RunFrame();
        // Order: own name, enemy name, own photo, enemy photo.
        Assert.Equal("B A HeroCards/LvBu HeroCards/CaoCao", names[0].text + " " + names[1].text + " " + cards[0].sprite.name + " " + cards[1].sprite.name);
        Assert.True(Until(() => Scene() == "Battle1V1"));
    }

    [Fact]
    public void OnePlayerReadyStartsTowerDefenseButNotOneVOne()
    {
        EnterLobby(GameMode.OneVOne);
        TypeName("A");
        Tap("BtnCreate");
        Assert.True(Until(() => Find("PanelSelectHero") != null));
        Tap("HeroListItem");
        Tap("BtnConfirm");
        // Two seconds with only the host ready must leave the 1v1 room list in place.
        PlayerLoop.RunFor(2);
        Assert.Equal("RoomList", Scene());
        BUNetManager.Instance.Disconnect();

        // Tower defense goes straight to hero selection, with no create step.
        EnterLobby(GameMode.TowerDefense);
        Assert.True(Until(() => Find("PanelSelectHero") != null));
        Assert.Equal("兵临城下", TextOf("RoomName"));
        Tap("HeroListItem");
        Tap("BtnConfirm");
        Assert.True(Until(() => Scene() == "LoadingTowerDefense"));
    }

    [Fact]
    public void LeavingTheRoom()
    {
        JoinAsGuest();
        peer.Send("screen");
        // Leaving as guest returns to the room list and clears NetRoom.
        Tap("BtnBack");
        Assert.True(Until(() => Find("PanelRoomList") != null && NetRoom.instance == null));
        // Asks the peer for a screen dump every half second until its waiting text shows again.
        Assert.True(peer.WaitFor(() => peer.Send("screen"), "WaitingText"));

        // The host's room is still listed, so the guest joins it again.
        Assert.True(Until(() => Find("RoomListItem") != null));
        Tap("RoomListItem");
        Assert.True(Until(() => Find("PanelSelectHero") != null));
        peer.Send("quit");
        // The host quitting closes the room, which the guest reports with an alert.
        Assert.True(Until(() => Alert() == "房间已关闭！"));
    }

    /// <summary>Another player: the game's host program in its own process and data folder, fed typed commands.</summary>
    sealed class Peer : IDisposable
    {
        /// <summary>
        /// The program runs under mono, with its data folder and LAN and broadcast addresses given
        /// on the command line.
        /// </summary>
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public Peer(string dir, string lanAddress, params string[] commands)
        {
            Activate(dir);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ARGame.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --data \"" + dir + "\" --set LAN_ADDRESS=" + lanAddress + " --set BROADCAST_ADDRESS=127.255.255.255")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            // Output lines arrive on another thread, so every access to the buffer locks it.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            // The start-up script is typed at once.
            Send(commands);
        }

        /// <summary>Types the lines; what the peer printed before is forgotten.</summary>
        public void Send(params string[] lines)
        {
            // Clearing before typing means WaitFor only sees output from these lines on.
            lock (output) output.Clear();
            foreach (string line in lines) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>Runs this process's frames until the peer has printed all the texts.</summary>
        public bool WaitFor(params string[] texts) { return WaitFor(null, texts); }

        /// <summary>The same, doing the action (if any) about every half second meanwhile.</summary>
        public bool WaitFor(Action every, params string[] texts)
        {
            var clock = Stopwatch.StartNew();
            // Until runs this process's frames while waiting, so its own network side keeps
            // working; its 20 s timeout applies.
            return Until(() =>
            {
                if (every != null && clock.ElapsedMilliseconds > 500) { every(); clock.Restart(); }
                // Every text must appear somewhere in the current output.
                lock (output) return texts.All(t => output.ToString().Contains(t));
            });
        }

        public void Dispose()
        {
            // An IOException means the input pipe has already closed; a peer still running after 5
            // s is killed.
            try { Send("quit"); } catch (IOException) { }
            if (!process.WaitForExit(5000)) process.Kill();
        }
    }
}
