/*
 * Shows the tower defense result, passed group count and total time, read from the settlement
 * stored in GlobalVars when the panel starts. The back button returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;
public class SettlementTowerDefensePanel : MonoBehaviour
{
    [SerializeField]
    private Text starCount;
    [SerializeField]
    private Text groups;
    [SerializeField]
    private Text time;

    void Start()
    {
        LoadSettlementData();
    }

    public void OnButtonBackPressed()
    {
        GameStateCtrl.instance.ShowMainMenu();
    }

    void LoadSettlementData()
    {
        TowerDefenseSettlement settlement = GlobalVars.GetTowerDefenseSettlement();
        // If no settlement was stored, a warning is logged and fixed sample values are shown
        // instead.
        if(settlement == null)
        {
            Debug.LogWarning("Show debug settlement info");
            settlement = new TowerDefenseSettlement();
            settlement.passGroupCount = 81;
            settlement.totalTime = "18:49";
        }
        // The same passed group count is written into both the starCount and groups texts.
        string str = settlement.passGroupCount.ToString();
        starCount.text = str;
        groups.text = str;
        time.text = settlement.totalTime;
    }

    void StartAnimation()
    {
        RectTransform rect = starCount.rectTransform;
        BTween.Alpha(rect, 0);
        BTween.Alpha(rect, 1, 1, BTween.EaseType.ExpoEaseInOut);
    }
}
