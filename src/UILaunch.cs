/*
 * Launch screen. On start it tells the game state controller that launch has finished and shows
 * the app version and build, and StartGame moves to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILaunch : MonoBehaviour
{
#pragma warning disable 649
    [SerializeField]
    private Text versionText;
#pragma warning restore 649

    // Use this for initialization
    void Start()
    {
      GameStateCtrl.instance.LaunchDidFinish();  
      versionText.text = "App v" + Fancy.AppInfoReader.GetAppVersion() + " build " + Fancy.AppInfoReader.GetAppBuildNumber();
    }

    public void StartGame()
    {
        GameStateCtrl.instance.ShowMainMenu();
    }
}
