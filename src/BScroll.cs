/*
 * A horizontal scroll list: lays the given items out side by side, centred in their parent,
 * spacing apart (times the items' scale).
 */
using UnityEngine;

public class BScroll : MonoBehaviour
{
    //相邻两项中心的距离（缩放前）
    public float spacing = 400f;

    public void SetPos(Transform[] items, Vector3 scale)
    {
        float step = spacing * scale.x;
        float left = -step * (items.Length - 1) * 0.5f;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].localScale = scale;
            items[i].localPosition = new Vector3(left + step * i, 0, 0);
        }
    }
}
