/*
 * Drives the tower defense and VR modes frame by frame through PlayerLoop and checks the results.
 * The tests cover group spawning and levelling, tower targeting, projectile hits, hero respawn
 * delays, the end views and the settlement. The constructor gives the network manager a free port,
 * and Dispose resets the shared static state so the next test starts clean. EnterBattle must run
 * first in every test, and the other helpers assume a battle is live.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SoltaRen;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class TowerDefenseTests : GameTest
{
    public TowerDefenseTests()
    {
        // Binding port 0 lets the OS choose a free loopback port; the probe stops at once so
        // BUNetManager can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        BUNetManager.Instance.port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
    }

    public override void Dispose()
    {
        // These statics outlive a test, so the network, the card-in-view flag and the game mode
        // are restored before the base cleanup.
        BUNetManager.Instance.Disconnect();
        TrackableBehaviour.SetCardInView(false);
        GlobalVars.SetGameMode(GameMode.OneVOne);
        base.Dispose();
    }

    static void RunUntil(Func<bool> done, float seconds)
    {
        // Counts 60 frames per second, so RunUntil(done, 2) runs at most 120 frames. It returns
        // quietly if done never holds, which is why callers assert afterwards.
        for (int i = 0; i < seconds * 60 && !done(); i++) PlayerLoop.RunFrame();
    }

    static GameObject Find(string name)
    {
        // Only active objects count, so a hidden panel reads as absent; the first match wins.
        return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    static string TextOf(string name)
    {
        // Throws when no active object has that name, because Find then returns null.
        return Find(name).GetComponent<Text>().text;
    }

    static Monster[] Monsters()
    {
        return UnityEngine.Object.FindObjectsOfType<Monster>();
    }

    // A tap anywhere on the screen (a button another test left held is let go first).
    static void Tap()
    {
        Input.SimulateKey(KeyCode.Mouse0, false);
        PlayerLoop.RunFrame();
        Input.SimulateKey(KeyCode.Mouse0, true);
        PlayerLoop.RunFrame();
        Input.SimulateKey(KeyCode.Mouse0, false);
        PlayerLoop.RunFrame();
    }

    // Main menu, the mode's lobby with one activated hero, the hero picked and confirmed; with the card in view
    // from before Confirm (or left in view from the last game), the battle starts once the AR camera is up.
    static string EnterBattle(GameMode mode, bool card = true)
    {
        // Stores an activation for one hero and reloads the account, so the lobby lists exactly
        // that hero.
        Account.instance.SaveActivationWithContent("LvBu", "{\"heroID\":\"LvBu\"}");
        Account.instance.Reload();
        TrackableBehaviour.SetCardInView(card);
        LoadScene("MainMenu");
        if (mode == GameMode.VR) UnityEngine.Object.FindObjectOfType<UIMainMenu>().OnBtnVR();
        else UnityEngine.Object.FindObjectOfType<UIMainMenu>().OnBtnTowerDefense();
        RunUntil(() => Find("HeroListItem") != null, 2);
        // The room title is read before picking, letting tests confirm which mode's lobby opened.
        string room = TextOf("RoomName");
        Find("HeroListItem").GetComponent<HeroListItem>().Click();
        UnityEngine.Object.FindObjectOfType<PanelSelectHero>().Confirm();
        RunUntil(() => Player.MyHero != null, 5);
        if (card) RunUntil(() => Monsters().Length > 0, 3);
        // Holds both ways: a card gives monsters, and no card gives none.
        Assert.Equal(card, Monsters().Length > 0);
        return room;
    }

    static void PlayUntilTowerFalls()
    {
        // Allows up to 150 seconds of frames for the monsters to bring the tower down.
        RunUntil(() => BattleController.hasGameOver, 150);
        Assert.True(Tower.currTower.towerProperties.hasDie);
    }

    [Fact]
    public void TowerDefenseGroupsComeMonstersAttackTheTowerAndItsFallEndsTheGame()
    {
        Assert.Equal("兵临城下", EnterBattle(GameMode.TowerDefense));
        PlayerLoop.RunFrame();
        // At the start of a battle the group number reads 1 and no groups have passed yet.
        Assert.Equal("1", TextOf("Num"));
        Assert.Equal("0", TextOf("PassGroupCount"));

        // A monster losing HP shows the tower has started shooting.
        RunUntil(() => Monsters().Any(m => m.monsterProperties.HP < m.monsterProperties.HPMax), 15);
        Assert.Contains(Monsters(), m => m.monsterProperties.HP < m.monsterProperties.HPMax);
        Assert.Contains(Monsters(), m => m.moveToTarget == Tower.currTower);

        PlayUntilTowerFalls();
        Assert.True(int.Parse(TextOf("PassGroupCount")) >= 1);
        RunUntil(() => Find("TowerDefenseEndView(Clone)") != null, 3);
        Assert.NotNull(Find("TowerDefenseEndView(Clone)"));
    }

    [Fact]
    public void VRModeEndsWithTheOneMoreTimePromptThatLeadsToTheSettlement()
    {
        Assert.Equal("VR模式", EnterBattle(GameMode.VR));
        PlayUntilTowerFalls();
        // VR mode ends on a prompt named Panel instead of the tower defense end view.
        RunUntil(() => Find("Panel") != null, 3);
        Assert.NotNull(Find("Panel"));

        Tap();
        RunUntil(() => UnityEngine.Object.FindObjectOfType<SettlementTowerDefensePanel>() != null, 1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SettlementTowerDefensePanel>());
    }

    [Fact]
    public void SettlementGivesTheGroupsPassedAndTheTimeThenGoesBackToTheMenu()
    {
        EnterBattle(GameMode.TowerDefense);
        PlayUntilTowerFalls();
        RunUntil(() => Find("TowerDefenseEndView(Clone)") != null, 3);
        string groups = TextOf("PassGroupCount"), time = TextOf("Time");
        PlayerLoop.RunFor(3);

        Tap();
        RunUntil(() => Find("Value") != null, 1);
        // The settlement shows the passed-group count twice and a time, all matching the end view
        // read earlier.
        Assert.Equal(new[] { groups, groups, time }, new[] { TextOf("Count"), Find("Groups").transform.Find("Value").GetComponent<Text>().text, Find("Time").transform.Find("Value").GetComponent<Text>().text });
        UnityEngine.Object.FindObjectOfType<SettlementTowerDefensePanel>().OnButtonBackPressed();
        RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMainMenu>() != null, 1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIMainMenu>());

        EnterBattle(GameMode.TowerDefense);
        // A second battle after returning to the menu opens with no tips panel and the hero
        // controls showing.
        Assert.Null(Find("TipsPanel"));
        Assert.True(UIBattle.instance.heroCtrlUI.gameObject.activeSelf);
    }

    [Fact]
    public void GroupsFollowTheConfigAndEachGroupsMonstersLevelUp()
    {
        EnterBattle(GameMode.TowerDefense);
        float firstGroupAt = Time.time;
        PlayerLoop.RunFor(3.5f);
        // After 3.5 seconds the first group holds four type-1 monsters and no type-2, each with
        // 600 max HP.
        Assert.Equal(new[] { 4, 0 }, new[] { Monsters().Count(m => m.monsterType == 1), Monsters().Count(m => m.monsterType == 2) });
        Assert.All(Monsters(), m => Assert.Equal(600f, m.monsterProperties.HPMax));

        RunUntil(() => MonsterSpawnManager.instance.currGroupNum == 2, 10);
        // Precision 1 rounds both values to one decimal place, so a gap of 10.04 seconds still
        // passes.
        Assert.Equal(10f, Time.time - firstGroupAt, 1);
        Assert.Equal("1", TextOf("PassGroupCount"));
        PlayerLoop.RunFrame();
        Monster levelled = Monsters().Last();
        // The newest monster comes from the second group and has 660 HP, a tenth above the first
        // group's 600.
        Assert.Equal(new[] { 660f, 660f }, new[] { levelled.monsterProperties.HP, levelled.monsterProperties.HPMax });
    }

    [Fact]
    public void TowerShootsOnlyMonstersBetweenItsNearLimitAndItsRange()
    {
        EnterBattle(GameMode.TowerDefense, false);
        BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", new Vector3(2, 0, 0), Quaternion.identity);
        BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", new Vector3(0, 0, 6), Quaternion.identity);
        BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", new Vector3(-12, 0, 0), Quaternion.identity);
        PlayerLoop.RunFor(2.5f);
        // The monsters stand 2, 6 and 12 units from the origin, and in netId order only the one at
        // 6 is expected to be hurt.
        Assert.Equal(new[] { false, true, false }, Monsters().OrderBy(m => m.netId.Value).Select(m => m.monsterProperties.HP < m.monsterProperties.HPMax));
    }

    [Fact]
    public void TowerLetsGoOfAMonsterThatLeavesItsRange()
    {
        EnterBattle(GameMode.TowerDefense, false);
        BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", new Vector3(0, 0, 6), Quaternion.identity);
        // The monster is moved only once the tower is already hitting it, so the test checks that
        // an existing lock is released.
        RunUntil(() => Monsters().Length == 1 && Hurt(Monsters()[0]), 3);
        Monster monster = Monsters()[0];
        monster.trans.position = new Vector3(0, 0, 20);
        // Half a second passes before HP is sampled, so anything still in flight can land first.
        PlayerLoop.RunFor(0.5f);
        float hp = monster.monsterProperties.HP;
        PlayerLoop.RunFor(3);
        Assert.Equal(hp, monster.monsterProperties.HP);
    }

    // Monsters, once born, stand at the given x and z; the hero at (-24, 0, z), out of the tower's range, shoots along +x.
    static Monster[] Shoot(string effect, int target, float z, params float[] xz)
    {
        int before = Monsters().Length;
        for (int i = 0; i < xz.Length; i += 2)
            BUNetManager.Instance.CreateServerObject("Prefabs/Monsters/Monster1", new Vector3(-30, 0, -30), Quaternion.identity);
        RunUntil(() => Monsters().Length == before + xz.Length / 2, 1);
        PlayerLoop.RunFrame();
        RunUntil(() => Monsters().All(m => m.stateController.currStateEnum != StateController.StateEnum.MonsterBorn), 3);
        // Skipping the monsters that existed before keeps the indices lined up with the xz pairs.
        Monster[] monsters = Monsters().OrderBy(m => m.netId.Value).Skip(before).ToArray();
        // For example, xz of -22, 0, -21, 0 places monster 0 at (-22, 0, 0) and monster 1 at (-21,
        // 0, 0).
        for (int i = 0; i < monsters.Length; i++) monsters[i].trans.position = new Vector3(xz[2 * i], 0, xz[2 * i + 1]);
        Player.MyHero.trans.position = new Vector3(-24, 0, z);
        var fly = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(effect), new Vector3(-24, 1, z), Quaternion.identity) as GameObject;
        var hurt = new HurtData { stateEnum = StateController.StateEnum.Attack, type = HurtData.Type.Physical, damage = 100 };
        // A negative target sends the effect with no target toward (-20, 1, z); otherwise it is
        // aimed at the chosen monster.
        fly.GetComponent<EffectFly>().SetInfo(Player.MyHero, Player.MyHero.actorCombat.attack1, target < 0 ? null : monsters[target], new Vector3(-20, 1, z), hurt, 3);
        return monsters;
    }

    static bool Hurt(Monster monster) { return monster.monsterProperties.HP < monster.monsterProperties.HPMax; }

    [Fact]
    public void ProjectilesHitOnlyTheFirstEnemyTheyTouch()
    {
        EnterBattle(GameMode.TowerDefense, false);
        // The stone is aimed at the monster at x -16, but the one at -22 is hit first and the one
        // at -21 must stay unhurt.
        Monster[] lobbed = Shoot("Effects/Stone", 2, 0, -22, 0, -21, 0, -16, 0);
        PlayerLoop.RunFor(1);
        Assert.Equal(new[] { true, false }, new[] { Hurt(lobbed[0]), Hurt(lobbed[1]) });

        // A fan branch stopped on the first monster hurts no second one that walks into it before it goes.
        Monster[] fanned = Shoot("Effects/FlyArrowFan", -1, 8, -22, 8, -24, 20);
        RunUntil(() => Hurt(fanned[0]), 1);
        Vector3 hitAt = fanned[0].trans.position;
        PlayerLoop.RunFor(0.15f);
        // The second monster is moved onto the spot where the first was hit, 0.15 seconds after
        // the hit.
        fanned[1].trans.position = hitAt;
        PlayerLoop.RunFor(0.2f);
        Assert.Equal(new[] { true, false }, new[] { Hurt(fanned[0]), Hurt(fanned[1]) });
    }

    [Fact]
    public void EachRespawnWaitsLongerThanTheLast()
    {
        EnterBattle(GameMode.TowerDefense);
        Monster monster = Monsters().First();
        // A million damage kills the hero in a single hit.
        var kill = new HurtData { stateEnum = StateController.StateEnum.AIAttack, type = HurtData.Type.Physical, damage = 1e6f };

        Player.MyHero.Hurt(monster, kill);
        PlayerLoop.RunFor(0.1f);
        // The first death shows a 5-second respawn timer, and the second death shows 8.
        Assert.Equal("5", TextOf("RespawnTime"));
        // Waits for the respawn layer to go away before killing the hero again.
        RunUntil(() => Find("RespawnLayer") == null, 6);
        PlayerLoop.RunFor(0.5f);

        Player.MyHero.Hurt(monster, kill);
        PlayerLoop.RunFor(0.1f);
        Assert.Equal("8", TextOf("RespawnTime"));
    }
}
