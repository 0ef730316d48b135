/*
 * Drives two-player 1v1 battles end to end inside the test process: the host runs in the default
 * AppDomain and the guest, a BattlePeer, in a second AppDomain reached through remoting.
 * StartBattle picks a free loopback port, hosts, lets the guest join, puts both cards in view and
 * starts the battle on both sides, then waits until both heroes are live. Do and State form a
 * small text protocol shared by both sides: Do performs one named action and returns State's
 * one-line summary, which tests poll and assert on. Frames steps host and guest together, so every
 * wait depends on both loops running.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SoltaRen;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The guest of a 1v1 battle: its own AppDomain holds its own engine and network state, as a second process would.</summary>
public class BattlePeer : MarshalByRefObject
{
    /// <summary>
    /// Runs in the guest domain, so BUNetManager.Instance here is the guest's own; once connected,
    /// the callback sends the guest's room entry as team 1.
    /// </summary>
    public void Join(int port, string heroID)
    {
        BUNetManager.Instance.port = port;
        BUNetManager.Instance.ConnectToLanHost("127.0.0.1", () => BattleTests.EnterRoom("乙", 1, heroID), null, null);
    }
    /// <summary>
    /// Advances only the guest's engine loop; the host's Frames calls it once per host frame.
    /// </summary>
    public void Frame() { PlayerLoop.RunFrame(); }
    /// <summary>
    /// The guest's State comes back to the host domain as a plain string.
    /// </summary>
    public string Do(string what) { return BattleTests.Do(what); }
    public void Leave() { BUNetManager.Instance.Disconnect(); }
}

public class BattleTests : GameTest
{
    /// <summary>
    /// Unloaded in Dispose, after the guest has disconnected.
    /// </summary>
    AppDomain domain;
    BattlePeer peer;

    // What PanelRoomList and PanelSelectHero do: the room entry with the chosen hero.
    internal static void EnterRoom(string user, int team, string heroID)
    {
        // Team 0 is the host, which registers host handlers before client ones; the guest only
        // registers client handlers.
        GlobalVars.SetGameMode(GameMode.OneVOne);
        if (team == 0) Net.Networking.instance.RegisterHostHandlers();
        Net.Networking.instance.RegisterClientHandlers();
        // A fresh NetRoom for each entry, so no player list carries over.
        NetRoom.instance = new NetRoom();
        HeroInfo hero = HeroInfoStore.instance.GetHeroWithHeroid(heroID);
        NetRoom.instance.currHeroInfo = hero;
        NetRoom.instance.currHeroUid = hero.uid;
        PlayerSyncInfo me = NetRoom.instance.localPlayerSyncInfo;
        // Needs the local client's connection, so this must run from the host or connect callback,
        // after the client exists.
        me.connectionId = BUNetManager.Instance.client.connection.connectionId;
        me.userName = user;
        me.team = team;
        me.heroId = heroID;
        // The entry goes out already ready and with its hero, which skips the hero selection
        // panel.
        me.hasReady = true;
        Net.Networking.instance.SendPlayerSyncInfoToAll(me);
    }

    internal static string Do(string what)
    {
        switch (what)
        {
            // Performs nothing, so Do("") only reads the state.
            case "": break;
            case "battle": GameStateCtrl.instance.StartBattle(); break;
            case "card": Vuforia.TrackableBehaviour.SetCardInView(true); break;
            case "die":
                // First throws if no other Player exists yet.
                Player enemy = UnityEngine.Object.FindObjectsOfType<Player>().First(p => p != Player.MyHero);
                // 100000 real damage from the other Player kills this side's hero in one hit.
                Player.MyHero.Hurt(enemy, new HurtData { stateEnum = StateController.StateEnum.Skill1, type = HurtData.Type.Real, damage = 100000 });
                break;
            case "settings": UIBattle.instance.btnSettings.onClick.Invoke(); break;
            case "tap": Input.SimulateTouch(Vector2.zero, TouchPhase.Began); break;
            // Any other text is a GameObject name; if no such object exists, Find returns null and
            // the call throws.
            default: Click(what); break;
        }
        return State();
    }

    static void Click(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); }

    static string Text(string name)
    {
        GameObject go = GameObject.Find(name);
        // A missing label shows as "-" in State.
        return go ? go.GetComponent<Text>().text : "-";
    }

    /// <summary>Scene, scores, respawn count-down, end view, own hero's HP.</summary>
    internal static string State()
    {
        // Until the battle UI exists, only the scene name is returned, so polls for "hp=" fail
        // until then.
        if (UIBattle.instance == null) return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        var end = UnityEngine.Object.FindObjectOfType<VictoryAnimation>();
        // Example "1:0 ... countdown=5 end=- hp=2800": blue score, red score, the Time label, the
        // CenterTime label, the VictoryAnimation object's name or "-", and own hero HP, or -1 with
        // no hero.
        return string.Format("{0}:{1} {2} countdown={3} end={4} hp={5}", UIBattle.instance.GetBlueScore(), UIBattle.instance.GetRedScore(),
            Text("Time"), Text("CenterTime"), end ? end.name : "-", Player.MyHero ? Player.MyHero.actorProperties.HP : -1);
    }

    void Frames(int n, Func<bool> until = null)
    {
        // The condition is checked before each frame, so a condition that already holds runs no
        // frame.
        for (int i = 0; i < n && (until == null || !until()); i++)
        {
            PlayerLoop.RunFrame();
            peer.Frame();
            // A short real-time pause lets loopback traffic arrive between frames.
            Thread.Sleep(1);
        }
    }

    /// <summary>Host (blue) and guest (red) in Battle1V1, both cards in view as the scene loads, past 3-2-1-fight.</summary>
    void StartBattle(string hostHero, string guestHero)
    {
        // The guest domain reuses this domain's setup, so it loads the same assemblies.
        domain = AppDomain.CreateDomain("guest", null, AppDomain.CurrentDomain.SetupInformation);
        peer = (BattlePeer)domain.CreateInstanceAndUnwrap(typeof(BattlePeer).Assembly.FullName, typeof(BattlePeer).FullName);
        // Port 0 lets the OS pick a free loopback port; the listener stops at once so the host can
        // bind it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BUNetManager.Instance.port = port;
        BUNetManager.Instance.CreateLanHost("甲的擂台", "1", 2, () => EnterRoom("甲", 0, hostHero), null, null);
        peer.Join(port, guestHero);
        Frames(3000, () => NetRoom.instance != null && NetRoom.instance.playerSyncInfos.Count == 2);
        Do("card");
        peer.Do("card");
        Do("battle");
        peer.Do("battle");
        // Waits until the host's hero controls show, the guest reports a real HP (not -1 and not
        // just a scene name) and two Players have a positive maxHP.
        Frames(3000, () => UIBattle.instance != null && UIBattle.instance.heroCtrlUI.gameObject.activeSelf && peer.Do("").Contains("hp=") && !peer.Do("").Contains("hp=-1")
            && UnityEngine.Object.FindObjectsOfType<Player>().Count(p => p.playerProperties.extraData.maxHP > 0) == 2);
        Frames(1);
    }

    public override void Dispose()
    {
        // The guest leaves before the host disconnects; the card flag is reset because it is
        // static engine state.
        if (peer != null) peer.Leave();
        BUNetManager.Instance.Disconnect();
        Vuforia.TrackableBehaviour.SetCardInView(false);
        if (domain != null) AppDomain.Unload(domain);
        base.Dispose();
    }

    [Fact]
    public void CardsInViewStartTheBattleAndThreeKillsEndItThenTheSettlement()
    {
        StartBattle("XiaoQiao", "TaiShiCi");
        Assert.Null(GameObject.Find("BarrierBlue"));
        Assert.True(Player.MyHero.isShowwing);

        // Each pass kills the guest's hero once, so the host's score must start with the kill
        // count.
        for (int kill = 1; kill <= 3; kill++)
        {
            peer.Do("die");
            // The guest must show the respawn count-down 5 after every kill but the third, which
            // ends the match instead.
            Frames(120, () => Do("").StartsWith(kill + ":") && (kill == 3 || peer.Do("").Contains("countdown=5")));
            if (kill == 1) Assert.Contains("countdown=5", peer.Do(""));
            // Waits for the guest's hero to come back at 2800 HP before the next kill; this is
            // skipped after the third.
            Frames(420, () => kill == 3 || peer.Do("").EndsWith("hp=2800"));
        }
        // Extra frames for the end views to appear on both sides.
        Frames(180);
        Assert.StartsWith("3:0", Do(""));
        Assert.Contains("end=Victory(Clone)", Do(""));
        Assert.Contains("end=Defeat(Clone)", peer.Do(""));

        Do("tap");
        Frames(10);
        Assert.Equal("Settlement", State());
        // In order: blue score, red score, blue user name, red user name.
        Assert.Equal(new[] { "3", "0", "甲", "乙" }, new[] { Text("ScoreBlue"), Text("ScoreRed"), Text("BlueItem/UserName"), Text("RedItem/UserName") });
        Assert.Equal("UI/SettlementVictory", GameObject.Find("ResultTitle").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void SettingsChangeMusicAndQuitGivesTheOtherSideTheWin()
    {
        StartBattle("LvBu", "CaoCao");
        Do("settings");
        Frames(2);
        GameObject.Find("MusicSlider").GetComponent<Slider>().value = 0.3f;
        // Turning music off keeps the volume at the slider's 0.3 but makes the slider
        // non-interactive.
        Click("BtnMusicOff");
        Assert.Equal(0.3f, MusicPlayer.GetVolume());
        Assert.False(GameObject.Find("MusicSlider").GetComponent<Slider>().interactable);
        Click("BtnClose");
        Assert.Null(GameObject.Find("SettingsPanel(Clone)"));

        peer.Do("settings");
        Frames(2);
        // The guest quits from its own settings panel, and the host is expected to win.
        peer.Do("BtnQuit");
        // "end=V" only matches Victory.
        Frames(120, () => Do("").Contains("end=V"));
        Assert.Contains("end=Victory(Clone)", Do(""));
        Assert.Contains("end=Defeat(Clone)", peer.Do(""));
    }

    [Fact]
    public void DamageFollowsArmorMagicResistanceAndBuffsChangeSpeedsAndDefence()
    {
        StartBattle("XiaoQiao", "ZhangFei");
        Player me = Player.MyHero, enemy = UnityEngine.Object.FindObjectsOfType<Player>().First(p => p != me);
        PlayerProperties props = me.playerProperties;
        me.Hurt(enemy, new HurtData { type = HurtData.Type.Physical, damage = 670 });
        me.Hurt(enemy, new HurtData { type = HurtData.Type.Magical, damage = 730 });
        // Expected total (670 - 70) + (730 - 130) = 1200, to 2 decimal places.
        Assert.Equal(600 + 600, SettlementData.instance.GetBluePlayer().totalGetHurt, 2);   // XiaoQiao: armor 70, magic resistance 130

        me.AddBuff(new DeOrBuff(new DeOrBuffEffect[] { new BuffEffectPDef(false, 60), new BuffEffectMoveSpeed(false, 1), new BuffEffectAttackSpeed(true, 100) }, 10));
        me.AddBuff(new DeOrBuff(new DeOrBuffEffect[] { new DebuffEffectMoveSpeed(false, 0.5f) }, 10));
        // After both buffs: physicalCut 130/730 ≈ 0.1781, move speed 3 + 1 - 0.5 = 3.5, attack
        // interval 1/1.8 ≈ 0.5556.
        Assert.Equal(130f / 730f, props.physicalCut, 4);
        Assert.Equal(3f + 1f - 0.5f, props.MoveSpeed, 4);
        Assert.Equal(1f / 1.8f, props.AttackInterval, 4);
    }

    [Fact]
    public void AnAttackBeforeTheHeroIsSetUpDealsNothing()
    {
        // Instantiated straight from the prefab, with no battle or hero data set up.
        Player hero = (UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Heroes/LvBu")) as GameObject).GetComponent<Player>();
        hero.stateController.currStateEnum = StateController.StateEnum.Attack;
        Assert.Equal(0f, hero.playerProperties.OutputHurt(StateController.StateEnum.Attack, HurtData.Type.Physical));
    }

    [Fact]
    public void SkillCostsMPAndWaitsForItsCoolDown()
    {
        StartBattle("XiaoQiao", "LvBu");
        var button = GameObject.Find("BtnSkill1").GetComponent<ButtonEvent>();
        // A bare pointer event with no event system is enough to call the button's handlers
        // directly.
        var e = new UnityEngine.EventSystems.PointerEventData(null);
        float mp = Player.MyHero.playerProperties.MP;
        button.OnPointerDown(e);
        button.OnPointerUp(e);
        Assert.Equal(mp - 80, Player.MyHero.playerProperties.MP);   // XiaoQiao's skill 1: 80 MP, 6 s
        Frames(2);
        Assert.Equal("6", Text("BtnSkill1/CD"));

        // After 60 more frames skill 1 is still cooling down, so a second press must leave MP
        // unchanged.
        Frames(60);
        mp = Player.MyHero.playerProperties.MP;
        button.OnPointerDown(e);
        button.OnPointerUp(e);
        Assert.Equal(mp, Player.MyHero.playerProperties.MP);
        // After 330 more frames the cool-down label is hidden.
        Frames(330);
        Assert.False(GameObject.Find("BtnSkill1/CD").GetComponent<Text>().enabled);
    }

    [Fact]
    public void SettlementShowsEachSidesShareOfDamage()
    {
        // No battle or network here; the settlement data is filled in by hand.
        GlobalVars.SetGameMode(GameMode.OneVOne);
        var data = new GameObject("SettlementData").AddComponent<SettlementData>();
        data.AddPlayer(new PlayerSyncInfo { team = 0, playerUid = 1, userName = "甲", heroId = "LvBu" });
        data.AddPlayer(new PlayerSyncInfo { team = 1, playerUid = 2, userName = "乙", heroId = "CaoCao" });
        // Shares: output 300 vs 100 gives blue 300/400 = 0.75 and red 0.25; red took 300 of the
        // 400 damage taken, so red's slider is 0.75.
        data.PlayerDidOutput(1, 300);
        data.PlayerDidGetHurt(2, 300);
        data.PlayerDidOutput(2, 100);
        data.PlayerDidGetHurt(1, 100);
        data.SetWinTeam(1, 1, 3);
        LoadScene("Settlement");

        Assert.Equal(0.75f, GameObject.Find("BlueItem/OutputSlider").GetComponent<Slider>().value);
        Assert.Equal(0.25f, GameObject.Find("RedItem/OutputSlider").GetComponent<Slider>().value);
        Assert.Equal(0.75f, GameObject.Find("RedItem/GetHurtSlider").GetComponent<Slider>().value);
        Assert.Equal("总输出:      300", Text("BlueItem/TotalOutput"));
        Assert.Equal("UI/SettlementVictory", GameObject.Find("ResultTitle").GetComponent<Image>().sprite.name);
    }
}
