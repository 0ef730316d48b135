/*
 * A damage number dropped at a world spot: a Text in the head bar layer of the battle screen,
 * placed where the battle camera sees the spot, rising and fading out within a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropHP : MonoBehaviour
{
    private const float kLifeTime = 1f;
    private const float kRiseSpeed = 80f;

    private Text text;
    private float timer;

    //isCrit为真时数字放大显示
    public static void Drop(Vector3 worldPos, int value, bool isCrit)
    {
        GameObject go = new GameObject("DropHP");
        go.transform.SetParent(UIBattle.instance.playerHeadBarHoder, false);
        Vector3 p = UIBattle.instance.mainCamera.WorldToViewportPoint(worldPos);
        go.transform.localPosition = new Vector3(p.x * 1920 - 960, p.y * 1080 - 540, 0);
        go.transform.localScale = Vector3.one * (isCrit ? 1.5f : 1f);

        Text text = go.AddComponent<Text>();
        text.text = value.ToString();
        text.color = Color.red;
        go.AddComponent<DropHP>().text = text;
    }

    void Update()
    {
        timer += Time.deltaTime;
        transform.localPosition += Vector3.up * kRiseSpeed * Time.deltaTime;
        Color color = text.color;
        color.a = 1 - timer / kLifeTime;
        text.color = color;
        if (timer >= kLifeTime)
        {
            Destroy(gameObject);
        }
    }
}
