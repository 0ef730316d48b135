/*
 * Covers the launch scene (version label, menu music, tap to continue), the main menu's help
 * dialog and escape-to-quit, and the menu buttons that open the 1v1 room list and the hero
 * gallery.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LaunchAndMenuTests : GameTest
{
    [Fact]
    public void LaunchShowsVersionPlaysMenuMusicAndATapOpensTheMainMenu()
    {
        LoadScene("Launch");
        // The label combines the app version and build number read at run time.
        Assert.Equal("App v" + Fancy.AppInfoReader.GetAppVersion() + " build " + Fancy.AppInfoReader.GetAppBuildNumber(), Find("VersionText").GetComponent<Text>().text);
        Assert.Equal("Sounds/main_menu", Find("MusicPlayer").GetComponent<AudioSource>().clip.name);
        Assert.True(Find("MusicPlayer").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0.6f, MusicPlayer.GetVolume());

        Tap("Background");
        // The scene change lands one frame after the tap's own frame.
        PlayerLoop.RunFrame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HelpDialogShowsOpensAndClosesAndEscapeQuits()
    {
        LoadScene("MainMenu");
        Tap("BtnHelp");
        Assert.Equal("AR卡片网址\nhttp://www.cards.example/help", Find("DialogHelp(Clone)").transform.Find("Text").GetComponent<Text>().text);
        // Console output is captured because opening the URL prints an "OpenURL:" line; the
        // finally restores the console even if the tap throws.
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try { Tap("BtnOpenURL"); } finally { Console.SetOut(stdout); }
        Assert.Contains("OpenURL: http://www.cards.example/help", log.ToString());
        Tap("BtnClose");
        Assert.Null(GameObject.Find("DialogHelp(Clone)"));

        // Escape is held for one frame, then released.
        Input.SimulateKey(KeyCode.Escape, true);
        PlayerLoop.RunFrame();
        Input.SimulateKey(KeyCode.Escape, false);
        Assert.True(PlayerLoop.quitRequested);
    }

    [Theory]
    [InlineData("Btn1V1", SoltaRen.GameMode.OneVOne, "RoomList")]
    [InlineData("BtnHeroes", null, "Heroes")]
    public void MenuButtonsOpenTheirScenes(string button, SoltaRen.GameMode? mode, string scene)
    {
        LoadScene("MainMenu");
        Tap(button);
        PlayerLoop.RunFrame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Only the 1v1 button sets a game mode to check; a null mode skips the check.
        if (mode.HasValue) Assert.Equal(mode.Value, SoltaRen.GlobalVars.GetGameMode());
    }
}
