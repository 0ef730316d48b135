/*
 * Runs the tower defense top bar, which shows game time, passed group count and a respawn
 * countdown layer. The texts themselves hold the values, and the getters read back what the
 * setters wrote. Awake resets everything to zero and hides the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class TowerDefenseTopPanel : MonoBehaviour
{
    [SerializeField]
    private Text time;
    [SerializeField]
    private Text passGroupCount;
    [SerializeField]
    private GameObject respawnLayer;
    [SerializeField]
    private Text respawnTime;
    

    private void Awake()
    {
        SetTime(0, 0);
        SetPassGroupCount(0);
        SetCountDownVisible(false);
    }

    public void SetTime(int minutes, int seconds)
    {
        // Seconds are padded to two digits and minutes are not, so SetTime(3, 7) shows "3:07".
        time.text = minutes + ":" + seconds.ToString("d2");
    }

    public string GetTime()
    {
        return time.text;
    }

    public void SetPassGroupCount(int count)
    {
        passGroupCount.text = count.ToString();
    }

    public int GetPassGroupCount()
    {
        // Parses the displayed text, so it depends on that text only ever being set through
        // SetPassGroupCount.
        return int.Parse(passGroupCount.text);
    }

    public void SetCountDownVisible(bool visible)
    {
        respawnLayer.SetActive(visible);
    }

    public void SetCountDownTime(int seconds)
    {
        respawnTime.text = seconds.ToString();
    }
}
