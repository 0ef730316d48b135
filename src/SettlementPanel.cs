/*
 * Fills the match result screen once in Start from the SettlementData singleton. It sets both
 * players' rows, the victory or defeat title and the two team scores. When this panel is
 * destroyed, the SettlementData object is destroyed with it, and both buttons lead back to the
 * main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class SettlementPanel : MonoBehaviour
{
    public Image ResultTitle;

    public SettlementUIItem blueItem;
    public SettlementUIItem redItem;
    public Text scoreBlue;
    public Text scoreRed;

    public Sprite victorySprite;
    public Sprite defeatSprite;

    
    void Start()
    {
        SettlementData data = SettlementData.instance;

        // Without data, an error is logged and the panel keeps its authored content.
        if(!data)
        {
            Debug.LogError("Failed to get SettlementData!");
            return;
        }

        // Both rows get the same totals so each slider shows that player's share of the whole
        // match.
        float allOutput = data.GetAllPlayersTotalOutput();
        float allGetHurt = data.GetAllPlayersTotalGetHurt();
        blueItem.SetContent(data.GetBluePlayer(), allOutput, allGetHurt);
        redItem.SetContent(data.GetRedPlayer(), allOutput, allGetHurt);

        if (data.DidIWin())
        {
            ResultTitle.sprite = victorySprite;
        }
        else
        {
            ResultTitle.sprite = defeatSprite;
        }

        scoreBlue.text = data.GetBlueScore().ToString();
        scoreRed.text = data.GetRedScore().ToString();
    }

    private void OnDestroy()
    {
        if (SettlementData.instance)
        {
            // Results therefore do not outlive this screen.
            Destroy(SettlementData.instance.gameObject);
        }
    }

    public void Back()
    {
        GameStateCtrl.instance.ShowMainMenu();
    }

    public void Agian()
    {
        GameStateCtrl.instance.ShowMainMenu();
    }
}
